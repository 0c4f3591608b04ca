/*
 * Builds a row of arrow hints from a queue of virtual buttons and turns each arrow to match its
 * button. Later calls mark the hints correct or wrong one at a time, in the same order.
 * CreateHintItems must run first, because it creates the queue and list that SetHintItemState and
 * ClearHintInstances use. Hiding happens at once or after a delay: EnableCounterHint(false, false)
 * starts a timer in Update, and after delayDisableTime seconds Update hides the root and result
 * hints and destroys the items. A lazily found static instance is cleared on disable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CounterHintController : MonoBehaviour
{
    /// <summary>
    /// The order of these values matters, because CounterHintItem.SetState uses the value as a
    /// sprite index: Normal is 0, Correct is 1, Error is 2.
    /// </summary>
    public enum HintState
    {
        Normal,
        Correct,
        Error,
    }

    public GameObject renderRoot;
    public Transform hintParent;
    public GameObject hintPrefab;
    public GameObject perfectHint;
    public GameObject failHint;
    public Image downCountFill;

    public float delayDisableTime;

    public Animator hintAnimator;

    Queue<CounterHintItem> hintInstanceQueue;
    List<GameObject> instanceContainer;

    public Color correctColor = Color.green;
    public Color errorColor = Color.red;

    /// <summary>
    /// These are Z rotations for the arrow graphic. CreateHintItems gives Left the +90
    /// RightRotation and Right the -90 LeftRotation.
    /// </summary>
    Quaternion UpRotation = Quaternion.identity;
    Quaternion DownRotation = Quaternion.Euler(0f, 0f, 180f);
    Quaternion LeftRotation = Quaternion.Euler(0f, 0f, -90f);
    Quaternion RightRotation = Quaternion.Euler(0f, 0f, 90f);

    static CounterHintController instance;
    public static CounterHintController Instance
    {
        get
        {
            // Unity's bool test also treats a destroyed object as missing, so the lookup runs
            // again after the old instance is destroyed.
            if (!instance)
                instance = GameObject.FindObjectOfType<CounterHintController>();

            return instance;
        }
    }

    void OnDisable()
    {
        instance = null;
    }

    /// <summary>
    /// EnableCounterHint(false, false) sets disableFlag, and timer then counts seconds from that
    /// call.
    /// </summary>
    bool disableFlag;
    float timer;
    void Update()
    {
        if (!disableFlag)
            return;

        timer += Time.deltaTime;
        // The check is strictly greater. With delayDisableTime 0.5, hiding happens on the first
        // frame where the total goes past 0.5.
        if(timer > delayDisableTime)
        {
            timer = 0f;
            disableFlag = false;
            renderRoot.SetActive(false);
            perfectHint.SetActive(false);
            failHint.SetActive(false);
            ClearHintInstances();
        }
    }

    public void SetEnablePerfect(bool perfect)
    {
        // The Scale trigger fires for both results.
        hintAnimator.SetTrigger("Scale");

        if (perfect)
        {
            perfectHint.SetActive(true);
            failHint.SetActive(false);
        }
        else
        {
            perfectHint.SetActive(false);
            failHint.SetActive(true);
        }
    }

    public void EnableCounterHint(bool flag, bool force)
    {
        // When flag is true, the hint shows at once. When only force is set, it hides at once. In
        // both cases the perfect and fail hints are cleared. When both are false, hiding is left
        // to Update.
        if(flag || force)
        {
            renderRoot.SetActive(flag);
            perfectHint.SetActive(false);
            failHint.SetActive(false);
        }
        else
        {
            disableFlag = true;
            timer = 0f;
        }
    }

    public void OnFillProgress(float normalizedTime)
    {
        if (downCountFill == null)
            return;

        // Image clamps fillAmount to the 0..1 range.
        downCountFill.fillAmount = normalizedTime;
    }

    public void ClearHintInstances()
    {
        // The queue holds components of the objects destroyed below, so it is emptied along with
        // them.
        hintInstanceQueue.Clear();
        foreach(var instance in instanceContainer)
            GameObject.Destroy(instance);

        instanceContainer.Clear();
    }

    public void SetHintItemState(HintState state)
    {
        // Dequeue throws InvalidOperationException if this is called more times than items were
        // created.
        var item = hintInstanceQueue.Dequeue();
        item.SetState(state);
    }

    public void CreateHintItems(Queue<GameInput.VirtualButton> inputContainer)
    {
        // The queue is emptied here, but objects from earlier calls stay in instanceContainer
        // until ClearHintInstances destroys them.
        if(hintInstanceQueue == null)
            hintInstanceQueue = new Queue<CounterHintItem>();
        else
            hintInstanceQueue.Clear();

        if (instanceContainer == null)
            instanceContainer = new List<GameObject>();

        int siblingIndex = 0;
        foreach(var btn in inputContainer)
        {
            var instance = GameObject.Instantiate(hintPrefab) as GameObject;
            instance.transform.SetParent(hintParent);
            instance.transform.localScale = Vector3.one;
            // Sibling order follows the input order, so the on-screen left-to-right order matches
            // the dequeue order.
            instance.transform.SetSiblingIndex(siblingIndex++);
            instance.transform.localPosition = Vector3.zero;
            instanceContainer.Add(instance);

            var itemObj = instance.GetComponent<CounterHintItem>();
            hintInstanceQueue.Enqueue(itemObj);

            switch (btn)
            {
                case GameInput.VirtualButton.Left:
                    itemObj.rotationItem.transform.rotation = RightRotation;
                    break;
                case GameInput.VirtualButton.Right:
                    itemObj.rotationItem.transform.rotation = LeftRotation;
                    break;
                case GameInput.VirtualButton.Up:
                    itemObj.rotationItem.transform.rotation = UpRotation;
                    break;
                case GameInput.VirtualButton.Down:
                    itemObj.rotationItem.transform.rotation = DownRotation;
                    break;
                // Any other button keeps the rotation it has in the prefab.
                default:
                    break;
            }
        }
    }
}
