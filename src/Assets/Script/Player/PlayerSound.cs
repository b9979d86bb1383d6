using UnityEngine;

public class PlayerSound : MonoBehaviour
{
    [Header("Audio Sources")]
    public AudioSource _aSrcGeneral = null;
    public AudioSource _aSrcInteractBlip = null;
    public AudioSource _aSrcItemPickup = null;
    /// <summary>
    /// Includes inactive sources. PlayerVisual refreshes this right after spawning a race model.
    /// </summary>
    public AudioSource[] _cachedAudioSources;

    [Header("Audio Clips")]
    public AudioClip _teleport = null;
    public AudioClip _portalInteract = null;
    public AudioClip _waterEnter = null;
    public AudioClip _waterExit = null;

    // the race model brings its own sources; keep them all at hand.
    public void ReCache_AudioSources() => _cachedAudioSources = GetComponentsInChildren<AudioSource>(true);
}
