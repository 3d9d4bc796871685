/*
 * Serializable settings for one named audio clip; source is hidden from the Inspector and is not
 * assigned in this class.
 */
using UnityEngine;
using UnityEngine.Audio;

[System.Serializable]
public class Sound
{
    public string name;
    public AudioClip clip;

    public bool isLoop;
    public bool playOnAwake;

    [Range(0f, 1f)] public float volume = 1f;
    [Range(0.1f, 3f)] public float pitch = 1f;

    [HideInInspector] public AudioSource source;
}
