using UnityEngine;

/// <summary>
/// A sound picked from a group of sounds.
/// </summary>
public class AudioEntry
{
    public AudioEntry(string name, AudioClip clip)
    {
        Name = name;
        Clip = clip;
    }

    public string Name { get; private set; }
    public AudioClip Clip { get; private set; }
}
