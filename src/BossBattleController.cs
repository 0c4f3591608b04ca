// BossBattleController: a boss fight. The boss sets itself up with SetupBoss (null once gone); the HP bar
// follows its HpFillAmount through the bindings ("BossBattleController": HpFillAmount, EnableBossHP,
// BossVisible). StartBossBattle (the player reached the boss) runs the opening: the boss drops in while the
// camera holds on it for CameraHoldTime, boss and player taunt for TauntDuration, then the boss fights on
// its own with its HP bar shown and the HUD's battle-hidden parts off. DisableTicks stops an opening still
// running. DelayExitBossZone waits victoryWaitDuration, when the player cannot be hurt, then ends the
// fight; in a boss level that reaches the level's goal.
using System.Collections;
using Gravity.DataBinding;
using Gravity.DravoRo;
using UnityEngine;

public class BossBattleController : BindableMonoBehaviour
{
    private const string BindName = "BossBattleController";

    [SerializeField]
    private float victoryWaitDuration = 2f;

    internal IBossBattleElement enemy;
    // While set (the opening, a hidden boss), the boss is no target for the player's auto attacks.
    internal bool targetInvalid;

    private float hpFillAmount = 1f;
    private bool enableBossHP;
    private bool bossVisible = true;
    private bool victoryWait;
    private Coroutine opening;

    private static BossBattleController instance;

    public static BossBattleController Instance
    {
        get
        {
            if (!instance)
            {
                instance = FindObjectOfType(typeof(BossBattleController)) as BossBattleController;
                if (!instance)
                    Debug.Log("Can not find BossBattleController instance");
            }
            return instance;
        }
    }

    public bool BossBattleStart { get; private set; }

    // Read by the HP bar's binding.
    public float HpFillAmount
    {
        get { return hpFillAmount; }
        private set { SetProperty(ref hpFillAmount, value); }
    }

    public bool EnableBossHP
    {
        get { return enableBossHP; }
        set { SetProperty(ref enableBossHP, value); }
    }

    public bool BossVisible
    {
        get { return bossVisible; }
        set
        {
            targetInvalid = !value;
            SetProperty(ref bossVisible, value);
        }
    }

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        BindingManager.Instance.AddSource(this, BindName);
    }

    void OnDisable()
    {
        instance = null;
    }

    void OnDestroy()
    {
        if (BindingManager.Instance != null)
            BindingManager.Instance.RemoveSource(this);
    }

    public void SetupBoss(IBossBattleElement boss)
    {
        enemy = boss;
        if (boss == null)
            return;
        boss.NotifyPropertyChanged = OnBossPropertyChanged;
        HpFillAmount = boss.HpFillAmount;
    }

    public void StartBossBattle()
    {
        if (enemy == null || BossBattleStart)
            return;
        BossBattleStart = true;
        opening = StartCoroutine(Opening(enemy));
    }

    public void DisableTicks()
    {
        if (opening != null)
            StopCoroutine(opening);
        opening = null;
    }

    public void DelayExitBossZone()
    {
        StartCoroutine(ExitBossZone());
    }

    public bool InVictoryWaitState()
    {
        return victoryWait;
    }

    public void ResetBossAI()
    {
        if (enemy != null && BossBattleStart)
            enemy.ResetBossAI();
    }

    /// <summary>
    /// Takes out the enemy bullets flying at the player (it was knocked down by one): those of the boss
    /// and those in the current chunk.
    /// </summary>
    public void ClearBullet()
    {
        var chunkManager = ChunkManager.Instance;
        var roots = new[]
        {
            enemy != null ? enemy.EnemyTransform : null,
            chunkManager && chunkManager.currentChunk ? chunkManager.currentChunk.dynamicGroup : null,
        };
        foreach (var root in roots)
        {
            if (!root)
                continue;
            foreach (var bullet in root.GetComponentsInChildren<IEnemyBullet>(true))
            {
                var element = bullet as IDynamicGroupElement;
                if (element != null)
                    element.Kill();
            }
        }
    }

    void OnBossPropertyChanged(string propertyName)
    {
        if (propertyName == "HpFillAmount" && enemy != null)
            HpFillAmount = enemy.HpFillAmount;
    }

    IEnumerator Opening(IBossBattleElement boss)
    {
        targetInvalid = true;
        var player = PlayerController.Instance;
        if (GameGUIInstance.Instance)
            GameGUIInstance.Instance.SetEnableBattleTargets(false);
        boss.MoveIn();
        player.OnSignal(IntroMessage.BossIntroStart);
        var cameraEffectManager = CameraEffectManager.GetInstance();
        if (cameraEffectManager)
        {
            cameraEffectManager.StartEffect("FocusTargetEffect", new FocusTargetEffect.FocusTargetArgs
            {
                target = boss.CameraFollowPoint,
                duration = boss.CameraHoldTime,
            });
        }
        yield return new WaitForSeconds(boss.CameraHoldTime);

        boss.StartTaunt(true);
        player.OnSignal(IntroMessage.PlayerFury);
        yield return new WaitForSeconds(boss.TauntDuration);

        boss.ChangeToMoveState();
        player.OnSignal(IntroMessage.BossIntroEnd);
        if (cameraEffectManager)
            cameraEffectManager.StartResumeCamera();
        BossVisible = true;
        EnableBossHP = true;
        opening = null;
    }

    IEnumerator ExitBossZone()
    {
        victoryWait = true;
        EnableBossHP = false;
        yield return new WaitForSeconds(victoryWaitDuration);
        victoryWait = false;
        BossBattleStart = false;
        if (GameGUIInstance.Instance)
            GameGUIInstance.Instance.SetEnableBattleTargets(true);
        if (LevelManager.Instance.levelType == LevelType.BossLevel)
        {
            TaskViewModel.Instance.AddData(1, KPIType.GoalZone);
            PlayerController.Instance.DoVictory(null);
        }
    }
}
