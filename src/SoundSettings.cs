/*
 * Ties two sliders to the MasterAudio playlist and master volumes.
 */
using UnityEngine;

public class SoundSettings : MonoBehaviour
{
    public UISlider MusicSlider;
    public UISlider SoundSlider;
	void Start ()
    {
	
	}

    public void OnEnable()
    {
        // Within the first 1.5 seconds after a level loads, enabling leaves the sliders as they
        // are.
        if(Time.timeSinceLevelLoad > 1.5f)
        { 
        MusicSlider.value = MasterAudio.PlaylistMasterVolume;
        SoundSlider.value = MasterAudio.MasterVolumeLevel;
        }
    }

    public void OnMusicChange()
    {
        MasterAudio.PlaylistMasterVolume = MusicSlider.value;
    }

    public void OnSoundChange()
    {
        MasterAudio.MasterVolumeLevel = SoundSlider.value;
        // The sound slider also drives the global listener volume.
        AudioListener.volume = SoundSlider.value;
    }

}
