/*
 * Collects an energy pickup: it records a rune collection for the task view, plays a sound, sends
 * a fly-to-HUD item from the pickup's screen position to the GUI energy target, then removes
 * itself, while SetModel picks the visible variant.
 */
using UnityEngine;
using Gravity;
using Gravity.DravoRo;

public class Energy : CollectableItem
{
    public GameObject flyMovePrefab;

    public GameObject moveOverFx;
    public GameObject[] models;
    public float energy = 10;
    protected override bool IsCollectPop { get { return false; } }

    protected override void CollectionAction()
    {
        var player = PlayerController.Instance;

        // 增加收集符文
        TaskViewModel.Instance.AddData(1, KPIType.CollectRunes);

        if (GameAudioManager.GetInstance())
        {
            GameAudioManager.GetInstance().PlayMultipleAudio(AudioName.LevelTarget, this);
        }

        // Without the GUI, the spline mover or a fly prefab, the pickup is removed with no flying
        // item.
        if (!GameGUIInstance.Instance || !GameElementSplineMove.Instance || !flyMovePrefab)
        {
            Kill();
            return;
        }

        var cameraEffectManager = CameraEffectManager.GetInstance();
        var screenFrom = cameraEffectManager.mainCamera.WorldToScreenPoint(transform.position);

        var screenTo = GameGUIInstance.Instance.energyTarget.position;

        GameElementSplineMove.Instance.CreateSplineMoveItemInGUISpace(flyMovePrefab, screenFrom, screenTo, null, moveOverFx);

        Kill();
    }

    public void SetModel(ChunkStyle style)
    {
        int style_i = (int)style;
        // Only the model at the style's integer value stays active, e.g. style 1 shows models[1]
        // and hides all others.
        for (int i = 0; i < models.Length; i++)
        {
            var model = models[i];
            model.SetActive(i == style_i);
        }
    }
}
