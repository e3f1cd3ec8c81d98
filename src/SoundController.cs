/*
 * Plays named sound clips as one-shots through this object's AudioSource, reached through a static
 * instance assigned in Awake.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class SoundController : MonoBehaviour
{
    public static SoundController Instance;
    public AudioSource audioSource;
    public SerializableVars.AudioDictionary audioDictionary;

    private void Awake()
    {
        // Each Awake overwrites Instance, so the most recently awakened controller is the one
        // used.
        Instance = this;
        this.audioSource = GetComponent<AudioSource>();
    }

    public void PlaySound(string sName)
    {
        this.audioSource.PlayOneShot(this.audioDictionary.Find(sName));
    }
}
