/*
 * Moves forward at a fixed speed, destroys itself after a time limit, and damages any
 * HealthController it touches, unless it is effect-only.
 */
using UnityEngine;
using UnityEngine.Events;

public class Projectile : MonoBehaviour
{
	public float speed = 1;
	public float damage = 1;
	public float time = 10f;

	public bool justEffect;
	public HealthController.DamagerType damagerType;
	public bool destroyOnFirstHit;

	public GameObject onDead;
	public AudioSource audioSource;

	void Update()
	{
		// Uses scaled time, so projectiles stop moving and stop aging while timeScale is 0.
		transform.position += transform.forward * Time.deltaTime * speed;

		time -= Time.deltaTime;
		if (time < 0)
			Destroy(gameObject);
	}

	void OnTriggerEnter(Collider other)
	{
		if (justEffect)
			return;

		Debug.Log(name + " hitted: " + other.name);

		if (other.TryGetComponent(out HealthController health))
		{
			if (audioSource != null)
				audioSource.PlayOneShot(audioSource.clip);


			health.TakeDamage(damage, damagerType);

			// Only a hit on the other side ends the projectile. Same-side hits are ignored by
			// TakeDamage, and the projectile keeps flying.
			if (destroyOnFirstHit && health.damagerType != damagerType)
			{
				SpawnOnDead();
				Destroy(gameObject);
			}
		}
	}

	public void SpawnOnDead()
	{
		Instantiate(onDead, transform.position, transform.rotation);
	}
}
