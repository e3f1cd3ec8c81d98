/*
 * Drives one enemy. On Start it registers in a shared static list, scales its health, hooks the
 * death and hit events, and starts one movement coroutine chosen by moveType. Chasers follow the
 * player with a NavMeshAgent, ranged enemies walk to spots near the player and fire projectiles,
 * and circlers orbit the player while attacking in melee. Every loop pauses while blockAgent is
 * set, which the knockback coroutines hold for their duration. Update rescales speed, damage and
 * attack speed from AbilityController.Instance.maxAbilityCount each frame, and touching the player
 * deals contact damage at most once per second.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;

public class Enemy : MonoBehaviour
{
    public MoveType moveType;
    public float speed;
    public float damage;
    public float attackSpeed;
    /// <summary>
    /// Working copies of speed, damage and attackSpeed with the maxAbilityCount bonus added; the
    /// public fields keep the base values.
    /// </summary>
    float _speed;
    float _damage;
    float _attackSpeed;
    public enum MoveType
    {
        ToPlayer,
        AtDistance,
        Around
    }

    public bool destroyOnCollision;
    public bool altForceOnCollision;
    public bool attackMelee;
    public bool attackDistance;

    public float radius;
    /// <summary>
    /// Extra max health per point of maxAbilityCount, added once in Start.
    /// </summary>
    public float healthPerWave=1;

    [SerializeField] float angularMoveSpeed = 3f;

    /// <summary>
    /// Orbit state for MoveType.Around, set on first use by InitializeMoveAround: the angle in
    /// degrees around the player and the direction of travel.
    /// </summary>
    float currentAngle;

    bool clockwise;

    bool isInitialized = false;
    [HideInInspector] public Vector3 destination = Vector3.zero;
    /// <summary>
    /// Shared by every enemy: Start adds each one and Dead removes it.
    /// </summary>
    public static List<Enemy> activeEnemys = new List<Enemy>();
    /// <summary>
    /// Loot prefabs, loaded from Resources/Items by the first enemy to start and reused by all
    /// later ones.
    /// </summary>
    public static List<GameObject> dropOnDead;

    [Range(0, 100)] public int dropChance;
    /// <summary>
    /// Bonus drop chance shared by all enemies; DropLoot grows it after each miss and resets it to
    /// zero after a drop.
    /// </summary>
    public static int dopChance = 0;

    [HideInInspector] public HealthController healthController;
    [HideInInspector] public NavMeshAgent navMeshAgent;
    /// <summary>
    /// While true, each movement and attack loop waits; the knockback coroutines set it.
    /// </summary>
    [HideInInspector] public bool blockAgent;

    [SerializeField] GameObject onDeadEffect;
    [SerializeField] GameObject projectile;

    Animator animator;


    /// <summary>
    /// Seconds until the next attack and until contact damage may hit again; both count down to
    /// zero.
    /// </summary>
    float _attackTimer;
    float _damageTimer;

    public void Start()
    {
        activeEnemys.Add(this);

        if (dropOnDead == null)
        {
            dropOnDead = Resources.LoadAll<GameObject>("Items").ToList();
        }

        healthController = GetComponent<HealthController>();
        // Example: maxHealth 10, maxAbilityCount 4 and healthPerWave 1 give 14, and the enemy then
        // starts at full health.
        healthController.maxHealth += AbilityController.Instance.maxAbilityCount * healthPerWave;
        healthController.Health = healthController.maxHealth;
        // DropLoot is added before Dead, so it runs first on death, before Dead destroys the
        // object.
        healthController.onDead.AddListener(DropLoot);
        healthController.onDead.AddListener(Dead);
        healthController.onHealthChange.AddListener(() => { SoundController.Instance.PlaySound("HitEnemy"); });
        // Every hit pushes the enemy back for 0.1 seconds, which also pauses its movement through
        // blockAgent.
        healthController.onDamage.AddListener(() => { StartCoroutine(AltForce_C(200,0.1f)); });


        // Only the Around case leaves navMeshAgent unset, so Update skips the agent speed for
        // circling enemies; ToPlayer fetches no Animator.
        switch (moveType)
        {
            case MoveType.ToPlayer:
                navMeshAgent = GetComponent<NavMeshAgent>();
                StartCoroutine(MoveToPlayer());
                break;
            case MoveType.AtDistance:
                animator = GetComponent<Animator>();
                navMeshAgent = GetComponent<NavMeshAgent>();
                StartCoroutine(MoveRandomInRadius());
                break;
            case MoveType.Around:
                animator = GetComponent<Animator>();
                StartCoroutine(MoveAroundPlayer_C());
                break;
            default:
                break;
        }
    }

   

    /// <summary>
    /// Ranged loop: pick a spot near the player, walk there, turn toward the player for 1.5
    /// seconds, fire, then rest one second. Attack_C runs alongside to count _attackTimer down,
    /// since AttackOnDistance fires only once it reaches zero.
    /// </summary>
    public IEnumerator MoveRandomInRadius()
    {
        StartCoroutine(Attack_C());
     
        Vector3 destination=Vector3.zero;
        while (true)
        {
         

            yield return new WaitWhile(() => blockAgent);

            destination = GetRandomPointAroundPlayer(transform.position, PlayerController.Instance.transform.position, radius);

            navMeshAgent.SetDestination(destination);
            animator.SetFloat("Speed", 1);

            // Walking time is capped at twice the nominal travel time, so an unreachable spot does
            // not stall the loop; 8 units at speed 4 allows 4 seconds.
            float timer = Vector3.Distance(transform.position, destination) /_speed * 2;

            // Arrival counts as being within 1 unit of the target.
            while (Vector3.Distance(transform.position, destination)>1f && timer > 0)
            {
                timer -= Time.deltaTime;
                yield return null;
            }

            animator.SetFloat("Speed", 0);

            float time = 1.5f;
            while (time > 0)
            {
                time -= Time.deltaTime;
                LookAtPlayer();
                yield return null;
            }

            AttackOnDistance();

            yield return new WaitForSeconds(1);
        }
    }

    public IEnumerator Attack_C() 
    {
        while (true)
        {
            yield return new WaitWhile(() => blockAgent);

            Attack();

            yield return null;
        }
    }

    /// <summary>
    /// Picks a point at radius from the player on the enemy's side, turned by a random angle of up
    /// to 45 degrees either way, then clamps it to the play field. Example: player at the origin,
    /// enemy at (10,0,0), radius 5 and angle 0 give (5,0,0).
    /// </summary>
    public Vector3 GetRandomPointAroundPlayer(Vector3 enemyPosition, Vector3 playerPosition, float radius)
    {
        Vector3 directionToEnemy = (enemyPosition - playerPosition).normalized;
        // An enemy standing exactly on the player gives no direction, so a random horizontal one
        // is used.
        if (directionToEnemy == Vector3.zero)
        {
            float randomDirection = Random.Range(0f, 360f);
            directionToEnemy = new Vector3(Mathf.Sin(randomDirection * Mathf.Deg2Rad), 0f, Mathf.Cos(randomDirection* Mathf.Deg2Rad));
        }
     
        float randomAngle = Random.Range(-45f, 45f);

      
        Vector3 randomDirectionInCircle = Quaternion.Euler(0f, randomAngle, 0f) * directionToEnemy;

        Vector3 randomPoint = playerPosition + randomDirectionInCircle * radius;

        randomPoint=ClampPositionToPlayField(randomPoint);

        return randomPoint;
    }



    /// <summary>
    /// Chaser loop: re-targets the agent at the player's current position every frame.
    /// </summary>
    public IEnumerator MoveToPlayer()
    {
        while (true)
        {
            yield return new WaitWhile(() => blockAgent);

            _damage = damage + AbilityController.Instance.maxAbilityCount;

            navMeshAgent.SetDestination(PlayerController.Instance.transform.position);
            yield return null;
        }
    }

    public IEnumerator MoveAroundPlayer_C()
    {
        while (true)
        {
            yield return new WaitWhile(() => blockAgent);

            MoveAroundPlayer();
            LookAtPlayer();
            Attack();
            yield return null;
        }
    }

    /// <summary>
    /// Turns the enemy on the horizontal plane toward the player, covering a fraction of
    /// Time.deltaTime * 4 of the rotation each frame.
    /// </summary>
    public void LookAtPlayer()
    {
        Vector3 currentPosition = transform.position;
        currentPosition.y = 0;

        Vector3 playerPosition = PlayerController.Instance.transform.position;
        playerPosition.y = 0;

        Vector3 directionToPlayer = (currentPosition - playerPosition).normalized;

        // Atan2(x, z) is the yaw of the direction from player to enemy; subtracting 180 degrees
        // turns it to point at the player.
        float angle = Mathf.Atan2(directionToPlayer.x, directionToPlayer.z) * Mathf.Rad2Deg - 180f;


        transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(0f, angle, 0f), Time.deltaTime * 4);
    }


    public void MoveAroundPlayer()
    {
        if (!isInitialized)
        {
            InitializeMoveAround();
        }


        Vector3 center = PlayerController.Instance.transform.position;


        // Converts linear speed into degrees per second along a circle of the given radius:
        // angularMoveSpeed 3 and radius 6 give 0.5 rad/s, about 28.6 degrees per second.
        float angularMove = (angularMoveSpeed / radius) * Mathf.Rad2Deg * Time.deltaTime;


        currentAngle += (clockwise ? -angularMove : angularMove);


        Vector3 targetPosition = center + new Vector3(Mathf.Sin(currentAngle * Mathf.Deg2Rad) * radius, 0f, Mathf.Cos(currentAngle * Mathf.Deg2Rad) * radius);

        targetPosition.y = transform.position.y;

        float timer = Time.deltaTime;
        // The lerp factor is capped at 0.035, so the enemy closes at most 3.5 percent of the gap
        // per frame and trails the orbit point smoothly.
        timer = Mathf.Clamp(timer, 0, 0.035f);
        transform.position = Vector3.Lerp(transform.position, targetPosition, timer);

    }


    /// <summary>
    /// Called every frame by the attack loops: tries a melee hit if enabled and counts _attackTimer
    /// down, clamped between zero and one attack interval.
    /// </summary>
    public void Attack()
    {

        if (attackMelee)
        {
            AttackMelee();
        }

        _attackSpeed = attackSpeed + AbilityController.Instance.maxAbilityCount/20;

        _attackTimer -= Time.deltaTime;
        _attackTimer = Mathf.Clamp(_attackTimer, 0, 1 / _attackSpeed);
    }
    /// <summary>
    /// Fires one projectile along the enemy's facing once the cooldown has run out, restarts the
    /// cooldown at 1 / _attackSpeed and kicks the enemy back as recoil.
    /// </summary>
    public void AttackOnDistance()
    {
        

        if (_attackTimer<=0)
        {
            SoundController.Instance.PlaySound("Fire!");


            _attackSpeed = attackSpeed + AbilityController.Instance.maxAbilityCount / 20;

            _attackTimer = 1 / _attackSpeed;

            animator.SetTrigger("Attack");
            Instantiate(projectile, transform.position, transform.rotation);
            StartCoroutine(AltForce_C(200, 0.1f));
        }
    }

    /// <summary>
    /// Starts a melee swing when the player is within radius and the cooldown is over; the damage
    /// lands 0.2 seconds later in MeleeAttack_C.
    /// </summary>
    public void AttackMelee()
    {
        if (Vector3.Distance(PlayerController.Instance.transform.position, transform.position) <= radius&&_attackTimer<=0)
        {
          

            _damage = damage + AbilityController.Instance.maxAbilityCount;

            SoundController.Instance.PlaySound("Melee");

            StartCoroutine(MeleeAttack_C());

            _attackSpeed = attackSpeed + AbilityController.Instance.maxAbilityCount / 20;

            _attackTimer = 1 / _attackSpeed;
        
            animator.SetTrigger("Attack");

            StartCoroutine(AltForce_C(100,0.2f));
        }
    }


    public IEnumerator MeleeAttack_C() 
    {
        // The distance is checked again after the wind-up, so a player who leaves radius during
        // that time takes no damage.
        yield return new WaitForSeconds(0.2f);
        if (Vector3.Distance(PlayerController.Instance.transform.position, transform.position) <= radius)
        {
            PlayerController.Instance.healthController.TakeDamage(_damage, healthController.damagerType);
        }
    }
    private void InitializeMoveAround()
    {
        currentAngle = Random.Range(0f, 360f);
        clockwise = Random.value > 0.5f;
        isInitialized = true;
    }

    public void DropLoot()
    {
        // Random.Range with ints excludes 101, giving 1 to 100, so a total chance of 0 never drops
        // and 100 or more always drops.
        if (Random.Range(1, 101) <= dropChance + dopChance)
        {
            dopChance = 0;
            int index = Random.Range(0, dropOnDead.Count);
            Instantiate(dropOnDead[index], transform.position, Quaternion.identity);
        }
        else
        {
            // Each miss adds half of dropChance, rounded down, to the shared bonus: after a miss
            // by an enemy with dropChance 20, another enemy with dropChance 20 rolls against 30.
            dopChance += dropChance / 2;
        }
    }

    /// <summary>
    /// Called after contact damage: the enemy may die on impact, be knocked back, both or neither,
    /// depending on its flags.
    /// </summary>
    public void DamageOnCollision()
    {
        if (destroyOnCollision)
        {
            Dead();
        }
        if (altForceOnCollision)
        {
            StartCoroutine(AltForce_C());
        }
    }



    /// <summary>
    /// One-second knockback: moves the enemy backward against its facing at a speed that falls
    /// linearly to zero, pausing its loops through blockAgent and keeping it inside the play field.
    /// </summary>
    public IEnumerator AltForce_C()
    {
        blockAgent = true;

        float time = 1;
        while (time > 0)
        {
            time -= Time.deltaTime;
            transform.position -= transform.forward * Time.deltaTime * time * (speed / 3);
            transform.position=ClampPositionToPlayField(transform.position);

            yield return null;
        }

        blockAgent = false;
    }


    /// <summary>
    /// Same knockback with a chosen strength and length; the distance is about altForce / 3 *
    /// altTime² / 2, so 200 over 0.1 seconds moves roughly 0.33 units.
    /// </summary>
    public IEnumerator AltForce_C(float altForce,float altTime)
    {
        blockAgent = true;

        float time = altTime;
        while (time > 0)
        {
            time -= Time.deltaTime;
            transform.position -= transform.forward * Time.deltaTime * time * (altForce / 3);
            transform.position = ClampPositionToPlayField(transform.position);

            yield return null;
        }

        blockAgent = false;
    }




    /// <summary>
    /// The play field is centred on the world origin, with playField.x spanning x and playField.y
    /// spanning z: (20, 10) limits x to -10..10 and z to -5..5.
    /// </summary>
    public Vector3 ClampPositionToPlayField(Vector3 position)
    {
        Vector2 playField = PlayerController.Instance.playField;

        float halfWidth = playField.x / 2;
        float halfHeight = playField.y / 2;

        // Clamp the x and z coordinates within the play field
        position.x = Mathf.Clamp(position.x, -halfWidth, halfWidth);
        position.z = Mathf.Clamp(position.z, -halfHeight, halfHeight);

        return position;
    }

    /// <summary>
    /// Contact damage fires at most once per second per enemy while the player stays inside its
    /// trigger, because _damageTimer is reset to 1 and Update counts it down.
    /// </summary>
    private void OnTriggerStay(Collider other)
    {
        _damage = damage + AbilityController.Instance.maxAbilityCount;

        if (other.TryGetComponent(out PlayerController playerController)&&_damageTimer<=0)
        {
            playerController.healthController.TakeDamage(_damage, healthController.damagerType);

            _damageTimer = 1;

            DamageOnCollision();
            
        }
    }

    /// <summary>
    /// Removes the enemy from activeEnemys before destroying it, so the shared list drops it at
    /// once.
    /// </summary>
    public void Dead()
    {
        SoundController.Instance.PlaySound("HitEnemy");

        activeEnemys.Remove(this);
        Instantiate(onDeadEffect, transform.position, transform.rotation);


        Destroy(gameObject);
    }
    /// <summary>
    /// Empties the static registry shared by all enemies.
    /// </summary>
    public static void DestroyAllEnemy()
    {
        activeEnemys.Clear();
    }

    /// <summary>
    /// Rescales the stats every frame, so a change to maxAbilityCount takes effect on enemies
    /// already running; the agent gets the new speed if one was fetched.
    /// </summary>
    private void Update()
    {
        _damageTimer -= Time.deltaTime;
        _damageTimer = Mathf.Clamp(_damageTimer, 0, 1);

       _speed = speed + AbilityController.Instance.maxAbilityCount / 4;
        if (navMeshAgent != null)
        {
            navMeshAgent.speed = _speed;
        }
        _damage = damage + AbilityController.Instance.maxAbilityCount; 
        
        _attackSpeed = attackSpeed + AbilityController.Instance.maxAbilityCount /10;


    }
}
