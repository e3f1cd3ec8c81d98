/*
 * Pickups that each carry an ability name. Static lists track every spawned item and the items
 * within 2 units of the player. Each frame Update refreshes an item's distance and list
 * membership. LateUpdate shows the tip on the closest item only. PickUp turns the item into an
 * ability when an ability slot is free.
 */
using System.Collections.Generic;
using UnityEngine;

public class Item : MonoBehaviour
{
	/// <summary>
	/// Filled in Awake and emptied only by DestroyAll. PickUp destroys the object but leaves it in
	/// this list, so the loop below skips null entries.
	/// </summary>
	public static List<Item> Items = new List<Item>();
	public static List<Item> availableItems = new List<Item>();
	public float itemDistance = 999;
	public string abilityName;
	/// <summary>
	/// Shared by all items. Each Update lowers it to the smallest distance seen this frame. In
	/// LateUpdate, the item that matches it shows its tip and resets it to 9999 for the next frame.
	/// </summary>
	public static float minDistance = 9999;

	public GameObject mainTip;

	private void Awake()
	{
		Items.Add(this);
	}

	public static void DestroyAll()
	{
		foreach (var item in Items)
		{
			if (item != null)
			{
				// Records the ability name of each item removed this way.
				AbilityController.Instance.destroyedAbilites.Add(item.abilityName);
				Destroy(item.gameObject);
			}
		}

		Items.Clear();
		availableItems.Clear();
	}

	public void Update()
	{
		itemDistance = Vector3.Distance(transform.position, PlayerController.Instance.transform.position);

		if(itemDistance < minDistance)
			minDistance = itemDistance;

		if (itemDistance < 2)
		{
			if(!availableItems.Contains(this))
				availableItems.Add(this);
		}
		else
		{
			if(availableItems.Contains(this))
				availableItems.Remove(this);
		}
	}

	public void LateUpdate()
	{
		if (itemDistance <= 2 && itemDistance == minDistance)
		{
			ShowTip();
			minDistance = 9999;
		}
		else
			DisableTip();
	}

	public void ShowTip()
	{
		mainTip.SetActive(true);
	}

	public void DisableTip()
	{
		mainTip.SetActive(false);
	}

	public static Item GetNearestItem()
	{
		Vector3 posPlayer = PlayerController.Instance.transform.position;

		if (availableItems.Count <= 0)
			return null;

		float minDist = 99999;
		Item nearestItem = null;

		foreach (var item in availableItems)
		{
			if (item == null)
				continue;

			float dist = Vector3.Distance(posPlayer, item.transform.position);

			// Checks the 2-unit range again against the current player position, since the list
			// was built during Update.
			if (dist < minDist && dist <= 2)
			{
				nearestItem = item;
				minDist = dist;
			}
		}

		return nearestItem;
	}

	public void PickUp()
	{
		// When every slot is used, the player gets feedback and the item stays in the world.
		if(AbilityContainer.abilityContainers.Count >= AbilityController.Instance.maxAbilityCount)
		{
			PlayerController.Instance.ShowForSecond();

			return;
		}

		AbilityController.Instance.CreateAbility(abilityName);
		availableItems.Remove(this);
		Destroy(gameObject);
	}
}
