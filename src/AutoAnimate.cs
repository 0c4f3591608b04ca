/*
 * Fires idle animations on a timer while the Animator's base layer is in a state tagged Idle, and
 * fires one at once on a pointer click. Triggers come from triggerNames, either in order or at
 * random, and each firing rolls a new interval. Update also watches for the Talk tag starting and
 * ending and switches the role view's talk view to match. CancelInvokeAutoAnimate halts all of
 * Update's work until the object is enabled again or the ResetAutoAnimate overload with arguments
 * is called.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 自动更新动画
/// </summary>
public class AutoAnimate : MonoBehaviour, IPointerClickHandler
{
    public float startTime = 12f;
    public float rate = 15f;                        // 定时时间
    public Vector2 randomRate;                      // 定时(随机)
    public string changeModeltriggerName;           // 歌姬步选动画
    public string[] triggerNames;                   // 触发动画列表
    public Animator anim;
    public bool randomTrigger;                      // 随机播放动画
    public bool enableTalkView;
    public bool inGamePet;

    private float duration;
    private bool cancelRepeat;
    private int triggerIndex;
    private float runningTimeRate;

    private static readonly int IdleTag = Animator.StringToHash("Idle");
    private static readonly int TalkAnimationTag = Animator.StringToHash("Talk");

    private void OnEnable()
    {
        if (anim == null)
        {
            anim = GetComponent<Animator>();
        }
        duration = 0;
        cancelRepeat = false;
        // The interval is rate plus a random offset between randomRate.x and randomRate.y. For
        // example, rate 15 with randomRate (0, 5) gives 15 to 20 seconds.
        runningTimeRate = rate + Random.Range(randomRate.x, randomRate.y);
        if (inGamePet) return;
        CharacterCustomManager ccmg = CharacterCustomManager.GetInstance();
        if (ccmg != null)
        {
            enableTalkView = !ccmg.statisticMode;
        }
    }

    /// <summary>
    /// Holds the base-layer tag hash from the previous frame, so the talk view changes only on the
    /// frame a Talk state starts or ends.
    /// </summary>
    int previousTagHash;
    /// <summary>
    /// 角色空闲状态
    /// </summary>
    private void Update()
    {
        if (cancelRepeat) return;

        var state = anim.GetCurrentAnimatorStateInfo(0);
        // 进入女仆的talk动作
        if (state.tagHash == TalkAnimationTag && previousTagHash != TalkAnimationTag && enableTalkView)
        {
            InstanceManager.Instance.roleViewModel.EnableTalkView = true;
        }
        // 离开女仆的talk动作
        else if (state.tagHash != TalkAnimationTag && previousTagHash == TalkAnimationTag && enableTalkView)
        {
            InstanceManager.Instance.roleViewModel.EnableTalkView = false;
        }
        previousTagHash = state.tagHash;

        if (anim != null)
        {
            // Time builds up only in Idle-tagged states, so the time spent playing a triggered
            // animation does not count toward the next one.
            if (state.tagHash != IdleTag)
            {
                return;
            }
        }

        duration += Time.deltaTime;
        if (duration > runningTimeRate)
        {
            AnimateAction();
            duration = 0;
        }
    }

    /// <summary>
    /// 鼠标点击播放动画
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerClick(PointerEventData eventData)
    {
        if (anim != null)
        {
            // Clicks outside Idle are ignored. Otherwise the timer restarts, so an automatic
            // trigger does not follow right after the clicked one.
            if (anim.GetCurrentAnimatorStateInfo(0).tagHash != IdleTag)
            {
                return;
            }
        }
        duration = 0;

        AnimateAction();
    }

    public void ResetAutoAnimate()
    {
        if (anim == null)
        {
            anim = GetComponent<Animator>();
        }

        if (!string.IsNullOrEmpty(changeModeltriggerName))
        {
        }
        else
        {
            AnimateAction();
        }

        duration = 0;
    }

    public void ResetAutoAnimate(string[] triggerNames, float startTime, float repeatRate)
    {
        // Swaps in a new trigger list and base rate and resumes after a cancel. The interval
        // already rolled from the old rate stays in force until AnimateAction runs again, and
        // triggerIndex carries over.
        this.startTime = startTime;
        this.triggerNames = triggerNames;
        this.rate = repeatRate;

        duration = 0;
        cancelRepeat = false;
    }

    public void CancelInvokeAutoAnimate()
    {
        cancelRepeat = true;
    }

    /// <summary>
    /// 按顺序/随机循环播放动画
    /// 若：一种外观是一个Animator
    ///     共用一个AnimatorController
    ///     有其他动画播放时一起重置
    /// </summary>
    private void AnimateAction()
    {
        string trigger = string.Empty;

        runningTimeRate = rate + Random.Range(randomRate.x, randomRate.y);
        // 随机
        if (randomTrigger)
        {
            trigger = triggerNames[Random.Range(0, triggerNames.Length)];
        }
        // 顺序
        else
        {
            // The index wraps both before and after each pick, so it survives a shorter
            // replacement list. With three names the order runs 0, 1, 2, 0.
            if (triggerIndex >= triggerNames.Length)
            {
                triggerIndex = 0;
            }
            trigger = triggerNames[triggerIndex];

            triggerIndex++;
            if (triggerIndex >= triggerNames.Length)
            {
                triggerIndex = 0;
            }
        }

        // An empty entry in the list turns that firing into a skipped turn.
        if (string.IsNullOrEmpty(trigger)) return;

        anim.SetTrigger(trigger);
    }
}
