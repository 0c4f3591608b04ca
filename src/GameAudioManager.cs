// GameAudioManager: the game's sounds, by AudioName or by name. A single sound has one source of its own,
// restarted when asked again; PlayeInterruptSingleAudio first stops the other single sounds. A multiple sound
// has a source for each owner (a component or state), so owners do not cut one another off, until
// StopMultipleAudio. Sounds wait while game time stands still (a paused level) but for PlayAudioIgnorePause.
// loopBgm plays the looping background music; FadeAudio goes over from one music to another in duration.
// The engine stand-in's AudioSource sounds nothing: a source playing is an enabled one. SetSoundSwitch
// mutes or unmutes them all.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameAudioManager : MonoBehaviour
{
    public AudioSource loopBgm;

    private Dictionary<string, AudioSource> singleSources = new Dictionary<string, AudioSource>();
    private Dictionary<KeyValuePair<string, object>, AudioSource> multipleSources = new Dictionary<KeyValuePair<string, object>, AudioSource>();
    private bool soundOn = true;
    private string music;

    private static GameAudioManager instance;

    public static GameAudioManager GetInstance()
    {
        if (!instance)
        {
            instance = FindObjectOfType(typeof(GameAudioManager)) as GameAudioManager;
            if (!instance)
                Debug.Log("Can not find GameAudioManager instance");
        }
        return instance;
    }

    void Awake()
    {
        instance = this;
    }

    void OnDisable()
    {
        instance = null;
    }

    public void PlaySingleAudio(AudioName audioName)
    {
        PlaySingleAudio(audioName.ToString());
    }

    public void PlaySingleAudio(string audioName)
    {
        if (Time.timeScale > 0)
            Play(GetSource(singleSources, audioName, audioName));
    }

    public void PlayAudioIgnorePause(AudioName audioName)
    {
        Play(GetSource(singleSources, audioName.ToString(), audioName.ToString()));
    }

    public void PlayeInterruptSingleAudio(AudioName audioName)
    {
        foreach (var source in singleSources.Values)
        {
            source.enabled = false;
        }
        PlaySingleAudio(audioName);
    }

    public void StopSingleAudio(AudioName audioName)
    {
        AudioSource source;
        if (singleSources.TryGetValue(audioName.ToString(), out source))
            source.enabled = false;
    }

    public void PlayMultipleAudio(AudioName audioName, object owner)
    {
        PlayMultipleAudio(audioName.ToString(), owner);
    }

    public void PlayMultipleAudio(string audioName, object owner)
    {
        if (Time.timeScale > 0)
            Play(GetSource(multipleSources, new KeyValuePair<string, object>(audioName, owner), audioName));
    }

    public void StopMultipleAudio(AudioName audioName, object owner)
    {
        StopMultipleAudio(audioName.ToString(), owner);
    }

    public void StopMultipleAudio(string audioName, object owner)
    {
        AudioSource source;
        if (multipleSources.TryGetValue(new KeyValuePair<string, object>(audioName, owner), out source))
            source.enabled = false;
    }

    /// <summary>
    /// Only when from is the music playing (or none is).
    /// </summary>
    public void FadeAudio(float duration, AudioName from, AudioName to)
    {
        if (music == null || music == from.ToString())
            StartCoroutine(Fade(duration, to.ToString()));
    }

    public void SetSoundSwitch(bool on)
    {
        soundOn = on;
        if (loopBgm)
            loopBgm.mute = !on;
        foreach (var source in singleSources.Values)
        {
            source.mute = !on;
        }
        foreach (var source in multipleSources.Values)
        {
            source.mute = !on;
        }
    }

    IEnumerator Fade(float duration, string to)
    {
        for (float time = 0; time < duration; time += Time.unscaledDeltaTime)
        {
            yield return null;
        }
        music = to;
    }

    AudioSource GetSource<TKey>(Dictionary<TKey, AudioSource> sources, TKey key, string audioName)
    {
        AudioSource source;
        if (!sources.TryGetValue(key, out source))
        {
            var sourceObject = new GameObject(audioName);
            sourceObject.transform.SetParent(transform, false);
            source = sourceObject.AddComponent<AudioSource>();
            source.mute = !soundOn;
            sources.Add(key, source);
        }
        return source;
    }

    static void Play(AudioSource source)
    {
        source.enabled = false;
        source.enabled = true;
    }
}
