/*
 * Plays particle effects by name. Start indexes fxs by each effect's object name. PlayFx plays all
 * of them when ignoreMessage is set, and otherwise only the effect whose name equals the message.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnimationEnentPlayFx : MonoBehaviour
{
    public ParticleSystem[] fxs;
    public bool ignoreMessage;

    private Dictionary<string, ParticleSystem> fxDictionary;

    void Start()
    {
        fxDictionary = new Dictionary<string, ParticleSystem>();
        foreach (var fx in fxs)
        {
            // Two effects sharing a name make Add throw, which stops the indexing.
            fxDictionary.Add(fx.name, fx);
        }
    }

    private void PlayFx(string message)
    {
        if (ignoreMessage)
        {
            foreach (var fx in fxs)
            {
                ParticleSystemPlayHelper.PlayFx(fx, true);
            }
            return;
        }
        ParticleSystem target = null;
        if (!fxDictionary.TryGetValue(message, out target))
        {
            return;
        }
        ParticleSystemPlayHelper.PlayFx(target, true);
    }

}
