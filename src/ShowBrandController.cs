/*
 * Each frame shows the brand object while the Animator's current state on layer carries the
 * GetModel tag, and hides it otherwise. Start hides the brand, reads the Animator on this object
 * and applies materialItem to the brand's MeshRenderer.
 */
using UnityEngine;

//3D场景里角色站台表演的时出现在脚下的环效
public class ShowBrandController : MonoBehaviour
{
    //打开展示标牌的状态所在层
    public int layer;
    //展示物品的标牌
    public GameObject brand;
    //标牌使用的材质球
    public Material materialItem;

    //根节点的Animator  内部包括Brand的动画（根据layer层）
    private Animator animator;
    //标牌层的meshrender
    private MeshRenderer meshRender;

    private readonly int GetModelTagHash = Animator.StringToHash("GetModel");

	void Start ()
    {
        //标牌需关闭表现
        brand.SetActive(false);
        animator = GetComponent<Animator>();
        meshRender = brand.GetComponent<MeshRenderer>();
        meshRender.material = materialItem;
    }
	
	void LateUpdate ()
    {
        AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(layer);
        int stateHash = stateInfo.tagHash;

        //处于获取到模型状态
        if(stateHash == GetModelTagHash)
        {
            brand.SetActive(true);
        }
        else if(brand.activeInHierarchy)
        {
            brand.SetActive(false);
        }
	}


}
