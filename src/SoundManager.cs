using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's music and sound effects. One instance, kept across scenes; the effects are sources
/// that GlobalTools.PlaySound starts.
/// </summary>
public class SoundManager : MonoBehaviour
{
    private static SoundManager _instance;

    private AudioSource _music;
    private readonly List<AudioSource> _sfx = new List<AudioSource>();
    private float _sfxVolume = 1f;
    private bool _paused;

    public static SoundManager Instance
    {
        get
        {
            if (!_instance)
            {
                GameObject go = new GameObject("SoundManager");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<SoundManager>();
            }
            return _instance;
        }
    }

    private void Awake()
    {
        _music = gameObject.AddComponent<AudioSource>();
        _music.clip = Resources.Load<AudioClip>("Sounds/Music");
        _music.loop = true;
        _music.volume = Settings.Data.VolumeMusic;
        _sfxVolume = Settings.Data.VolumeSfx;
        _music.Play();
    }

    public float MusicVolume
    {
        get { return _music.volume; }
        set { _music.volume = value; }
    }

    public float SfxVolume
    {
        get { return _sfxVolume; }
        set
        {
            _sfxVolume = value;
            foreach (AudioSource source in _sfx)
                source.volume = value;
        }
    }

    public bool IsMusicMuted { get { return _music.mute; } }

    public void MuteMusic(bool mute)
    {
        _music.mute = mute;
    }

    /// <summary>
    /// Stops the music and every effect.
    /// </summary>
    public void Stop()
    {
        _music.Stop();
        StopSFX();
    }

    /// <summary>
    /// Pauses the music and the effects, or plays them on.
    /// </summary>
    public void PauseToggle()
    {
        _paused = !_paused;
        AudioListener.pause = _paused;
    }

    public void StopSFX()
    {
        foreach (AudioSource source in _sfx.ToArray())
            StopSFXObject(source);
    }

    public void StopSFXObject(AudioSource source)
    {
        if (source)
        {
            source.Stop();
            Destroy(source.gameObject);
        }
        _sfx.Remove(source);
    }

    /// <summary>
    /// A random sound of the group named in Resources/SoundGroups (one sound name a line); null
    /// when there is no such group.
    /// </summary>
    public AudioEntry LoadFromGroup(string group)
    {
        TextAsset list = Resources.Load<TextAsset>("SoundGroups/" + group);
        if (list == null)
            return null;
        string[] names = list.text.Split(new[] { '\n', '\r' }, System.StringSplitOptions.RemoveEmptyEntries);
        string name = names[Random.Range(0, names.Length)].Trim();
        return new AudioEntry(name, Resources.Load<AudioClip>("Sounds/" + name));
    }

    /// <summary>
    /// Starts an effect of the given clip name; it goes when it has played, unless it loops.
    /// </summary>
    public AudioSource PlaySFX(string name, bool loop)
    {
        _sfx.RemoveAll(x => !x);
        GameObject go = new GameObject("Sound " + name);
        AudioSource source = go.AddComponent<AudioSource>();
        source.clip = Resources.Load<AudioClip>("Sounds/" + name);
        source.loop = loop;
        source.volume = _sfxVolume;
        source.Play();
        _sfx.Add(source);
        if (!loop)
            Destroy(go, source.clip.length);
        return source;
    }
}
