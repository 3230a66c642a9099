/*
 * Passes volume values unchanged to the audio mixer's exposed BGM and SFX parameters.
 */
using UnityEngine;
using UnityEngine.Audio;

public class SettingManager : MonoBehaviour
{
    [Header("音频混音器")]
    public AudioMixer mixer;
    public void SetBGMVolume(float value)
    {
        mixer.SetFloat("BGM", value);
    }
    
    public void SetSFXVolume(float value)
    {
        mixer.SetFloat("SFX", value);
    }
}
