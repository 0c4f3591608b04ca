/*
 * Shows curShoes only while the Animator's current state on the chosen layer carries the
 * Watch_Shoe tag. LateUpdate compares each frame's tag hash with the previous frame's.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class WatchShoesController : MonoBehaviour
{
    public GameObject curShoes;
    public int layer;

    private Animator animator;
    private int previousStateTagHash;
    private readonly int RelaxTagHash = Animator.StringToHash("Watch_Shoe");

    private void Start()
    {
        // Hidden at start. previousStateTagHash begins at 0, so a first frame already in the
        // tagged state still counts as entering it.
        curShoes.SetActive(false);
        animator = GetComponent<Animator>();
    }

    private void LateUpdate()
    {
        AnimatorStateInfo currentAnimatorStateInfo = animator.GetCurrentAnimatorStateInfo(layer);
        int tagHash = currentAnimatorStateInfo.tagHash;

        // Leaving the tagged state hides the shoes, and so does starting a transition while still
        // in it.
        if (previousStateTagHash == RelaxTagHash && (animator.IsInTransition(layer) || tagHash != RelaxTagHash))
        {
            OnEndWatchShoes();
        }
        else if (previousStateTagHash != RelaxTagHash && tagHash == RelaxTagHash)
        {
            OnStartWatchShoes();
        }
        previousStateTagHash = tagHash;
    }

    public void OnStartWatchShoes()
    {
        if (curShoes)
            curShoes.SetActive(true);
    }
    public void OnEndWatchShoes()
    {
        if (curShoes)
            curShoes.SetActive(false);
    }
}
