using UnityEngine;

/// <summary>
/// Applies the sound option to the listener.
/// </summary>
public class SoundController : MonoBehaviour
{
    void Update()
    {
        AudioListener.volume = Global.bAudioOn ? 1 : 0;
    }

    public void PlaySound()
    {
        // No jump sound is set up; the call is kept for the jump.
    }
}
