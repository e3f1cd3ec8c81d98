using UnityEngine;

/// <summary>
/// Shows one of the game's screens at a time and stops the game's time while one is open.
/// blockChange holds the current screen through the tutorial and the finale.
/// </summary>
public class UICanvasController : MonoBehaviour
{
    public static UICanvasController Instance;

    public GameObject[] canvases;
    public int curActiveCanvas = -1;
    public bool blockChange;

    void Awake()
    {
        Instance = this;
        DisableCanvases();
    }

    void Update()
    {
        // The Skills button opens the skill screen when nothing is open and closes it again.
        if (Input.GetButtonDown("Skills"))
        {
            if (curActiveCanvas == -1)
            {
                SetActiveCanvas("SkillsSpace");
            }
            else if (GetCurrentActiveCanvas() == "SkillsSpace")
            {
                DisableCanvases();
            }
        }
    }

    public string GetCurrentActiveCanvas()
    {
        return curActiveCanvas == -1 ? string.Empty : canvases[curActiveCanvas].name;
    }

    public void SetActiveCanvas(string canvasName)
    {
        if (blockChange)
            return;

        for (int i = 0; i < canvases.Length; i++)
        {
            canvases[i].SetActive(canvases[i].name == canvasName);
            if (canvases[i].name == canvasName)
            {
                curActiveCanvas = i;
            }
        }

        Time.timeScale = 0;
    }

    public void DisableCanvases()
    {
        if (blockChange)
            return;

        foreach (var canvas in canvases)
        {
            canvas.SetActive(false);
        }

        curActiveCanvas = -1;
        Time.timeScale = 1;
    }
}
