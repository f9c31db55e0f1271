using UnityEngine;

/// <summary>
/// Plays one-shot clips on an AudioSource that survives scene changes and the destruction of the
/// calling object.
/// </summary>
public static class PersistentAudio
{
    private static AudioSource source;

    public static void Play(AudioClip clip)
    {
        if (source == null)
        {
            GameObject go = new GameObject("PersistentAudio");
            Object.DontDestroyOnLoad(go);
            source = go.AddComponent<AudioSource>();
        }
        source.PlayOneShot(clip);
    }
}
