/*
 * Holds an object's health within 0 to maxHealth and raises UnityEvents for damage, health changes
 * and death. Damage from a source of the same DamagerType as this object is ignored.
 */
using UnityEngine;
using UnityEngine.Events;

public class HealthController : MonoBehaviour
{
	public enum DamagerType
	{
		None,
		Player,
		Enemy
	}

	public UnityEvent onHealthChange;
	public UnityEvent onDead;
	public UnityEvent onDamage;

	public DamagerType damagerType;

	[SerializeField] public float maxHealth = 100f;
	public float healPower = 1f;

	private float _health;
	public float armour;
	public float Health
	{
		get { return _health; }
		set
		{
			// Any value at or below 0 is stored as 0 and fires onDead instead of onHealthChange.
			// Later hits at 0 health fire onDead again.
			if (value > maxHealth)
				value = maxHealth;

			if (value <= 0)
			{
				value = 0;
				_health = value;

				onDead?.Invoke();
			}
			else
			{
				_health = value;
				onHealthChange?.Invoke();
			}
		}
	}

	public void Awake()
	{
		Health = maxHealth;
	}

	public void SetMaxHealth(float newValue)
	{
		// Keeps the same proportion: 50 of 100 with a new maximum of 200 becomes 100 of 200.
		float ratio = Health / maxHealth;
		maxHealth = newValue;
		Health = maxHealth * ratio;
	}

	public void TakeDamage(float damage, DamagerType damager)
	{
		// A same-side hit returns before onDamage, so it raises no events.
		if (Equals(damager, damagerType))
			return;

		onDamage.Invoke();

		// Armour is flat: 10 damage against 3 armour removes 7. Damage at or below armour removes
		// nothing but still fires onDamage.
		damage -= armour;
		damage = damage > 0 ? damage : 0;

		Health -= damage;
	}

	// Return true when damagerType of damager is not equals damagerType of damage target
	public bool CanDamage(DamagerType damager)
	{
		return !Equals(damager, damagerType);
	}

	public void Heal(float heal)
	{
		// A negative heal becomes 0, and healPower scales the amount.
		heal = heal > 0 ? heal : 0;

		Health += heal * healPower;
	}
}
