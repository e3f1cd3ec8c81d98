/*
 * Runs the second boss fight with the same frame loop as the first boss: music volume follows the
 * open canvas, the health bar follows HealthController, and a shared cooldown picks one of three
 * attacks at random. Each attack coroutine adds its delay to the cooldown at once, then repeats
 * one spawning step on a fixed interval. Slashes and the dash line track the player's current
 * position, while the fire attack also scatters zones across the field. Unlike the first boss it
 * applies no stat upgrades and keeps no dead flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Boss2 : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the last Boss2 to wake is the one reachable here.
    /// </summary>
    public static Boss2 Instance;

    public Animator characterAnimator;

    public GameObject slash;
    public GameObject fireZone;
    public GameObject dash;

    HealthController healthController;

    public Image hpView;

    public float slashRecharge;
    public float fireZoneRecharge;
    public float dashRecharge;

    /// <summary>
    /// Counts down in scaled time; an attack is chosen each frame it is zero or less.
    /// </summary>
    private float _attackTimer;
    public float damage;
    public float range;

    public AudioSource music;
    public AudioClip mainLoop;

    public void Awake()
    {
        Instance = this;
        // Fetched before the listeners below, which need it.
        healthController = GetComponent<HealthController>();

        healthController.onHealthChange.AddListener(() =>
        {
            SoundController.Instance.PlaySound("HitEnemy");
        });

        healthController.onDead.AddListener(OnDead);
    }

    private void Update()
    {
        if (UICanvasController.Instance.curActiveCanvas != -1)
        {
            // Both the "Dead" and "Win" canvases fade the music to silence; any other open canvas
            // ducks it to a quarter.
            if (UICanvasController.Instance.GetCurrentActiveCanvas() == "Dead" || UICanvasController.Instance.GetCurrentActiveCanvas() == "Win")
            {
                Debug.Log("SSS");
                music.volume = Mathf.Lerp(music.volume, 0f, Time.unscaledDeltaTime);
                // Snaps to zero because Lerp alone never quite reaches it.
                music.volume = music.volume < 0.1f ? 0f : music.volume;
            }
            else
            {
                music.volume = Mathf.Lerp(music.volume, 0.25f, Time.unscaledDeltaTime);
            }
        }
        else
        {
            music.volume = Mathf.Lerp(music.volume, 1f, Time.unscaledDeltaTime);
        }

        if (!music.isPlaying)
        {
            music.clip = mainLoop;
            music.Play();
        }

        hpView.fillAmount = healthController.Health / healthController.maxHealth;

        // Decreases only while positive, so an attack's added delay is counted from close to zero.
        _attackTimer -= _attackTimer > 0 ? Time.deltaTime : 0;

        if (_attackTimer <= 0)
        {
            // Integer Range excludes 3, so rnd selects one of the three attacks.
            var rnd = UnityEngine.Random.Range(0, 3);

            if (rnd == 0)
            {
                StartCoroutine(SlashAttack_C());
            }

            if (rnd == 1)
            {
                StartCoroutine(DashAttack_C());
            }

            if (rnd == 2)
            {
                StartCoroutine(FireBizzardAttack_C());
            }
        }

    }

    public IEnumerator SlashAttack_C()
    {
        // Ten 0.75 s waits give 7.5 seconds, matching the fixed part of the delay.
        _attackTimer += slashRecharge + 7.5f;

        SlashAttack();
        yield return new WaitForSeconds(0.75f);

        SlashAttack();
        yield return new WaitForSeconds(0.75f);

        SlashAttack();
        yield return new WaitForSeconds(0.75f);

        SlashAttack();
        yield return new WaitForSeconds(0.75f);

        SlashAttack();
        yield return new WaitForSeconds(0.75f);

        SlashAttack();
        yield return new WaitForSeconds(0.75f);

        SlashAttack();
        yield return new WaitForSeconds(0.75f);

        SlashAttack();
        yield return new WaitForSeconds(0.75f);

        SlashAttack();
        yield return new WaitForSeconds(0.75f);

        SlashAttack();
        yield return new WaitForSeconds(0.75f);

        SlashAttack();

    }

    /// <summary>
    /// Moves the boss 2 units to the player's right facing the player, then spawns a slash on the
    /// player using only the boss's yaw so it lies flat.
    /// </summary>
    public void SlashAttack()
    {
        Vector3 player = PlayerController.Instance.transform.position;
        transform.position = player + PlayerController.Instance.transform.right * 2;

        Vector3 direction = player - transform.position; direction.y = 0;
        Vector3 euler = Quaternion.LookRotation(direction).eulerAngles; euler.x = 90;
        transform.rotation = Quaternion.Euler(euler);

        GameObject slashObject = Instantiate(slash, PlayerController.Instance.transform.position, Quaternion.Euler(0, transform.rotation.eulerAngles.y, 0));
        slashObject.GetComponent<BossAttack>().SetStats(HealthController.DamagerType.Enemy, damage, range, 0f);
    }

    public IEnumerator DashAttack_C()
    {
        // Six 2 s waits make the attack 12 seconds long, equal to the fixed part of the delay.
        _attackTimer += dashRecharge + 12f;

        TeleportAndSpawnLine();
        yield return new WaitForSeconds(2f);

        TeleportAndSpawnLine();
        yield return new WaitForSeconds(2f);

        TeleportAndSpawnLine();
        yield return new WaitForSeconds(2f);

        TeleportAndSpawnLine();
        yield return new WaitForSeconds(2f);

        TeleportAndSpawnLine();
        yield return new WaitForSeconds(2f);

        TeleportAndSpawnLine();

        yield return new WaitForSeconds(2f);

        TeleportAndSpawnLine();
    }

    /// <summary>
    /// Draws a line of dash hazards from the boss's spot through the player to 4 units past them,
    /// then moves the boss to that end. With the boss at (10,0,0) and the player at the origin, the
    /// end is (-4,0,0). If the two positions match, the normalised direction is zero and the end is
    /// the player's own position.
    /// </summary>
    public void TeleportAndSpawnLine()
    {
        Vector3 playerPosition = PlayerController.Instance.transform.position;
        Vector3 startPosition = transform.position;

        Vector3 direction = (startPosition - playerPosition).normalized;
        Vector3 endPosition = playerPosition - direction * 4;

        SpawnLineObjects(startPosition, endPosition, 10);

        // Height is zeroed only for the boss's new position; the hazards keep the original
        // heights.
        endPosition.y = 0;
        transform.position = endPosition;


    }

    /// <summary>
    /// Places objects evenly from start to end with both ends included; objectCount must be at
    /// least 2, since t divides by objectCount - 1. For 10 objects t goes 0, 1/9 ... 1.
    /// </summary>
    private void SpawnLineObjects(Vector3 startPosition, Vector3 endPosition, int objectCount)
    {
        for (int i = 0; i < objectCount; i++)
        {
            float t = i / (float)(objectCount - 1);
            Vector3 position = Vector3.Lerp(startPosition, endPosition, t);
            GameObject obj = Instantiate(dash, position, Quaternion.identity);
            obj.GetComponent<BossAttack>().SetStats(HealthController.DamagerType.Enemy, damage, range, 0);
        }
    }


    public IEnumerator FireBizzardAttack_C()
    {
        // Four 2 s waits make this 8 seconds long, so the extra 10 leaves a 2 second pause after
        // it.
        _attackTimer += fireZoneRecharge + 10f;

        // Each round puts a zone under the player and then scatters more over the field.
        transform.position = PlayerController.Instance.transform.position;
        Instantiate(fireZone, transform.position, Quaternion.identity).GetComponent<BossAttack>().SetStats(HealthController.DamagerType.Enemy, damage, range, 0);
        FireAttack();
        yield return new WaitForSeconds(2f);

        transform.position = PlayerController.Instance.transform.position;
        Instantiate(fireZone, transform.position, Quaternion.identity).GetComponent<BossAttack>().SetStats(HealthController.DamagerType.Enemy, damage, range, 0);
        FireAttack();
        yield return new WaitForSeconds(2f);

        transform.position = PlayerController.Instance.transform.position;
        Instantiate(fireZone, transform.position, Quaternion.identity).GetComponent<BossAttack>().SetStats(HealthController.DamagerType.Enemy, damage, range, 0);
        FireAttack();
        yield return new WaitForSeconds(2f);

        transform.position = PlayerController.Instance.transform.position;
        Instantiate(fireZone, transform.position, Quaternion.identity).GetComponent<BossAttack>().SetStats(HealthController.DamagerType.Enemy, damage, range, 0);
        FireAttack();
        yield return new WaitForSeconds(2f);

        transform.position = PlayerController.Instance.transform.position;
        Instantiate(fireZone, transform.position, Quaternion.identity).GetComponent<BossAttack>().SetStats(HealthController.DamagerType.Enemy, damage, range, 0);
        FireAttack();
    }

    public void FireAttack()
    {
        // Integer Range excludes 10, giving 4 to 9 zones.
        var zoneCount = UnityEngine.Random.Range(4, 10);

        foreach (Vector3 point in GetRandomPointsOnField(zoneCount))
        {
            Instantiate(fireZone, point, Quaternion.identity).GetComponent<BossAttack>().SetStats(HealthController.DamagerType.Enemy, damage, range, 0);
        }
    }

    /// <summary>
    /// Uniform points in a rectangle around the world origin, with playField.y mapped to z; a count
    /// of 0 returns an empty list.
    /// </summary>
    public List<Vector3> GetRandomPointsOnField(int pointsCount)
    {
        Vector2 field = PlayerController.Instance.playField;
        float xSize = field.x / 2;
        float ySize = field.y / 2;

        List<Vector3> result = new List<Vector3>();

        for (int i = 0; i < pointsCount; i++)
        {
            float xRandomPos = UnityEngine.Random.Range(-xSize, xSize);
            float yRandomPos = UnityEngine.Random.Range(-ySize, ySize);
            result.Add(new Vector3(xRandomPos, 0, yRandomPos));
        }


        return result;
    }

    public void OnDead()
    {
        // Unscaled time lets the animation run even if Time.timeScale is zero.
        characterAnimator.updateMode = AnimatorUpdateMode.UnscaledTime;
        characterAnimator.SetTrigger("Dead");
        SoundController.Instance.PlaySound("Dead");
    }
}
