/*
 * Runs wave-based combat. It waits for the NextWave button, then builds an enemy list that fits a
 * danger budget. Each enemy spawns at a random point away from the player, just after its spawn
 * effect. When every enemy is dead, the player is rewarded. The controller then either waits for
 * the next wave or invokes final.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class WaveController : MonoBehaviour
{
	[System.Serializable]
	public struct EnemyContainer
	{
		public int danger;
		public GameObject enemyPrefab;
		public GameObject spawnEffect;
	}
	public EnemyContainer[] enemyContainers;
	public int currentDanger = 10;
	public int dangerPerWave = 10;
	public float saveRadius = 3;
	public GameObject FirstWaveTip;
	public GameObject NextWaveTip;
	public GameObject FinalTip;
	public UnityEvent final;

	public void Awake()
	{
		StartCoroutine(WaitForFirstWave());
		Enemy.DestroyAllEnemy();
	}

	public List<EnemyContainer> CreateWave()
	{
		Item.DestroyAll();

		Debug.Log("Created Wave!");
		List<EnemyContainer> containers = new List<EnemyContainer>();
		List<EnemyContainer> temp = new List<EnemyContainer>();

		// Only enemies with danger below half the budget can be picked. With currentDanger 10, the
		// limit is 10/2 = 5 in integer division, so danger 4 qualifies and danger 5 does not.
		foreach (var order in enemyContainers)
			if (order.danger < currentDanger / 2)
				temp.Add(order);

		int dangerTemp = currentDanger;

		// Each pass drops candidates that cost more than the remaining budget, then picks one at
		// random, and repeats are allowed. Example: budget 10 with candidates 2 and 4 could go 4
		// (6 left), 4 (2 left), then 4 is dropped, 2 (0 left), then 2 is dropped and the list is
		// returned. The budget rises by 5 for the next wave.
		while (true)
		{
			for (int i = 0; i < temp.Count; i++)
				if (temp[i].danger > dangerTemp)
				{
					temp.RemoveAt(i);
					i--;
				}

			if (temp.Count <= 0)
			{
				currentDanger += 5;

				return containers;
			}

			int rand = Random.Range(0, temp.Count);

			containers.Add(temp[rand]);

			dangerTemp -= temp[rand].danger;
		}
	}

	public Vector3 GetRandomPoint()
	{
		Vector3 posPlayer = PlayerController.Instance.transform.position;
		Vector2 field = PlayerController.Instance.playField;
		float xScale = field.x / 2, zScale = field.y / 2;

		Vector3 pos;

		int tries = 0;
		int maxTries = 25;

		// Samples points in the play field around the world origin until one lies at least
		// saveRadius from the player, with at most 25 tries.
		do
		{
			float x = Random.Range(-xScale, xScale);
			float z = Random.Range(-zScale, zScale);
			pos = new(x, 0, z);

			tries++;
		} while (Vector3.Distance(pos, posPlayer) < saveRadius && tries < maxTries);

		// The fallback point lies exactly saveRadius away in a random direction. Clamping it to
		// the field can pull it closer than that.
		if (tries >= maxTries)
		{
			float angle = Random.Range(0f, 360f);

			Vector3 direction = new(Mathf.Sin(angle * Mathf.Deg2Rad), 0f, Mathf.Cos(angle * Mathf.Deg2Rad));

			pos = posPlayer + direction * saveRadius;
			pos.x = Mathf.Clamp(pos.x, -xScale, xScale);
			pos.z = Mathf.Clamp(pos.z, -zScale, zScale);
		}

		return pos;
	}

	public void SpawnWave()
	{
		GetComponent<AudioSource>().Play();

		foreach (var container in CreateWave())
		{
			Vector3 spawnPos = GetRandomPoint();

			Instantiate(container.spawnEffect, spawnPos, Quaternion.identity);
			StartCoroutine(SpawnAfterTime(container.enemyPrefab, spawnPos, Quaternion.identity));
		}

		StartCoroutine(WaitForKillEveryOne());
	}

	public IEnumerator SpawnAfterTime(GameObject spawnObj, Vector3 position, Quaternion quaternion)
	{
		// Scaled-time delay that lets the spawn effect play before the enemy appears.
		yield return new WaitForSeconds(0.725f);
		Instantiate(spawnObj, position, Quaternion.identity);
	}

	public IEnumerator WaitForKillEveryOne()
	{
		// The 3 s wait outlasts the 0.725 s spawn delay, so the empty-count check does not start
		// before this wave's enemies are instantiated.
		yield return new WaitForSeconds(3);
		yield return new WaitUntil(() => Enemy.activeEnemys.Count <= 0);

		// Each cleared wave adds one ability slot and heals a quarter of max health, for example
		// 25 of 100.
		AbilityController.Instance.maxAbilityCount++;
		PlayerController.Instance.healthController.Heal(PlayerController.Instance.healthController.maxHealth / 4);

		// The final sequence starts at 20 slots, unless the Infinity pref is set to a nonzero
		// value.
		if (AbilityController.Instance.maxAbilityCount >= 20 && PlayerPrefs.GetInt("Infinity") == 0)
		{
			FinalTip.SetActive(true);

			final.Invoke();

			yield break;
		}

		NextWaveTip.SetActive(true);

		yield return new WaitUntil(() => Input.GetButtonDown("NextWave"));

		NextWaveTip.SetActive(false);

		// SpawnWave starts another WaitForKillEveryOne, which keeps the wave cycle going.
		SpawnWave();
	}

	public IEnumerator WaitForFirstWave()
	{
		yield return new WaitUntil(() => Input.GetButtonDown("NextWave"));

		FirstWaveTip.SetActive(false);

		SpawnWave();
	}
}
