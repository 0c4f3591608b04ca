/*
 * Lets other code play the assigned skillFx particle system through ParticleSystemPlayHelper.
 */
using UnityEngine;


public class PetSkillEffect : MonoBehaviour
{
    public ParticleSystem skillFx;

    public void PlaySkillFx()
    {
        ParticleSystemPlayHelper.PlayFx(skillFx, true);
    }
}
