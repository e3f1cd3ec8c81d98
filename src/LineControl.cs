/*
 * Singleton that manages LineRenderers in canvas space. It creates and deletes the link lines and
 * shows a helper line from a node to the cursor while the right button is held. Mouse positions
 * are converted to canvasRect local points through the canvas worldCamera.
 */
using System.Collections.Generic;
using UnityEngine;

public class LineControl : MonoBehaviour
{
    public static LineControl Instance;

    public List<LineRenderer> lines;
    public GameObject linePrefab;
    public Transform linesParent;

    public LineRenderer helperLineObj;
    [SerializeField] private Canvas myCanvas;
    [SerializeField] private RectTransform canvasRect;

    /// <summary>
    /// Awake collapses every pre-listed line onto these two origin points.
    /// </summary>
    public Vector3[] vectors = new Vector3[] { Vector3.zero, Vector3.zero};

    public void Awake()
    {
        Instance = this;
        foreach (var lr in lines)
        {
            lr.SetPositions(vectors);
        }
    }
    void Update()
    {
        if (!Input.GetMouseButton(1))
        {
            StopHelping();
        }
    }

    public LineRenderer CreateLine(AbilityContainer start, AbilityContainer end)
    {
        var r = Instantiate(linePrefab, linesParent);

        var lr = r.GetComponent<LineRenderer>();
        // The new line is tracked in lines until DeleteLine removes it.
        lines.Add(lr);

        lr.SetPosition(0, start.rectTransform.anchoredPosition);
        lr.SetPosition(1, end.rectTransform.anchoredPosition);

        return lr;
    }

    public void DeleteLine(LineRenderer line)
    {
        lines.Remove(line);
        Destroy(line.gameObject);
    }

    /// <summary>
    /// Anchors point 0 at the node and moves point 1 to the cursor only when the conversion
    /// succeeds. It returns the converted point for nearest-node checks.
    /// </summary>
    public Vector2 HelperLine(RectTransform rectTransform)
    {
        helperLineObj.gameObject.SetActive(true);
        helperLineObj.SetPosition(0, rectTransform.anchoredPosition);

        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRect, Input.mousePosition, myCanvas.worldCamera, out Vector2 pos))
        {
            helperLineObj.SetPosition(1, pos);
        }

        return pos;
    }

    public void StopHelping()
    {
        helperLineObj.gameObject.SetActive(false);
    }


    public Vector2 GetMousePosition()
    {
        RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRect, Input.mousePosition, myCanvas.worldCamera, out Vector2 pos);
        return pos;
    }
}
