/*
 * Binds a scrollbar to the AudioMixer parameter named soundGroupName and stores its 0–1 value in
 * PlayerPrefs. On first run, when the "_isChanged" flag is not 1, it seeds 0.8. SetSoundLevel
 * updates the fill image, the mixer and the saved value together.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public class AudioController : MonoBehaviour
{
    public string soundGroupName;
    public Scrollbar scrollbar;
    public AudioMixer audioMixer;
    public Image fillable;

    public void Start()
    {
        if( PlayerPrefs.GetInt(soundGroupName + "_isChanged") != 1) 
        {
            PlayerPrefs.SetInt(soundGroupName + "_isChanged", 1);
            PlayerPrefs.SetFloat(soundGroupName, 0.8f);
            scrollbar.value = 0.8f;
            fillable.fillAmount = scrollbar.value;
        }
        else
        {
            scrollbar.value = PlayerPrefs.GetFloat(soundGroupName);
        }
        
        SetSoundLevel();
    }

    public void SetSoundLevel()
    {
        Debug.Log($"Set {soundGroupName} group sound level...: "+GetRealSoundLevel(scrollbar.value));
        fillable.fillAmount = scrollbar.value;
        audioMixer.SetFloat(soundGroupName, GetRealSoundLevel(scrollbar.value));
        PlayerPrefs.SetFloat(soundGroupName, scrollbar.value); 
    }

    /// <summary>
    /// Linear map: 0 gives -80, 0.8 gives 0, and 1 gives +20.
    /// </summary>
    public float GetRealSoundLevel(float scrollbarValue)
    {
        return -80 + (scrollbarValue * 100);
    }
}
