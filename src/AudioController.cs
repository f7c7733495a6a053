using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Plays the sounds and the music as the saved settings allow; the main theme starts on each scene load.
/// </summary>
public class AudioController : MonoBehaviour, IController
{
    [SerializeField] private List<AudioClip> _clips;

    public bool IsSoundsOn;
    public bool IsMusicOn;

    private AudioSource _soundSource;
    private readonly Dictionary<SoundName, AudioSource> _loopSources = new Dictionary<SoundName, AudioSource>();

    public Type ControllerType => typeof(AudioController);

    public void Initialize()
    {
        IsSoundsOn = PlayerPrefs.GetInt("Sounds Settings", 1) == 1;
        IsMusicOn = PlayerPrefs.GetInt("Music Settings", 1) == 1;
        _soundSource = gameObject.AddComponent<AudioSource>();
        SceneManager.sceneLoaded += (scene, mode) => PlayLoopSound(SoundName.MainTheme);
    }

    public void EnableController() { }

    public void DisableController() { }

    public void PlaySound(SoundName sound)
    {
        if (IsSoundsOn) _soundSource.PlayOneShot(GetClip(sound));
    }

    /// <summary>
    /// MainTheme is music and the rest are sounds; each loops only while its setting is on.
    /// </summary>
    public void PlayLoopSound(SoundName sound)
    {
        if (!(sound == SoundName.MainTheme ? IsMusicOn : IsSoundsOn)) return;
        if (!_loopSources.TryGetValue(sound, out var source))
        {
            source = _loopSources[sound] = gameObject.AddComponent<AudioSource>();
            source.clip = GetClip(sound);
            source.loop = true;
        }
        if (!source.isPlaying) source.Play();
    }

    public void StopLoopSound(SoundName sound)
    {
        if (_loopSources.TryGetValue(sound, out var source)) source.Stop();
    }

    public void StopAllLoopSounds()
    {
        foreach (var source in _loopSources.Values) source.Stop();
    }

    private AudioClip GetClip(SoundName sound)
    {
        return _clips.Find(clip => clip.name == sound.ToString());
    }
}
