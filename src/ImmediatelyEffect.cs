/*
 * Applies a one-shot pickup effect when the player enters its trigger: it either reveals a hidden
 * coin group or adds HP to the player. Either way it then spawns an optional collect particle,
 * launches a fly-to-HUD item toward the GUI HP target and destroys itself.
 */
using UnityEngine;
using Gravity;
using Gravity.DravoRo;

public class ImmediatelyEffect : MonoBehaviour
{
    //-----------------------------------------------
    // Enum
    //-----------------------------------------------
#region Enum

    public enum EffectType
    {
        CoinGroupActivator = 0,
        HPRecoverEffect = 1
    }

#endregion

    //-----------------------------------------------
    // Public
    //-----------------------------------------------
#region Public

    public int value;

    public EffectType effectType;

    public GameObject coinGroupRoot;

    public GameObject collectFxPrefab;

#endregion

    //-----------------------------------------------
    // Fly to HP
    //-----------------------------------------------
#region FlyToHP

    public GameObject flyMovePrefab;
    public GameObject moveOverFx;

#endregion

    /// <summary>
    /// The coin group stays hidden until the player touches this trigger.
    /// </summary>
    void Awake()
    {
        if (coinGroupRoot != null)
        {
            coinGroupRoot.SetActive(false);
        }
    }

    // 碰触
    void OnTriggerEnter(Collider other)
    {
        if (!other.CompareTag("Player")) return;

        switch (effectType)
        {
            case EffectType.CoinGroupActivator:
                if (coinGroupRoot == null)
                {
                    Debug.LogError("Coin group root not set yet");
                }
                else
                {
                    coinGroupRoot.SetActive(true);
                }
                break;

            case EffectType.HPRecoverEffect:
                var gameData = GameData.Instance;
                if (gameData)
                {
                    // The game data's extra amount, cast to int (2.7 becomes 2), is added onto the
                    // value field itself before value goes to HP; value 10 with extra 5 gives +15
                    // HP.
                    value += (int)gameData.DataSource.GetFloatParameter(ModifyDataType.ResumeHpExtraValue);
                }

                PlayerController.Instance.attributeConfig.HP += value;
                break;

            default:
                break;
        }

        // Every effect type, coin group included, reaches the particle and fly-to-HP steps below.
        if (collectFxPrefab)
        {
            ParticlePool.Instance.CreateFx(collectFxPrefab, transform.position, transform.rotation);
        }

        // 在UI空间中移动
        if (!GameGUIInstance.Instance || !GameElementSplineMove.Instance)
        {
            // If the GUI or the spline mover is missing, the object is destroyed without the
            // flying item.
            Destroy(gameObject);
            return;
        }

        var cameraEffectManager = CameraEffectManager.GetInstance();
        var screenFrom = cameraEffectManager.mainCamera.WorldToScreenPoint(transform.position);

        var screenTo = GameGUIInstance.Instance.hpTarget.position;

        GameElementSplineMove.Instance.CreateSplineMoveItemInGUISpace(flyMovePrefab, screenFrom, screenTo, null, moveOverFx);
        Destroy(gameObject);
    }
}
