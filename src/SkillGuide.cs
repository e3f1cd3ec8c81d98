/*
 * Plays a click-through tutorial of tip objects on the skills canvas the first time it runs, or
 * every time when the AllwaysShowGuide preference is 1; otherwise it just shows firstTip.
 */
using Cinemachine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SkillGuide : MonoBehaviour
{
    public GameObject[] tips;

    public GameObject firstTip;

    public void Start()
    {
        if (PlayerPrefs.GetInt("SkillGuide")==0||PlayerPrefs.GetInt("AllwaysShowGuide")==1)
        {
            StartCoroutine(Tip_C());
        }
        else
        {
            firstTip.SetActive(true);
        }
    }

    /// <summary>
    /// Game time is paused with timeScale 0 while the tips show; WaitUntil still checks every
    /// frame, so clicks keep working.
    /// </summary>
    public IEnumerator Tip_C() 
    {
        yield return null;
        yield return null;


        UICanvasController.Instance.SetActiveCanvas("SkillsSpace");
        UICanvasController.Instance.blockChange = true;
        UnityEngine.Time.timeScale = 0;


        tips[0].SetActive(true);

        yield return new WaitUntil(() => Input.GetMouseButtonDown(0));
        yield return new WaitUntil(() => Input.GetMouseButtonUp(0));


        // Each click, a full press then release, hides the current tip and shows the next one;
        // after the last tip the guide is marked as seen in PlayerPrefs.
        for (int i = 1; i < tips.Length; i++)
        {
            tips[i-1].SetActive(false);
            tips[i].SetActive(true);
            yield return new WaitUntil(() => Input.GetMouseButtonDown(0));
            yield return new WaitUntil(() => Input.GetMouseButtonUp(0));
        }

        tips[tips.Length-1].SetActive(false);
        firstTip.SetActive(true);
        PlayerPrefs.SetInt("SkillGuide", 1);

        UICanvasController.Instance.blockChange = false;
        UICanvasController.Instance.DisableCanvases();


    }
}
