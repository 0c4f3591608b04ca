/*
 * Drives the opening animation of a gacha box. OpenGachabox triggers the box animator and runs a
 * coroutine that waits on animator states, plays particle effects, shows the reward, and raises
 * ShowRewardItem and then OpenGachaboxComplete. The first open after each enable runs the start
 * sequence; later opens reset the reward animator and run the click sequence. OnEnable and
 * OnDisable return the effects to their rest settings, and Start binds the four state hashes to
 * layer 0 of their state controllers.
 */
using UnityEngine;
using System.Collections;
using System;

public class TimeGachaboxController : MonoBehaviour
{
    public AnimatorStateController stateController;

    public Animator itemAnimator;

    [Header("RewardItem")]
    public Animator rewardAnimator;
    public AnimatorStateController rewardStateController;

    [Header("fx")]
    public ParticleSystem startOpenFx;
    public ParticleSystem clickOpenFx;
    public ParticleSystem idleFx;
    public ParticleSystem openIdleFx;
    /// <summary>
    /// Set on every enable, so re-enabling the object makes the next open play the start sequence
    /// again.
    /// </summary>
    private bool FirstOpenGachabox;

    internal event Action ShowRewardItem;
    internal event Action OpenGachaboxComplete;

    /// <summary>
    /// These hashes are used for the state checks; the animator triggers are set by their string
    /// names.
    /// </summary>
    private static int StartStateHash = Animator.StringToHash("Start");
    private static int ClickStateHash = Animator.StringToHash("Click");
    private static int IdleStateHash = Animator.StringToHash("Idle");
    private static int RewardPopStateHash = Animator.StringToHash("Pop");

    public bool enableDebug;

    /// <summary>
    /// In the rest setting only idleFx is passed true; every other effect is passed false.
    /// </summary>
    private void OnEnable()
    {
        if (startOpenFx != null)
        {
            ParticleSystemPlayHelper.PlayFx(startOpenFx, false);
        }
        if (clickOpenFx != null)
        {
            ParticleSystemPlayHelper.PlayFx(clickOpenFx, false);
        }
        if (openIdleFx != null)
        {
            ParticleSystemPlayHelper.PlayFx(openIdleFx, false);
        }
        if (idleFx != null)
        {
            ParticleSystemPlayHelper.PlayFx(idleFx, true);
        }
        FirstOpenGachabox = true;
    }

    void Start()
    {
        stateController.BindTagLayer(StartStateHash, 0);
        stateController.BindTagLayer(ClickStateHash, 0);
        stateController.BindTagLayer(IdleStateHash, 0);
        rewardStateController.BindTagLayer(RewardPopStateHash, 0);
    }

    /// <summary>
    /// Drops all subscribers so none outlive this component.
    /// </summary>
    void OnDestroy()
    {
        ShowRewardItem = null;
        OpenGachaboxComplete = null;
    }

    void OnDisable()
    {
        if (startOpenFx != null)
        {
            ParticleSystemPlayHelper.PlayFx(startOpenFx, false);
        }
        if (clickOpenFx != null)
        {
            ParticleSystemPlayHelper.PlayFx(clickOpenFx, false);
        }
        if (openIdleFx != null)
        {
            ParticleSystemPlayHelper.PlayFx(openIdleFx, false);
        }
        if (idleFx != null)
        {
            ParticleSystemPlayHelper.PlayFx(idleFx, false);
        }
    }

    /// <summary>
    /// Nothing guards against a call while a sequence is still running; each call starts its own
    /// coroutine.
    /// </summary>
    public void OpenGachabox()
    {
        if (FirstOpenGachabox)
        {
            FirstOpenGachabox = false;
            itemAnimator.SetTrigger("Click");
            StartCoroutine(StartOpenAsync());
        }
        else
        {
            rewardAnimator.SetTrigger("Reset");
            itemAnimator.SetTrigger("Click");
            StartCoroutine(ClickOpenAsync());
        }
    }

    /// <summary>
    /// Each wait loop polls once per frame until the state controller reports the given state at
    /// the given time (0.9 or 0.1), and no loop has a timeout. The order is: start and open-idle
    /// effects, box Start state, idle effect off and click effect on, reward Show trigger and
    /// ShowRewardItem, reward Pop state, box Idle state, then OpenGachaboxComplete.
    /// </summary>
    private IEnumerator StartOpenAsync()
    {
        if (enableDebug)
        {
            Debug.Log("StartOpenAsync");
        }
        if (startOpenFx != null)
        {
            ParticleSystemPlayHelper.PlayFx(startOpenFx, true);
        }
        if (openIdleFx != null)
        {
            ParticleSystemPlayHelper.PlayFx(openIdleFx, true);
        }

        while (true)
        {
            bool isFinish = stateController.CheckAnimatorStateTime(StartStateHash, 0.9f);
            if (isFinish)
            {
                break;
            }
            yield return null;
        }
        if (idleFx != null)
        {
            ParticleSystemPlayHelper.PlayFx(idleFx, false);
        }
        if (clickOpenFx != null)
        {
            ParticleSystemPlayHelper.PlayFx(clickOpenFx, true);
        }

        rewardAnimator.SetTrigger("Show");

        if (ShowRewardItem != null)
        {
            ShowRewardItem();
        }

        while (true)
        {
            bool isFinish = rewardStateController.CheckAnimatorStateTime(RewardPopStateHash, 0.9f);
            if (isFinish)
            {
                break;
            }
            yield return null;
        }
        while (true)
        {
            bool isFinish = stateController.CheckAnimatorStateTime(IdleStateHash, 0.1f);
            if (isFinish)
            {
                break;
            }
            yield return null;
        }
        if (OpenGachaboxComplete != null)
        {
            OpenGachaboxComplete();
        }
    }

    /// <summary>
    /// Matches StartOpenAsync after its first wait, but this sequence waits on the Click state and
    /// leaves the start, idle and open-idle effects as they are.
    /// </summary>
    private IEnumerator ClickOpenAsync()
    {
        if (enableDebug)
        {
            Debug.Log("ClickOpenAsync");
        }
        while (true)
        {
            bool isFinish = stateController.CheckAnimatorStateTime(ClickStateHash, 0.9f);
            if (isFinish)
            {
                break;
            }
            yield return null;
        }

        if (clickOpenFx != null)
        {
            ParticleSystemPlayHelper.PlayFx(clickOpenFx, true);
        }

        rewardAnimator.SetTrigger("Show");

        if (ShowRewardItem != null)
        {
            ShowRewardItem();
        }

        while (true)
        {
            bool isFinish = rewardStateController.CheckAnimatorStateTime(RewardPopStateHash, 0.9f);
            if (isFinish)
            {
                break;
            }
            yield return null;
        }

        while (true)
        {
            bool isFinish = stateController.CheckAnimatorStateTime(IdleStateHash, 0.1f);
            if (isFinish)
            {
                break;
            }
            yield return null;
        }
        if (OpenGachaboxComplete != null)
        {
            OpenGachaboxComplete();
        }
    }
}
