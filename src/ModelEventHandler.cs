/*
 * Fires an animator trigger when the model is clicked, and for roles blocks further clicks until
 * the click animation has finished. For a role with CharacterCustomManager available,
 * OnPointerClick sets pointerClickTrigger and raises isClick. LateUpdate then watches the state
 * tag on layerIndex and clears isClick on the first frame after the tag leaves ClickRoleTagHash.
 * Models that are not roles trigger on every click.
 */
using Gravity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
/// <summary>
/// 模型点击处理器
/// </summary>
public class ModelEventHandler : MonoBehaviour ,IPointerClickHandler
{
    public string pointerClickTrigger;
    /// <summary>
    /// 是否是角色 因为宠物和角色都用的这个点击触发器，不需播放点击音效
    /// </summary>
    public bool isRole  = true;
    public Animator animator;

    public int layerIndex;

    public bool enableDebug;

    private ScreenManagerEx screenManager;

    /// <summary>
    /// 角色自定义管理器
    /// </summary>
    private CharacterCustomManager ccm;

    /// <summary>
    /// 当前状态机信息
    /// </summary>
    private AnimatorStateInfo stateInfo = new AnimatorStateInfo();
    /// <summary>
    /// 之前状态机信息
    /// </summary>
    private int preStateTag;
    /// <summary>
    /// 点击
    /// </summary>
    private bool isClick;


    private void OnEnable()
    {
        ccm = CharacterCustomManager.GetInstance();
        screenManager = ScreenManagerEx.Instance;

        // Resetting on enable keeps a click cut short by disabling from blocking clicks
        // afterwards.
        isClick = false;
    }
 
    /// <summary>
    /// 更新
    /// </summary>
    private void LateUpdate()
    {
        //角色点击了
        if(isRole && isClick && ccm != null && animator != null)
        {
            stateInfo = animator.GetCurrentAnimatorStateInfo(layerIndex);

            //表情tag到了 且 状态tag之前有过
            if (preStateTag == CharacterCustomManager.ClickRoleTagHash && stateInfo.tagHash != CharacterCustomManager.ClickRoleTagHash)
            {
                //回到Idle
                isClick = false;
            }
            preStateTag = stateInfo.tagHash;
        }
    }

    /// <summary>
    /// 点击触发
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerClick(PointerEventData eventData)
    {
        if (isRole)
        {
            //点击的对象有动画器  且 非点击状态下
            if (animator && !isClick)
            {
                animator.SetTrigger(pointerClickTrigger);
                if(isRole && ccm != null)
                {
                    //开始播放表情 如有音效则播放音效
                    isClick = true;
                    PlayerRoleAudioWhenClick();
                }
            }
        }
        else
        {
            if (animator)
                animator.SetTrigger(pointerClickTrigger);
        }

        if (enableDebug)
        {
            Debug.LogFormat("Pointer clicked {0}", name);
        }
    }

    /// <summary>
    /// 播放音效 播放则为角色模型
    /// </summary>
    private void PlayerRoleAudioWhenClick()
    {
        GameAudioManager gam = GameAudioManager.GetInstance();
        if (gam != null)
        {
            string audioName = BagManager.Instance.CurrentCharacterItem.AssetName;
        }
    }
}
