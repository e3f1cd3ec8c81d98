using System.Collections;
using UnityEngine;

/// <summary>
/// The player: moves with the axes inside the play field, slashes with Fire1 and picks up the
/// nearest item. AbilityController.SetPlayerStats writes the stats.
/// </summary>
public class PlayerController : MonoBehaviour
{
    public static PlayerController Instance;

    public float speed;
    public float damage;
    public float attackSpeed;
    public float range;
    public bool dash;
    public bool damageBack;
    public bool rangedSlash;
    public bool secondPhase;

    /// <summary>
    /// The arena's size, centred on the origin: x across and y along z.
    /// </summary>
    public Vector2 playField;

    public GameObject slash;
    public GameObject limitTip;

    [HideInInspector] public HealthController healthController;
    [HideInInspector] public Animator animator;

    float _attackTimer;

    void Awake()
    {
        Instance = this;
        healthController = GetComponent<HealthController>();
        animator = GetComponent<Animator>();
    }

    void Update()
    {
        Vector3 move = new Vector3(Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical")).normalized;
        if (move != Vector3.zero)
        {
            transform.rotation = Quaternion.LookRotation(move);
        }

        Vector3 position = transform.position + move * speed * Time.deltaTime;
        position.x = Mathf.Clamp(position.x, -playField.x / 2, playField.x / 2);
        position.z = Mathf.Clamp(position.z, -playField.y / 2, playField.y / 2);
        transform.position = position;

        _attackTimer -= Time.deltaTime;
        if (Input.GetButtonDown("Fire1") && _attackTimer <= 0)
        {
            _attackTimer = 1 / attackSpeed;
            Instantiate(slash, transform.position + transform.forward * range, transform.rotation).GetComponent<BossAttack>().SetStats(HealthController.DamagerType.Player, damage, range, 0);
        }

        if (Input.GetButtonDown("PickUp"))
        {
            Item.GetNearestItem()?.PickUp();
        }
    }

    /// <summary>
    /// Shows the ability limit tip for a second.
    /// </summary>
    public void ShowForSecond()
    {
        StartCoroutine(ShowForSecond_C());
    }

    public IEnumerator ShowForSecond_C()
    {
        limitTip.SetActive(true);
        yield return new WaitForSeconds(1f);
        limitTip.SetActive(false);
    }
}
