// ParticleSystemPlayHelper: plays or stops an effect; a missing effect is skipped.
using UnityEngine;

public static class ParticleSystemPlayHelper
{
    /// <summary>
    /// Playing also shows the effect's object; stopping leaves it shown.
    /// </summary>
    public static void PlayFx(ParticleSystem ps, bool play = true)
    {
        if (!ps)
            return;
        if (play)
        {
            ps.gameObject.SetActive(true);
            ps.Play();
        }
        else
        {
            ps.Stop();
        }
    }

    /// <summary>
    /// Every particle system of the object and under it.
    /// </summary>
    public static void PlayFx(GameObject go, bool play = true)
    {
        if (!go)
            return;
        if (play)
            go.SetActive(true);
        foreach (var ps in go.GetComponentsInChildren<ParticleSystem>(true))
        {
            if (play)
                ps.Play();
            else
                ps.Stop();
        }
    }
}
