/*
 * Pauses its AudioSource while Time.timeScale is 0 and resumes it otherwise, checking every frame.
 */
using UnityEngine;

public class Pauser : MonoBehaviour
{
    public AudioSource source;
    public void Awake()
    {
        source = GetComponent<AudioSource>();
    }
    void Update()
    {
        if(Time.timeScale == 0){
            source.Pause();
        }else{
            source.UnPause();
        }
    }
}
