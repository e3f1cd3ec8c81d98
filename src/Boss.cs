/*
 * Runs the first boss fight: it scales its health and armour once at start-up, then each frame
 * fades the music by game state, updates the health bar and picks one of three attacks when a
 * shared cooldown runs out. Each attack coroutine adds its own delay to that cooldown before its
 * first wait, so the next frame sees a positive timer and no second attack starts. Attacks move
 * the boss around the field and spawn prefabs whose damage, size and speed are set through
 * BossAttack.SetStats. Death fades the music out and stops all further attack picks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Boss parameters are mostly set on the prefab; damage, armor, health and range are then raised by
/// GetStats.
/// </summary>
public class Boss : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the last Boss to wake is the one reachable here.
    /// </summary>
    public static Boss Instance;

    public Animator characterAnimator;

    public GameObject fireball;
    public GameObject fireZone;
    public GameObject lazer;

    public float speed;
    public float damage;
    public float armor;
    public float health;
    public float range;

    HealthController healthController;

    public Image hpView;

    public float fireZoneRecharge;
    public float lazerRecharge;
    public float ringRecharge;
    /// <summary>
    /// Counts down in scaled time; a new attack is picked only once it is zero or less.
    /// </summary>
    private float _attackTimer;

    public AudioSource music;
    public AudioClip mainLoop;

    public bool dead;

    public void Awake()
    {
        Instance = this;

        // Must run before the listeners are added, since GetStats is what fetches
        // healthController.
        GetStats();

        healthController.onHealthChange.AddListener(() =>
        {
            SoundController.Instance.PlaySound("HitEnemy");
        });

        healthController.onDead.AddListener(OnDead);
    }

    private void Update()
    {
        // Once dead, only the fade runs and the method returns, so the health bar, music restart
        // and attack logic all stop. Unscaled time lets the fade continue even if Time.timeScale
        // is zero.
        if (dead)
        {
            music.volume = Mathf.Lerp(music.volume, 0f, Time.unscaledDeltaTime * 1.25f);
            // Lerp only approaches its target, so the volume is snapped to zero below 0.1 to end
            // the fade.
            music.volume = music.volume < 0.1f ? 0f : music.volume;
            return;
        }

        // A value of -1 means no canvas is open; menus duck the music to a quarter, the "Dead"
        // canvas fades it to silence.
        if (UICanvasController.Instance.curActiveCanvas != -1)
        {
            if (UICanvasController.Instance.GetCurrentActiveCanvas() == "Dead")
            {
                music.volume = Mathf.Lerp(music.volume, 0f, Time.unscaledDeltaTime);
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

        // Only counts down while positive, so the timer stays near zero until an attack adds to
        // it.
        _attackTimer -= _attackTimer > 0 ? Time.deltaTime : 0;

        if (_attackTimer <= 0)
        {
            // The integer overload excludes the upper bound, so rnd is 0, 1 or 2, one case per
            // attack.
            var rnd = UnityEngine.Random.Range(0, 3);

            if (rnd == 0)
            {
                StartCoroutine(FireAttack_C());
            }

            if (rnd == 1)
            {
                StartCoroutine(LazerAttack_C());
            }

            if (rnd == 2)
            {
                StartCoroutine(DamageRing_C());
            }
        }

    }

    /// <summary>
    /// Reads every ability name in AbilityController.Instance.destroyedAbilites and raises the
    /// stats for each; unknown names are ignored and repeated names apply again. For example
    /// "speed" plus "maxHealth" add 25 + 55 = 80 health. Because the total is added to the existing
    /// maxHealth, each further call adds it again.
    /// </summary>
    public void GetStats()
    {
        healthController = GetComponent<HealthController>();

        foreach (string ability in AbilityController.Instance.destroyedAbilites)
        {
            switch (ability)
            {
                case "speed":
                    damage++;
                    armor++;
                    health += 25;
                    range += 0.025f;
                    break;
                case "attackPower":
                    damage += 2.5f;
                    break;
                case "armor":
                    armor += 1.5f;
                    break;
                case "maxHealth":
                    health += 55;
                    break;
                case "range":
                    range += 0.075f;
                    break;
            }
        }


        healthController.maxHealth += health;
        // Starts the fight at full health after maxHealth has been raised.
        healthController.Health = healthController.maxHealth;
        healthController.armour = armor;
    }

    public IEnumerator FireAttack_C()
    {
        // The attack lasts 4 seconds (two 2 s waits), so the extra 6 keeps the next pick at least
        // 2 seconds after it ends.
        _attackTimer += fireZoneRecharge + 6f;

        // Teleports onto the player so the first fire zone lands under them.
        transform.position = PlayerController.Instance.transform.position;
        // A speed of 0 keeps the zone in place; range becomes its scale.
        Instantiate(fireZone, transform.position, Quaternion.identity).GetComponent<BossAttack>().SetStats(HealthController.DamagerType.Enemy, damage,range,0);
        yield return new WaitForSeconds(2f);

        transform.position = GetRandomPointOnField();
        Instantiate(fireZone, transform.position, Quaternion.identity).GetComponent<BossAttack>().SetStats(HealthController.DamagerType.Enemy, damage,range,0);
        yield return new WaitForSeconds(2f);

        transform.position = PlayerController.Instance.transform.position;
        Instantiate(fireZone, transform.position, Quaternion.identity).GetComponent<BossAttack>().SetStats(HealthController.DamagerType.Enemy, damage, range, 0);
        // Ends with a scatter of extra zones at random field points.
        FireAttack();
    }

    public void FireAttack()
    {
        // The integer Range excludes 5, giving 2 to 4 zones.
        var zoneCount = UnityEngine.Random.Range(2, 5);

        foreach (Vector3 point in GetRandomPointsOnField(zoneCount))
        {
            Instantiate(fireZone, point, Quaternion.identity).GetComponent<BossAttack>().SetStats(HealthController.DamagerType.Enemy, damage, range, 0);
        }
    }

    public IEnumerator LazerAttack_C()
    {

        // Three 3 s waits make the attack last 9 seconds, matching the fixed part of the added
        // delay.
        _attackTimer += lazerRecharge + 9f;

        LazerAttack();
        yield return new WaitForSeconds(3f);

        LazerAttack();
        yield return new WaitForSeconds(3f);

        LazerAttack();
        yield return new WaitForSeconds(3f);

        LazerAttack();
    }

    /// <summary>
    /// Places the boss 2 units to the player's right, facing the player on the horizontal plane and
    /// tipped 90 degrees on x, then drops a laser on the player with a random yaw.
    /// </summary>
    public void LazerAttack()
    {
        Vector3 player = PlayerController.Instance.transform.position;
        transform.position = player + PlayerController.Instance.transform.right * 2;

        // The y part is zeroed so LookRotation only gives a horizontal heading.
        Vector3 direction = player - transform.position; direction.y = 0;
        Vector3 euler = Quaternion.LookRotation(direction).eulerAngles; euler.x = 90;
        transform.rotation = Quaternion.Euler(euler);

        Quaternion rot = Quaternion.Euler(0, UnityEngine.Random.Range(0f, 360f), 0);

        Instantiate(lazer,PlayerController.Instance.transform.position, rot).GetComponent<BossAttack>().SetStats(HealthController.DamagerType.Enemy, damage, range, 0);
    }

    public IEnumerator DamageRing_C()
    {
        // Six 2 s waits make this 12 seconds long, the same as the fixed part of the delay.
        _attackTimer += ringRecharge + 12f;
        // Rings are centred on the boss, so moving it to the world origin centres them on the
        // field.
        transform.position = Vector3.zero;
        CreateDangerRing(1, 12, 45f);

        yield return new WaitForSeconds(2f);

        CreateDangerRing(1, 15, 60f);

        yield return new WaitForSeconds(2f);

        CreateDangerRing(1, 12, 60f);

        yield return new WaitForSeconds(2f);

        CreateDangerRing(1, 15, 60f);

        yield return new WaitForSeconds(2f);

        CreateDangerRing(1, 12, 60f);

        yield return new WaitForSeconds(2f);

        CreateDangerRing(1, 20, 90f);

        yield return new WaitForSeconds(2f);

        CreateDangerRing(1, 20, 90f);

    }

    /// <summary>
    /// Spreads objectsInRing fireballs over 360 - gapAngle degrees from a random start, leaving one
    /// wider opening. For 12 objects and a 45 degree gap the step is 315 / 12 = 26.25 degrees, so
    /// the opening between the last and first fireball is 26.25 + 45 = 71.25 degrees.
    /// </summary>
    public void CreateDangerRing(float radius, int objectsInRing, float gapAngle)
    {
        float startAngle = UnityEngine.Random.Range(0f, 360f);

        float angleIncrement = (360f - gapAngle) / objectsInRing;
        float adjustedStartAngle = startAngle + gapAngle;

        for (int i = 0; i < objectsInRing; i++)
        {
            float angle = (adjustedStartAngle + i * angleIncrement) * Mathf.Deg2Rad;
            Vector3 position = transform.position + new Vector3(
                Mathf.Cos(angle) * radius,
                0,
                Mathf.Sin(angle) * radius
            );

            GameObject fireballObject = Instantiate(fireball, position, Quaternion.identity);
            // Speed 2 makes each fireball travel along its forward axis.
            fireballObject.GetComponent<BossAttack>().SetStats(HealthController.DamagerType.Enemy, damage, range, 2);

            Vector3 direction = (position - transform.position).normalized;
            // Faces each fireball away from the centre so the ring expands outward.
            fireballObject.transform.rotation = Quaternion.LookRotation(direction);
        }



    }

    /// <summary>
    /// Picks points uniformly in a rectangle centred on the world origin; playField.x spans x and
    /// playField.y spans z, with y fixed at 0. A count of 0 returns an empty list.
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

    /// <summary>
    /// Static single-point form of GetRandomPointsOnField, using the same rectangle.
    /// </summary>
    public static Vector3 GetRandomPointOnField()
    {
        Vector2 field = PlayerController.Instance.playField;
        float xSize = field.x / 2;
        float ySize = field.y / 2;

        float xRandomPos = UnityEngine.Random.Range(-xSize, xSize);
        float yRandomPos = UnityEngine.Random.Range(-ySize, ySize);
        return new Vector3(xRandomPos, 0, yRandomPos);
    }

    public void OnDead()
    {
        SoundController.Instance.PlaySound("Dead");

        // Unscaled time lets the death animation play even if Time.timeScale is zero.
        characterAnimator.updateMode = AnimatorUpdateMode.UnscaledTime;
        characterAnimator.SetTrigger("Dead");
        // Makes Update take its fade-out branch from the next frame on.
        dead = true;
    }

    /// <summary>
    /// Only triggers the animation; dead is left unchanged.
    /// </summary>
    public void Revive()
    {

        characterAnimator.SetTrigger("Revive");
    }

}
