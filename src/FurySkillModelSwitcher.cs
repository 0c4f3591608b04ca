/*
 * Shows either the skill model or the normal model with its weapon, never both at once.
 */
using UnityEngine;

public class FurySkillModelSwitcher : MonoBehaviour
{
    public GameObject mainModelRender;
    public GameObject weapon;
    public GameObject skillModel;
    public Animator skillAnimator;
    public EventRedirector eventRedirector;

    public void SwitchToSkillModel(bool flag)
    {
        skillModel.SetActive(flag);
        mainModelRender.SetActive(!flag);
        weapon.SetActive(!flag);
    }
}
