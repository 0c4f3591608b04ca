/*
 * Looks up scene effects by name and switches them on or off, either directly or with an automatic
 * stop after each effect's configured duration. OnEnable builds the name table from the inspector
 * array and hides every effect, so every public method depends on it having run; unknown names are
 * ignored. Playing an effect activates its object, clears its particles and plays them; stopping
 * stops the particles first and then deactivates the object. A static Instance finds the scene's
 * manager lazily and is cleared on disable. Effects can also be moved to an attach point or
 * returned to their configured parent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EffectManager : MonoBehaviour
{
    /// <summary>
    /// One inspector entry: name is the lookup key, duration feeds the delayed stop, parent is
    /// where SetEffectPosition returns fx when given no attach point, and isPlaying mirrors the
    /// last play or stop request.
    /// </summary>
    [Serializable()]
    public class EffectItem
    {
        public string name;
        public float duration;
        public Transform parent;
        public GameObject fx;
        public ParticleSystem fxParticle;
        internal bool isPlaying;
    }

    public EffectItem[] effectItems;
    Dictionary<string, EffectItem> effectItemDic;
    public const string Head = "Head";
    public const string Body = "Body";
    public const string Shoes = "Shoes";
    public const string Bag = "Bag";

    static EffectManager instance;
    /// <summary>
    /// Returns the instance set in Awake, or searches the scene when it is null, for example after
    /// OnDisable has cleared it.
    /// </summary>
    public static EffectManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = GameObject.FindObjectOfType<EffectManager>();
            }
            return instance;
        }
    }

    void Awake()
    {
        instance = this;
    }

    private void OnEnable()
    {
        // The table is rebuilt on every enable; a duplicate name makes Dictionary.Add throw and
        // ends the loop early.
        effectItemDic = new Dictionary<string, EffectItem>();
        foreach (var item in effectItems)
        {
            item.fx.SetActive(false);
            effectItemDic.Add(item.name, item);
        }
    }

    private void OnDisable()
    {
        instance = null;
    }

    public void SetEffectActive(string name, bool isActive)
    {
        if (!effectItemDic.ContainsKey(name))
        {
            return;
        }

        // Without a ParticleSystem the call does nothing at all, not even toggling the object.
        if (effectItemDic[name].fxParticle != null)
        {
            if (isActive)
            {
                effectItemDic[name].isPlaying = true;
                effectItemDic[name].fx.SetActive(isActive);
                // Clearing before Play keeps particles from a previous run out of the restarted
                // effect.
                effectItemDic[name].fxParticle.Clear();
                effectItemDic[name].fxParticle.Play();
            }
            else
            {
                effectItemDic[name].isPlaying = false;
                effectItemDic[name].fxParticle.Stop();
                effectItemDic[name].fx.SetActive(isActive);
            }
        }
    }

    public void SetEffectActive(string name, bool isActive, Transform tran)
    {
        if (!effectItemDic.ContainsKey(name))
        {
            return;
        }

        GameObject fx = effectItemDic[name].fx;
        // The position moves even when the effect has no ParticleSystem or is being switched off.
        if (tran != null )
        {
            fx.transform.position = tran.position;
        }
        if (effectItemDic[name].fxParticle != null)
        {
            if (isActive)
            {
                effectItemDic[name].isPlaying = true;
                fx.SetActive(isActive);
                effectItemDic[name].fxParticle.Clear();
                effectItemDic[name].fxParticle.Play();
            }
            else
            {
                effectItemDic[name].isPlaying = false;
                effectItemDic[name].fxParticle.Stop();
                fx.SetActive(isActive);
            }
        }
    }

    public void SetEffectActiveDelayStop(string name, bool isActive)
    {
        if (!effectItemDic.ContainsKey(name))
        {
            return;
        }

        if (effectItemDic[name].fxParticle != null)
        {
            if (isActive)
            {
                ParticleSystemPlayHelper.PlayFx(effectItemDic[name].fxParticle, true);
                effectItemDic[name].isPlaying = true;

                // Passing true includes inactive children, so trails and helpers under disabled
                // nodes are reset too; clearing a trail removes the points left from its previous
                // play.
                var trails = effectItemDic[name].fxParticle.GetComponentsInChildren<TrailRenderer>(true);
                foreach(var trail in trails)
                {
                    trail.Clear();
                }

                var animationHepler = effectItemDic[name].fxParticle.GetComponentsInChildren<AnimationPlayHelper>(true);
                foreach(var helper in animationHepler)
                {
                    helper.ResetAnimation();
                }

                // StopAllCoroutines cancels every pending delayed stop on this component,
                // including ones started for other names, so only the most recent delayed effect
                // is stopped automatically.
                StopAllCoroutines();
                StartCoroutine(DelayStopFx(effectItemDic[name].duration, name));
            }
            else
            {
                effectItemDic[name].isPlaying = false;
                effectItemDic[name].fxParticle.Stop();
                effectItemDic[name].fx.SetActive(isActive);
            }
        }
    }

    public void SetEffectPosition(string name, Transform tran)
    {
        if (!effectItemDic.ContainsKey(name))
        {
            return;
        }

        GameObject fx = effectItemDic[name].fx;
        if (fx == null)
        {
            return;
        }

        // With an attach point, fx becomes its child with zero local offset, unit scale and no
        // rotation; without one it returns to the configured parent and keeps its world transform.
        if (tran != null)
        {
            fx.transform.SetParent(tran);
            fx.transform.localPosition = Vector3.zero;
            fx.transform.localScale = Vector3.one;
            fx.transform.localRotation = Quaternion.identity;
        }
        else
        {
            Transform baseParent = effectItemDic[name].parent;
            if (baseParent != null)
            {
                fx.transform.SetParent(baseParent);
            }
        }
    }

    /// <summary>
    /// WaitForSeconds counts scaled time, so at time scale 0 the effect stays on until time
    /// resumes; the stop goes through the two-argument SetEffectActive.
    /// </summary>
    IEnumerator DelayStopFx(float delayTime, string name)
    {
        yield return new WaitForSeconds(delayTime);

        SetEffectActive(name, false);
    }
}
