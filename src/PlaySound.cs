/*
 * Exposes a parameterless Play that sends the assigned clip to PersistentAudio.
 */
using UnityEngine;

public class PlaySound : MonoBehaviour
{
    public AudioClip sound;

    public void Play()
    {
        PersistentAudio.Play(sound);
    }
}
