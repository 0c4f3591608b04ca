/*
 * Shows a debug GUI button that spawns the wave bullet at shootPoint with no owner, so killing it
 * destroys it rather than recycling it, and can pause the editor right after spawning.
 */
using UnityEngine;

public class BossWaveBulletTester : MonoBehaviour
{
    #region PublicVariables

    public Transform shootPoint;
    public GameObject bullet;
    public bool enableDebug;

    #endregion
    
    #region UnityCallback

    void OnGUI()
    {
        if (GUILayout.Button("CreateBullet"))
        {
            CreateBullet();
        }
    }

    #endregion

    #region PublicMethod

    public void CreateBullet()
    {
        var instantiate = Instantiate(bullet);
        var comp = instantiate.GetComponent<BossWaveBullet>();
        comp.Init(shootPoint.position, null, null);

        if (enableDebug)
            Debug.Break();
    }

    #endregion
}
