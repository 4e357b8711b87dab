/*
 * Loads the saved music and effect volumes into the sliders, defaulting to 1. Each slider change
 * saves the value and applies it to the matching PRUISound audio source at once.
 */
using UnityEngine;
using UnityEngine.UI;

public class PRSettingView : dLayout 
{
	public Slider _sliderBgm;
	public Slider _sliderFx;
	
	void Start () 
	{
		_sliderBgm.value = PlayerPrefs.GetFloat("volume_BGM",1f);
		_sliderFx.value = PlayerPrefs.GetFloat("volume_FX",1f);
	}
	
	public void initVolumeBgm(float volume)
	{
		// The key must match the one read in Start, or the saved volume will not come back next
		// time.
		PlayerPrefs.SetFloat("volume_BGM", volume);
		PRUISound.Instance.AudioBgm.volume = volume;
	}
	
	public void initVolumeFx(float volume)
	{
		PlayerPrefs.SetFloat("volume_FX", volume);
		PRUISound.Instance.AudioFx.volume = volume;
	}
	
}
