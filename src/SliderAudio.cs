/*
 * Loads the saved sfx and music volumes from PlayerPrefs, applies them to the mixer and the
 * sliders, and saves them again on pause or destroy if the slider callbacks have changed them.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;

public class SliderAudio : MonoBehaviour {

    public AudioMixer masterMixer;

	public Slider sfxSlider;
	public Slider musicSlider;    

    float sfxFloat;
    float musicFloat;

    float sfxOld;
    float musicOld;
    void Awake()
    {
        
        // GetFloat returns 0 for a missing key; Start applies these values only once a music
        // volume has been saved.
        sfxFloat = PlayerPrefs.GetFloat("sfxVol");
        musicFloat = PlayerPrefs.GetFloat("musicVol");

        sfxOld = sfxFloat;
        musicOld = musicFloat;

        Debug.Log("musicfloat" + musicFloat);
    }
    void Start()
    {
        

        // Restores once volumes were saved; until then the mixer keeps its defaults.
        if (PlayerPrefs.HasKey("musicVol"))
        {
            sfxSlider.value = sfxFloat;
            musicSlider.value = musicFloat;

            masterMixer.SetFloat("sfxVol", sfxFloat);
            masterMixer.SetFloat("musicVol", musicFloat);
        }
    }

    public void SetSfxLvl(float sfxLvl)
    {
        masterMixer.SetFloat("sfxVol", sfxLvl);
        sfxFloat = sfxLvl;

    }

    public void SetMusicLvl(float musicLvl)
    {
        masterMixer.SetFloat("musicVol", musicLvl);
        musicFloat = musicLvl;
    }
    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            SaveVolState();
        }
    }

    void OnDestroy()
    {
        SaveVolState();
    }

    public void SaveVolState()
    {        
        // Compares with the values read in Awake, so moving a slider back to its loaded value
        // writes nothing; both keys are written together.
        if (sfxOld != sfxFloat || musicOld != musicFloat)
        {
            Debug.Log("SAVE CHANGED VOL");
            PlayerPrefs.SetFloat("musicVol", musicFloat);
            PlayerPrefs.SetFloat("sfxVol", sfxFloat);
        }
    }
}
