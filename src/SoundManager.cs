/*
 * Gives each configured Sound its own AudioSource in Awake, copying its settings and starting
 * those marked playOnAwake. Play, Stop and ChangeVolumeTo50 find a sound by name and use that
 * source, so Awake must have run before any of them is called.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the sounds set in the inspector by name; each one gets its own AudioSource in Awake.
/// </summary>
public class SoundManager : MonoBehaviour
{
    public static SoundManager _instance;

    public List<Sound> sounds = new List<Sound>();

    private void Awake()
    {
        _instance = this;
        foreach (Sound s in sounds)
        {
            s.source = gameObject.AddComponent<AudioSource>();
            s.source.clip = s.clip;
            s.source.volume = s.volume;
            s.source.pitch = s.pitch;
            s.source.loop = s.isLoop;
            s.source.playOnAwake = s.playOnAwake;
            if (s.playOnAwake)
            {
                s.source.Play();
            }
        }
    }

    public void Play(string name)
    {
        sounds.Find(x => x.name == name).source.Play();
    }

    public void Stop(string name)
    {
        sounds.Find(x => x.name == name).source.Stop();
    }

    public void ChangeVolumeTo50(string name)
    {
        Sound s = sounds.Find(x => x.name == name);
        // The value is half of the configured volume rather than of the current one, so calling
        // this again does not keep halving it.
        s.source.volume = s.volume * 0.5f;
    }
}
