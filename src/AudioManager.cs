using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays clips from Resources/Music, one AudioSource per clip name on a single persistent
/// "AudioManager" object, made again if it was destroyed.
/// </summary>
public static class AudioManager
{
    private static GameObject audioObject;
    private static Dictionary<string, AudioSource> audioSources = new Dictionary<string, AudioSource>();

    public static void PlayAudio(string name, bool isLoop = true)
    {
        if (audioObject == null)
        {
            audioObject = new GameObject("AudioManager");
            Object.DontDestroyOnLoad(audioObject);
            // The old sources went with the destroyed object.
            audioSources.Clear();
        }

        if (!audioSources.TryGetValue(name, out AudioSource source))
        {
            source = audioObject.AddComponent<AudioSource>();
            source.clip = Resources.Load<AudioClip>("Music/" + name);
            audioSources.Add(name, source);
        }

        source.loop = isLoop;
        source.Play();
    }

    public static void StopAudio(string name)
    {
        // A name never played has nothing to stop.
        if (audioObject != null && audioSources.TryGetValue(name, out AudioSource source))
        {
            source.Stop();
        }
    }
}
