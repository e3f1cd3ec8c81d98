/*
 * Drives each spawned boss hazard: SetStats fixes its damage, size and forward speed, Update moves
 * it forward, and a timer destroys it after lifeTime seconds. Live instances are tracked in a
 * static list that DestroyAll can clear at once. Each collider is damaged at most once per hazard.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BossAttack : MonoBehaviour
{
    public HealthController.DamagerType damagerType;

    public float damage;
    public float range;
    public float speed;
    public float lifeTime;
    public void SetStats(HealthController.DamagerType damagerType,float damage, float range, float speed)
    {
        this.damagerType = damagerType;
        this.damage = damage;
        this.range = range;
        this.speed = speed;

        // Range becomes a uniform scale, so it sets the hazard's size.
        transform.localScale = new Vector3(range, range, range);
    }

    void Awake()
    {
        bossAttacks.Add(this);
        // Starts in Awake, so lifeTime is the prefab's value, not anything set later through
        // SetStats.
        StartCoroutine(DestroyTimer_C());
    }

    private void Update()
    {
        transform.position += transform.forward * speed * Time.deltaTime;
    }

    public IEnumerator DestroyTimer_C()
    {
        yield return new WaitForSeconds(lifeTime);

        Destroy(gameObject);
    }

    public void OnDestroy()
    {
        bossAttacks.Remove(this);
    }

    public static List<BossAttack> bossAttacks = new List<BossAttack>();


    /// <summary>
    /// Unity delays Destroy until the frame's end, so OnDestroy's Remove calls cannot change the
    /// list during this loop.
    /// </summary>
    public static void DestroyAll()
    {
        foreach (var item in bossAttacks)
        {
            if (item != null)
            {
                Destroy(item.gameObject);
            }
        }

        bossAttacks.Clear();
    }


    private List<Collider> colliders = new List<Collider>();

    void OnTriggerEnter(Collider other)
    {
        // Remembers every collider already touched so it takes damage only once from this hazard.
        if (colliders.Contains(other))
        {
            return;
        }

        colliders.Add(other);
        
        if(other.TryGetComponent(out HealthController healthController))
        {
            healthController.TakeDamage(damage, damagerType);
        }
    }
}
