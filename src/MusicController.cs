/*
 * Crossfades two tracks: audioSource1 while there are no active enemies, audioSource2 while there
 * are. The playing track ducks to 0.25 when a UI canvas is active (curActiveCanvas != -1), and
 * stop fades both out. Lerping with unscaled time keeps fades running during pause, and fading
 * sources snap to 0 below 0.1.
 */
using UnityEngine;

public class MusicController : MonoBehaviour
{
    public AudioSource audioSource1;
    public AudioSource audioSource2;
    bool restartCombatMusic;

    public bool stop;

    void Update()
    {
        if (stop)
        {
            audioSource1.volume = Mathf.Lerp(audioSource1.volume, 0, Time.unscaledDeltaTime);
            audioSource2.volume = Mathf.Lerp(audioSource2.volume, 0, Time.unscaledDeltaTime);
            audioSource1.volume = audioSource1.volume < 0.1f ? 0 : audioSource1.volume;
            audioSource2.volume = audioSource2.volume < 0.1f ? 0 : audioSource2.volume;
            
            return;
        }


        if (Enemy.activeEnemys.Count > 0)
        {
            if (restartCombatMusic)
            {
                audioSource2.Play();
                restartCombatMusic = false;
            }
            if (UICanvasController.Instance.curActiveCanvas != -1)
            {
                audioSource2.volume = Mathf.Lerp(audioSource2.volume, 0.25f, Time.unscaledDeltaTime);
            }else
            {
                audioSource2.volume = Mathf.Lerp(audioSource2.volume, 1, Time.unscaledDeltaTime);
            }
            audioSource1.volume = Mathf.Lerp(audioSource1.volume, 0, Time.unscaledDeltaTime);
            audioSource1.volume = audioSource1.volume < 0.1f ? 0 : audioSource1.volume;
        }else
        {
            // Set on every calm frame, so the combat track restarts from the beginning at the
            // start of each fight.
            restartCombatMusic = true;
            if (UICanvasController.Instance.curActiveCanvas != -1)
            {
                audioSource1.volume = Mathf.Lerp(audioSource1.volume, 0.25f, Time.unscaledDeltaTime);
            }
            else
            {
                audioSource1.volume = Mathf.Lerp(audioSource1.volume, 1, Time.unscaledDeltaTime);
            }
            audioSource2.volume = Mathf.Lerp(audioSource2.volume, 0, Time.unscaledDeltaTime);
            audioSource2.volume = audioSource2.volume < 0.1f ? 0 : audioSource2.volume;
        }
    }
}
