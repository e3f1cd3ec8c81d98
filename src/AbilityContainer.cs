/*
 * Draggable UI nodes that form an undirected graph of abilities. A left-drag moves a node and
 * redraws its lines, and releasing it within 500 units of the abyss zone destroys it. A right-drag
 * shows a helper line from LineControl; on release it links or unlinks the nearest other node
 * within 120 units. Each link is stored once on each end, and both records share one LineRenderer.
 * The static abilityContainers registry is shared by all instances and read by AbilityController,
 * and graph changes raise its OnGraphChange.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class AbilityContainer : MonoBehaviour, IPointerDownHandler, IBeginDragHandler, IEndDragHandler, IDragHandler, IPointerEnterHandler, IPointerExitHandler
{
    [HideInInspector]
    public string ID = string.Empty;
    /// <summary>
    /// Shared counter. Each Initialize increments it first, so the first node gets "ability: 1",
    /// the second "ability: 2", and so on.
    /// </summary>
    public static int lastID = 0;

    /// <summary>
    /// True between OnBeginDrag and OnEndDrag of any container. AbilityController reads it to fade
    /// the drag sound in and out.
    /// </summary>
    public static bool draging;

    public string abilityName;

    /// <summary>
    /// Registry of live nodes. GetNearest scans it and prunes destroyed entries, and
    /// AbilityController counts it and builds the graph from it.
    /// </summary>
    public static List<AbilityContainer> abilityContainers = new List<AbilityContainer>();
    public List<ConnectionData> connectionDatas = new List<ConnectionData>();

    /// <summary>
    /// Cursor point from the latest right-drag, shared by all instances. Every container's Update
    /// compares its own position to it to decide whether its outline stays on.
    /// </summary>
    public static Vector2 mousePosition = Vector2.zero;

    public UnityEngine.UI.Outline shineObj;

    /// <summary>
    /// MakeConnection refuses a new link when either end already holds this many entries.
    /// </summary>
    public int maxConnection;
    private bool tryToMakeConnect;

    [HideInInspector]
    public RectTransform rectTransform;

    public GameObject tip; 

    /// <summary>
    /// One end's record of a link: the partner node, the shared line, and start. start is true on
    /// the node that began the link; that node owns line point 0 and the partner owns point 1.
    /// </summary>
    public class ConnectionData
    {
        public AbilityContainer pair;
        public LineRenderer line;

        public bool start;

        public ConnectionData(AbilityContainer abilityContainer, LineRenderer lineRenderer, bool endOrStart)
        {
            pair = abilityContainer;
            line = lineRenderer;
            start = endOrStart;
        }
    }

    /// <summary>
    /// Initialize runs from Awake and can be called again from CreateAbility after Instantiate. The
    /// flag makes later calls no-ops, so the counter, ID and registry entry are set only once.
    /// </summary>
    bool initialized = false;
    void Awake()
    {
        Initialize();
    }


    public void Initialize()
    {
        if (initialized) return;
        initialized = true;
        lastID += 1;
        ID = "ability: " + lastID;
        abilityContainers.Add(this);
        rectTransform = GetComponent<RectTransform>();
        // Null-conditional, because a scene-placed node's Awake may run before
        // AbilityController.Awake has set Instance.
        AbilityController.Instance?.OnGraphChange?.Invoke();
    }

    void Update()
    {
        // The outline goes off unless the right button is held and the shared helper point is
        // within 120 units. While dragging, OnDrag calls Shine on the nearest node each frame to
        // relight it.
        if (!Input.GetMouseButton(1) || Vector2.Distance(mousePosition, rectTransform.anchoredPosition) > 120)
        {
            StopShine();
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (Input.GetMouseButton(0))
        {
            // A left press snaps the node to the cursor, and its lines are dragged along with it.
            rectTransform.anchoredPosition = LineControl.Instance.GetMousePosition();
            MoveAllLines();
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (Input.GetMouseButton(0))
        {
            rectTransform.anchoredPosition = LineControl.Instance.GetMousePosition();
            MoveAllLines();

            // Uses the same 500-unit threshold as the destroy check in OnEndDrag, so the zone is
            // shown exactly where a release would delete the node.
            if (Vector2.Distance(rectTransform.anchoredPosition, AbilityController.Instance.abyssZoneRect.anchoredPosition) < 500)
            {
                AbilityController.Instance.ShowAbyss();
            }
            else
            {
                AbilityController.Instance.DontShowAbyss();
            }
        }
        else if (Input.GetMouseButton(1))
        {
            // Marks this as a right-drag so that OnEndDrag attempts a link.
            tryToMakeConnect = true;
            mousePosition = LineControl.Instance.HelperLine(rectTransform);
            var nearestAbilityContainer = GetNearest(mousePosition, 120);
            if (nearestAbilityContainer != null)
            {
                nearestAbilityContainer.Shine();
            }
        }
        else
        {
            // Neither mouse button is held, so the "Nothing" clip is played instead.
            AbilityController.Instance.endDragEffect.PlayOneShot(AbilityController.Instance.audioDictionary.Find("Nothing"));
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        draging = true;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        draging = false;
        AbilityController.Instance.DontShowAbyss();
        if (tryToMakeConnect)
        {
            tryToMakeConnect = false;
            // The end point is recomputed at release rather than reusing the shared mousePosition.
            var mPos = LineControl.Instance.HelperLine(rectTransform);
            var nearestAbilityContainer = GetNearest(mPos, 120);
            if (nearestAbilityContainer != null)
            {
                MakeConnection(nearestAbilityContainer);
            }
            else
            {
                AbilityController.Instance.endDragEffect.PlayOneShot(AbilityController.Instance.audioDictionary.Find("Nothing"));
            }
        }

        // This check runs on every release, whichever button was dragging and whether or not a
        // link was attempted.
        if (Vector2.Distance(rectTransform.anchoredPosition, AbilityController.Instance.abyssZoneRect.anchoredPosition) < 500)
        {
            Debug.Log("DESTROY ME");
            DestroyAbility();
        }
    }
    public void OnPointerEnter(PointerEventData eventData)
    {
        tip.SetActive(true);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        tip.SetActive(false);
    }

    /// <summary>
    /// Toggles a link. If neither side records the other, a link is added, provided both ends are
    /// below maxConnection, with this node as start. If both sides record it, it is removed from
    /// both. If only one side records it, nothing happens. Example: maxConnection 2 with 2 entries
    /// already returns silently, with no sound.
    /// </summary>
    public void MakeConnection(AbilityContainer nearAbilityContainer)
    {
        Debug.Log(nearAbilityContainer);
        if (nearAbilityContainer == null)
            return;

        var connectionData = nearAbilityContainer.CheckConnectivity(this);
        var myPairData = CheckConnectivity(nearAbilityContainer);



        if (myPairData == null && connectionData == null) // no connections
        {
            // check max connections
            if (connectionDatas.Count >= maxConnection ||
                nearAbilityContainer.connectionDatas.Count >= nearAbilityContainer.maxConnection)
            {
                return;
            }

            AbilityController.Instance.endDragEffect.PlayOneShot(AbilityController.Instance.audioDictionary.Find("Connect"));

            // The same LineRenderer goes into both records, so moving either end updates this one
            // line.
            var l = LineControl.Instance.CreateLine(this, nearAbilityContainer);
            connectionDatas.Add(new ConnectionData(nearAbilityContainer, l, true));
            nearAbilityContainer.connectionDatas.Add(new ConnectionData(this, l, false));
            AbilityController.Instance.OnGraphChange.Invoke();
        }
        else if (myPairData != null && connectionData != null) // has connections
        {
            AbilityController.Instance.endDragEffect.PlayOneShot(AbilityController.Instance.audioDictionary.Find("Disconect"));
            DestroyConnection(nearAbilityContainer);
            nearAbilityContainer.DestroyConnection(this);
            AbilityController.Instance.OnGraphChange.Invoke();
        }
    }

    /// <summary>
    /// Removes only the first entry whose partner is pair and deletes its line. Nothing happens
    /// when there is no such entry.
    /// </summary>
    public void DestroyConnection(AbilityContainer pair)
    {
        for (int i = 0; i < connectionDatas.Count; i++)
        {
            if (connectionDatas[i].pair == pair)
            {
                if (connectionDatas[i].line != null)
                {
                    LineControl.Instance.DeleteLine(connectionDatas[i].line);
                }
                connectionDatas.RemoveAt(i);
                return;
            }
        }
    }

    /// <summary>
    /// Each partner drops its record of this node, which deletes the shared lines. The node then
    /// leaves the registry and its object is destroyed. Its abilityName is appended to
    /// destroyedAbilites, which DestroyAllAbilites uses later to respawn nodes.
    /// </summary>
    public void DestroyAbility()
    {
        for (int i = 0; i < connectionDatas.Count; i++)
        {
            if (connectionDatas[i].line != null)
            {
                connectionDatas[i].pair.DestroyConnection(this);
            }
        }

        connectionDatas = null;
        abilityContainers.Remove(this);
        Destroy(gameObject);
        SoundController.Instance.PlaySound("AbyssDelete");

        AbilityController.Instance.destroyedAbilites.Add(abilityName);

        // check all crafts
        AbilityController.Instance.OnGraphChange?.Invoke();

    }
    /// <summary>
    /// The same teardown as DestroyAbility, but with no sound and no entry in destroyedAbilites.
    /// DestroyAllAbility uses it.
    /// </summary>
    public void DestroyAbilityDontAdd()
    {
        for (int i = 0; i < connectionDatas.Count; i++)
        {
            if (connectionDatas[i].line != null)
            {
                connectionDatas[i].pair.DestroyConnection(this);
            }
        }

        connectionDatas = null;
        abilityContainers.Remove(this);
        Destroy(gameObject);

        // check all crafts
        AbilityController.Instance.OnGraphChange?.Invoke();

    }

    public static void DestroyAllAbility()
    {
        // The loop ends because each DestroyAbilityDontAdd removes index 0 from the registry.
        while (abilityContainers.Count > 0)
        {
            abilityContainers[0].DestroyAbilityDontAdd();
        }
    }

    /// <summary>
    /// Writes this node's position into its own end of each line: point 0 when start is true, point
    /// 1 otherwise.
    /// </summary>
    public void MoveAllLines()
    {
        foreach (ConnectionData conn in connectionDatas)
        {
            if (conn.start)
            {
                conn.line.SetPosition(0, rectTransform.anchoredPosition);
            }
            else
            {
                conn.line.SetPosition(1, rectTransform.anchoredPosition);
            }
        }
    }

    /// <summary>
    /// Linear scan of the registry that skips this node. It returns the closest node if its
    /// distance is at most maxDistance, else null. With nodes at 80 and 150 and a max of 120, it
    /// returns the 80 one; with only the 150 one, it returns null.
    /// </summary>
    public AbilityContainer GetNearest(Vector2 position, float maxDistance)
    {
        // Starts high so any real distance wins. With no other nodes it stays above maxDistance
        // and the method returns null.
        var minDist = 1e10f;
        AbilityContainer returner = null;

        for (int i = 0; i < abilityContainers.Count; i++)
        {
            if (abilityContainers[i] == this)
                continue;

            if (abilityContainers[i] == null)
            {
                // Destroyed nodes compare equal to null under Unity's equality and are removed in
                // place. i steps back so the element that shifts into this slot is not skipped.
                abilityContainers.RemoveAt(i);
                i -= 1;
                continue;
            }

            var d = Vector2.Distance(abilityContainers[i].rectTransform.anchoredPosition, position);
            if (d < minDist)
            {
                minDist = d;
                returner = abilityContainers[i];
            }
        }

        if (minDist > maxDistance)
        {
            return null;
        }
        else
        {
            return returner;
        }
    }

    /// <summary>
    /// Returns this node's record for the given partner, or null if there is none.
    /// </summary>
    public ConnectionData CheckConnectivity(AbilityContainer abilityContainer)
    {
        foreach (var h in connectionDatas)
        {
            if (h.pair == abilityContainer)
            {
                return h;
            }
        }

        return null;
    }

    public void Shine()
    {
        shineObj.enabled = true;
    }
    public void StopShine()
    {
        shineObj.enabled = false;
    }
}
