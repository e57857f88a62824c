/*
 * Offers play, pause, stop and scaling calls on an object Unity requires to carry an AudioSource.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class PlayVideo : MonoBehaviour
{
    public void UpdateScaling()
    {
        
    }

    public void Play()
    {
        
    }

    public void Pause()
    {
        
    }

    public void Stop()
    {
        
    }
    
    public bool IsPlaying()
    {
        return false;
    }
}
