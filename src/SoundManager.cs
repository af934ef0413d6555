/*
 * Controls background music and effects through an AudioMixer. Each frame it compares the BGM and
 * sound options with their last seen values and, on a change, sets the matching mixer parameter to
 * full or silent. The play methods first stop every child AudioSource, so only one track plays,
 * and start a track only while BGM is on.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Audio;

public class SoundManager : MonoBehaviour 
{

    private static SoundManager instance = null;
    public static SoundManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(SoundManager)) as SoundManager;
            }

            return instance;
        }
    }

    [SerializeField]
    private AudioMixer mixer;
   
    [SerializeField]
    private AudioSource bgmMain;
   
    [SerializeField]
    private AudioSource bgm30;

    [SerializeField]
    private List<AudioSource> bgmForMaps;
    void Update()
    {
        // Volume is written only when the option changes; previousBGM starts true, so BGM that is
        // off on the first frame gets silenced then.
        if (!this.previousBGM && OptionManager.Instance.IsBGMOn)
        {
            this.SetBGMVolume(1.0f);
        }
        else if (this.previousBGM && !OptionManager.Instance.IsBGMOn)
        {
            this.SetBGMVolume(0.0f);
        }
        this.previousBGM = OptionManager.Instance.IsBGMOn;

        if (!this.previousSound && OptionManager.Instance.IsSoundOn)
        {
            this.SetEffectVolume(1.0f);
        }
        else if (this.previousSound && !OptionManager.Instance.IsSoundOn)
        {
            this.SetEffectVolume(0.0f);
        }
        this.previousSound = OptionManager.Instance.IsSoundOn;
    }

    private bool previousBGM = true;
    private bool previousSound = true;

	public void SetEffectVolume(float volume)
    {
        // Lerp clamps volume to 0–1 and maps it onto -80..0 dB: 1 gives 0, 0.5 gives -40, 0 gives
        // -80.
        float v = Mathf.Lerp(-80f,0.0f,volume);
        mixer.SetFloat("volume_effect", v);
       
    }

    public void SetBGMVolume(float volume)
    {
        float v = Mathf.Lerp(-80f,0.0f,volume);
        mixer.SetFloat ( "volume_bgm", v);
    }
    public void PlayBGMforMain()
    {
        this.StopBGM();
        if (OptionManager.Instance.IsBGMOn)
        {
            this.bgmMain.Play();
        }
        
    }

    public void PlayBGMfor30()
    {
        this.StopBGM();
        if (OptionManager.Instance.IsBGMOn)
        {
            this.bgm30.Play();
        }
        
    }

    public void PlayBGMforMaps(int id)
    {
        this.StopBGM();
        if (OptionManager.Instance.IsBGMOn)
        {
            // id indexes bgmForMaps directly and must be within the list's range.
            this.bgmForMaps[id].Play();
        }
    }
    public void StopBGM()
    {
		foreach (AudioSource src in gameObject.GetComponentsInChildren<AudioSource>()) {
			src.Stop();
		}
    }
}
