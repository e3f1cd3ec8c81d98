/*
 * Singleton that holds the player stat block and the crafting rules. CheckCrafts rebuilds the list
 * of name edges from AbilityContainer's registry and counts disjoint copies of each craft's edge
 * pattern, invoking onCraft once per copy. It then adds a fixed bonus per node and pushes the
 * stats to PlayerController and the UI. It also spawns ability prefabs, shows the abyss zone,
 * fades the drag sound, and respawns nodes from the destroyed list.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using static AbilityController;

public class AbilityController : MonoBehaviour
{
    public static AbilityController Instance;

    /// <summary>
    /// A struct, so assigning defaultStats copies it, and later edits to stats never change
    /// defaultStats.
    /// </summary>
    [System.Serializable]
    public struct Stats
    {
        public float speed;
        public float attackPower;
        public float armor;
        public float maxHealth;
        public float range;
        public bool dash;
        public bool damageBack;
        public bool rangedSlash;
        public float healPower;
        public float attackSpeed;

        public Stats(float speed, float attackPower, float armor, float maxHealth, float range,
            bool dash, bool damageBack, bool rangedSlash, float healPower, float attackSpeed)
        {
            this.speed = speed;
            this.attackPower = attackPower;
            this.armor = armor;
            this.maxHealth = maxHealth;
            this.range = range;
            this.dash = dash;
            this.damageBack = damageBack;
            this.rangedSlash = rangedSlash;
            this.healPower = healPower;
            this.attackSpeed = attackSpeed;
        }

        public static readonly Stats defaultStats = new Stats(
            speed: 5,
            attackPower: 10,
            armor: 0,
            maxHealth: 100,
            range: 1,
            dash: false,
            damageBack: false,
            rangedSlash: false,
            healPower: 1,
            attackSpeed: 1
            );
    }

    public Stats stats;
    /// <summary>
    /// Receives a name on each abyss deletion. DestroyAllAbilites reads every second entry.
    /// </summary>
    public List<string> destroyedAbilites = new List<string>();
    public GameObject[] abilitesPrefabs;
    public Transform abilitesParent;
    public AbilityCraft[] abilityCrafts;
    public List<StringPair> currentGraph = new List<StringPair>();

    /// <summary>
    /// Edge between two ability names. uniqueID tells apart same-named edges that join different
    /// nodes.
    /// </summary>
    [System.Serializable]
    public class StringPair
    {
        public string first;
        public string second;

        [HideInInspector]
        public string uniqueID;

        public StringPair(string first, string second, string uniqueID)
        {
            this.first = first;
            this.second = second;
            this.uniqueID = uniqueID;
        }

        /// <summary>
        /// Compares names only and ignores uniqueID. It is a plain overload, so only callers that
        /// invoke it directly (CountIn, CountOccurrences) get name equality.
        /// </summary>
        public bool Equals(StringPair obj)
        {
            return obj.first == first && obj.second == second;
        }

        public bool AllEquals(StringPair obj)
        {
            return obj.first == first && obj.second == second && obj.uniqueID == uniqueID;
        }

        /// <summary>
        /// Orders the pair so first is not greater than second under culture-sensitive comparison.
        /// For example, ("speed","armor") becomes ("armor","speed"), so the direction of a link
        /// does not matter.
        /// </summary>
        public void Sort()
        {
            int comparisonResult = string.Compare(first, second);

            if (comparisonResult == 0)
            {
                return;
            }
            else if (comparisonResult > 0)
            {
                // Меняем строки местами, если first больше second
                string temp = first;
                first = second;
                second = temp;
            }
            else if (comparisonResult < 0)
            {
                // Если уже first меньше second
                return;
            }
        }

        /// <summary>
        /// Requires a full match, including uniqueID.
        /// </summary>
        public bool ContainsIn(List<StringPair> stringPairs)
        {
            foreach (StringPair item in stringPairs)
            {
                if (item.AllEquals(this))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Counts name-only matches, ignoring uniqueID.
        /// </summary>
        public int CountIn(List<StringPair> stringPairs)
        {
            int count = 0;
            foreach (StringPair item in stringPairs)
            {
                if (item.Equals(this))
                {
                    count++;
                }
            }
            return count;
        }
    }

    [System.Serializable]
    public class AbilityCraft
    {
        public string craftName;
        /// <summary>
        /// Multiset of edges that must all be present. One matching graph edge is consumed per
        /// pattern edge.
        /// </summary>
        public List<StringPair> craftStruct;
        public UnityEngine.Events.UnityEvent onCraft;
    }

    public UnityEngine.Events.UnityEvent OnGraphChange;
    public GameObject abyssZone;
    public Animator abyssAnimator;
    public RectTransform abyssZoneRect;
    public TMP_Text abilitesCount;
    public int maxAbilityCount = 10;

    public AudioSource dragEffect;
    public AudioSource endDragEffect;

    public SerializableVars.AudioDictionary audioDictionary;

    void Awake()
    {
        Instance = this;
        // The registry is static, so entries from a previous scene would remain without this
        // clear.
        AbilityContainer.abilityContainers.Clear();
        abyssZoneRect = abyssZone.GetComponent<RectTransform>();
        stats = Stats.defaultStats;

        abilitesPrefabs = Resources.LoadAll<GameObject>("Abilites");

        // sort graphs
        foreach (var c in abilityCrafts)
        {
            SortGraph(c.craftStruct);
            foreach (StringPair pair in c.craftStruct)
            {
                // Normalizes craft edges the same way GetCurrentGraph does, so an edge matches
                // regardless of which node started the link.
                pair.Sort();
            }
        }

        DrawStats();
    }

    public void Start()
    {
        SetPlayerStats();
    }
    
    public TMP_Text speedField;
    public TMP_Text attackPowerField;
    public TMP_Text armorField;
    public TMP_Text maxHealthField;
    public TMP_Text rangeField;
    public TMP_Text healPowerField;
    public TMP_Text attackSpeedField;

    public GameObject dashField;
    public GameObject damageBackField;
    public GameObject rangedSlashField;

    void Update()
    {
        abilitesCount.text = AbilityContainer.abilityContainers.Count.ToString() + "/" + maxAbilityCount.ToString() + " умений.";

        // Unscaled time keeps the fade working while the game is paused. It fades out five times
        // faster than it fades in, and snaps to 0 below 0.1.
        if (AbilityContainer.draging)
        {
            dragEffect.volume = Mathf.Lerp(dragEffect.volume, 1, Time.unscaledDeltaTime);
        }
        else
        {
            dragEffect.volume = Mathf.Lerp(dragEffect.volume, 0, Time.unscaledDeltaTime*5);
            if (dragEffect.volume < 0.1f)
            {
                dragEffect.volume = 0;
            }
        }

        
    }

    /// <summary>
    /// Does nothing at the cap. If no prefab's abilityName matches, prefabIndex stays 0 and the
    /// first loaded prefab is spawned. The Initialize guard means the explicit call only matters if
    /// Awake has not already run it.
    /// </summary>
    public void CreateAbility(string abilityName)
    {
        if (AbilityContainer.abilityContainers.Count >= maxAbilityCount)
            return;

        int prefabIndex = 0;
        for (int i = 0; i < abilitesPrefabs.Length; i++)
        {
            if (abilitesPrefabs[i].GetComponent<AbilityContainer>().abilityName == abilityName)
            {
                prefabIndex = i;
                break;
            }
        }
        var a = Instantiate(abilitesPrefabs[prefabIndex], abilitesParent);
        a.GetComponent<RectTransform>().anchoredPosition = GetRandomPoint();
        a.GetComponent<AbilityContainer>().Initialize();
    }

    public Vector2 GetRandomPoint()
    {
        // Picks a random point within 250 units of the parent's anchor. For example, an angle of
        // π/2 and a distance of 100 give (x, y + 100).
        float angle = UnityEngine.Random.Range(0, 360 * Mathf.Deg2Rad);
        float distance = UnityEngine.Random.Range(0f, 250f);

        float x = abilitesParent.GetComponent<RectTransform>().anchoredPosition.x + Mathf.Cos(angle) * distance;
        float y = abilitesParent.GetComponent<RectTransform>().anchoredPosition.y + Mathf.Sin(angle) * distance;

        return new Vector2(x, y);
    }

    /// <summary>
    /// Rebuilds the edge list from both ends of every link. The ID-based uniqueID keeps the
    /// mirrored copy of a link out while still keeping parallel links between same-named tokens.
    /// With no tokens it returns early with an empty graph.
    /// </summary>
    public void GetCurrentGraph()
    {
        currentGraph = new List<StringPair>();

        if (AbilityContainer.abilityContainers.Count == 0)
            return;

        foreach (var container in AbilityContainer.abilityContainers)
        {
            foreach(var d in container.connectionDatas)
            {
                // The ID pair is sorted so both ends of a link build the same key. For example,
                // "ability: 3" and "ability: 7" give uniqueID "ability: 3ability: 7" from either
                // side, so the mirrored copy fails ContainsIn.
                StringPair stringPair = new StringPair(container.ID, d.pair.ID, "0");
                stringPair.Sort();
                StringPair realPair = new StringPair(container.abilityName, d.pair.abilityName,
                    stringPair.first + stringPair.second);
                realPair.Sort();
                if (!realPair.ContainsIn(currentGraph))
                {
                    currentGraph.Add(realPair);
                }
            } 
        }
    }

    /// <summary>
    /// Orders pairs ordinally, by first and then by second.
    /// </summary>
    public void SortGraph(List<StringPair> pairs)
    {
        pairs.Sort((a, b) =>
        {
            int comparison = string.Compare(a.first, b.first, System.StringComparison.Ordinal);
            if (comparison == 0)
            {
                return string.Compare(a.second, b.second, System.StringComparison.Ordinal);
            }
            return comparison;
        });
    }


    /// <summary>
    /// Greedily counts disjoint copies of pattern. Each round removes one name-equal edge per
    /// pattern item from a copy of sequence, and the loop stops at the first round that misses one.
    /// Example: pattern {(a,b),(b,c)} against {(a,b),(a,b),(b,c)} gives 1, because round two finds
    /// no (b,c). sequence itself is left untouched.
    /// </summary>
    public int CountOccurrences(List<StringPair> pattern, List<StringPair> sequence)
    {
        // проверка на правильные входные данные
        if (pattern == null || sequence == null || pattern.Count == 0)
        {
            return 0;
        }

        if (pattern.Count > sequence.Count)
        {
            return 0;
        }

        int count = 0;
        List<StringPair> sequenceCopy = new List<StringPair>(sequence);

        while (true)
        {
            bool allExist = true;

            foreach (var item in pattern)
            {
                bool exists = false;

                for (int j = 0; j < sequenceCopy.Count; j++)
                {
                    if (sequenceCopy[j].Equals(item))
                    {
                        sequenceCopy.RemoveAt(j);
                        exists = true;
                        break;
                    }
                }

                if (!exists)
                {
                    allExist = false;
                    break;
                }
            }

            if (allExist)
                count++;
            else
                break;
        }

        return count;
    }



    public void CheckCrafts()
    {
        GetCurrentGraph();

        // Stats are reset before crafts and bonuses add to them, so repeated calls do not
        // accumulate.
        ResetStats();

        foreach (var c in abilityCrafts)
        {
            int t = CountOccurrences(c.craftStruct, currentGraph);


            Debug.Log($"{c.craftName} in graph {t} times");
           
            if (t > 0)
            {
                for (int i = 0; i < t; i++)
                {
                    // Invoked t times, so the effect stacks once per copy found.
                    c.onCraft.Invoke();
                }
            }
        }

        // set current abilities
        foreach (var a in AbilityContainer.abilityContainers)
        {
            // Each node passes "<name>/-1000", which SetStat treats as a fixed bonus when the name
            // is a stat key. Other names change nothing.
            SetStat(a.abilityName + "/" + -1000);
        }

        SetPlayerStats();
        DrawStats();
    }

    /// <summary>
    /// SET to player
    /// </summary>
    public void SetPlayerStats()
    {
        PlayerController.Instance.speed = stats.speed;
        PlayerController.Instance.damage = stats.attackPower;
        PlayerController.Instance.attackSpeed = stats.attackSpeed;
        PlayerController.Instance.range = stats.range;
        PlayerController.Instance.healthController.armour = stats.armor;
        PlayerController.Instance.healthController.SetMaxHealth(stats.maxHealth);
        PlayerController.Instance.healthController.healPower = stats.healPower;
        PlayerController.Instance.dash = stats.dash;
        PlayerController.Instance.damageBack = stats.damageBack;
        PlayerController.Instance.rangedSlash = stats.rangedSlash;
    }

    public void ResetStats()
    {
        stats = Stats.defaultStats; 
    }

    // -1000 - MAX;
    public void SetStat(string keyValue)
    {
        var key = keyValue.Split('/')[0];
        string value = keyValue.Split("/")[1];

        switch (key)
        {
            case "speed":
                if(float.Parse(value) < -999)
                {
                    stats.speed += 0.25f;
                }
                else
                {
                    stats.speed += float.Parse(value); 
                }
                break;

            case "attackPower":
                if (float.Parse(value) < -999)
                {
                    stats.attackPower += 2f;
                }
                else
                {
                    stats.attackPower += float.Parse(value);
                }
                break;

            case "armor":
                if (float.Parse(value) < -999)
                {
                    stats.armor++; 
                }
                else
                {
                    stats.armor += float.Parse(value);
                }
                break;

            case "maxHealth":
                if(float.Parse(value) < -999)
                {
                    stats.maxHealth += 10;
                }
                else
                {
                    stats.maxHealth += float.Parse(value);
                }
                
                break;

            case "range":
                if (float.Parse(value) < -999)
                {
                    stats.range += 0.15f; 
                }
                else
                {
                    stats.range += float.Parse(value);
                }
                break;

            case "dash":
                stats.dash = value == "1";
                break;

            case "damageBack":
                stats.damageBack = value == "1";
                break;

            case "rangedSlash":
                stats.rangedSlash = value == "1";

                break;


            case "healPower":
                stats.healPower += float.Parse(value);
                break;

            case "attackSpeed":
                stats.attackSpeed += float.Parse(value);
                break;
        }


    }

    /// <summary>
    /// Shows number stats as text and boolean stats by toggling indicator objects.
    /// </summary>
    public void DrawStats()
    {
        speedField.text = stats.speed.ToString();
        attackPowerField.text = stats.attackPower.ToString();
        armorField.text = stats.armor.ToString();
        maxHealthField.text = stats.maxHealth.ToString();
        rangeField.text = stats.range.ToString();
        healPowerField.text = stats.healPower.ToString();
        attackSpeedField.text = stats.attackSpeed.ToString();

        dashField.SetActive(stats.dash);
        damageBackField.SetActive(stats.damageBack);
        rangedSlashField.SetActive(stats.rangedSlash);
    }

    public void ShowAbyss()
    {
        abyssZone.SetActive(true);
        abyssAnimator.SetBool("Show", true);
    }

    public void DontShowAbyss()
    {
        abyssZone.SetActive(false);
        abyssAnimator.SetBool("Show", false);
    }

    /// <summary>
    /// Clears every node without recording it, then respawns every second destroyed name and sets
    /// the cap to count / 2 + 3. Example: 5 destroyed names give a cap of 5 and respawn indices 0,
    /// 2 and 4. destroyedAbilites itself is not cleared.
    /// </summary>
    public void DestroyAllAbilites()
    {
        AbilityContainer.DestroyAllAbility();
        AbilityContainer.abilityContainers.Clear();

        maxAbilityCount = destroyedAbilites.Count / 2 + 3;

        for (int i = 0; i < destroyedAbilites.Count; i += 2)
        {
            CreateAbility(destroyedAbilites[i]);
        }
    }
}
