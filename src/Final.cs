/*
 * Runs three scripted sequences as coroutines: the start of the boss fight, the change to the
 * second phase, and the win screen. Final_C and OnFirstDead_C set Time.timeScale to 0, so all
 * their waits use real time. Both also block UI canvas changes while they run and unblock them at
 * the end. Win_C leaves that block in place. Final_C prepares the arena, heals the player and
 * shows the boss. OnFirstDead_C revives and then removes the first boss and enables boss2. Win_C
 * shows the win canvas and writes a PlayerPrefs flag.
 */
using System.Collections;
using Cinemachine;
using UnityEngine;
using UnityEngine.Events;

public class Final : MonoBehaviour
{
	public GameObject defaultMap;
	public GameObject abyssMap;
	public GameObject healthBarBoss;
	public GameObject portal;
	public GameObject powerCharge;
	public GameObject boss;
	public GameObject secondPhrase;
	public Transform playerPostion;
	public GameObject boss2;

	public RuntimeAnimatorController animatorController;
	public AudioClip secondTheme;
	public MusicController musicController;
	public CinemachineVirtualCamera virtualCamera;
	public AudioSource audioSource;

	public void StartFinal()
	{
		StartCoroutine(Final_C());
	}

	public IEnumerator Final_C()
	{
		// Time is frozen from here on, so every wait below must be WaitForSecondsRealtime; a
		// scaled wait would never finish while timeScale is 0.
		Time.timeScale = 0f;
		UICanvasController.Instance.blockChange = true;
		audioSource.Play();
		musicController.stop = true;
		// Runs alongside this coroutine, so the portal sound fades while the first 1.25 s wait
		// passes.
		StartCoroutine(Portal_C());

		// Total real-time length is 1.25 + 5.75 + 5.4 = 12.4 s before the boss appears and time
		// resumes.
		yield return new WaitForSecondsRealtime(1.25f);
		portal.SetActive(false);
		Item.DestroyAll();
		PlayerController.Instance.healthController.Heal(PlayerController.Instance.healthController.maxHealth);
		PlayerController.Instance.transform.position = playerPostion.position;
		PlayerController.Instance.transform.rotation = playerPostion.rotation;
		yield return new WaitForSecondsRealtime(5.75f);
		virtualCamera.m_Lens.OrthographicSize = 7.5f;
		defaultMap.SetActive(false);
		abyssMap.SetActive(true);
		powerCharge.SetActive(true);

		yield return new WaitForSecondsRealtime(5.4f);
		healthBarBoss.SetActive(true);
		boss.SetActive(true);
		UICanvasController.Instance.blockChange = false;
		Time.timeScale = 1f;
	}

	public IEnumerator Portal_C()
	{
		var source = portal.GetComponent<AudioSource>();

		while(source.volume > 0)
		{
			Debug.Log(source.volume);
			// Uses unscaled frame time, so a volume of 1.0 reaches 0 in about one real second even
			// though timeScale is 0.
			source.volume -= Time.unscaledDeltaTime;
			yield return null;
		}
	}

	public void OnFirstDead()
	{
		StartCoroutine(OnFirstDead_C());
	}

	public IEnumerator OnFirstDead_C()
	{
		BossAttack.DestroyAll();
		// The camera shows the boss during this sequence and is pointed back at the player near
		// the end.
		virtualCamera.Follow = boss.transform;
		Time.timeScale = 0f;
		UICanvasController.Instance.blockChange = true;

		yield return new WaitForSecondsRealtime(2f);

		// Revive runs first; the boss object is destroyed 3.25 real seconds later, before boss2 is
		// enabled.
		boss.GetComponent<Boss>().Revive();
		audioSource.clip = secondTheme;
		audioSource.Play();
		yield return new WaitForSecondsRealtime(2f);
		PlayerController.Instance.healthController.Heal(PlayerController.Instance.healthController.maxHealth);
		secondPhrase.SetActive(true);
		PlayerController.Instance.secondPhase = true;

		yield return new WaitForSecondsRealtime(1.25f);
		Destroy(boss);
		// Swaps the player's animator controller for the second phase, and all held abilities are
		// then removed.
		PlayerController.Instance.animator.runtimeAnimatorController = animatorController;
		AbilityController.Instance.DestroyAllAbilites();

		yield return new WaitForSecondsRealtime(6.25f);
		boss2.SetActive(true);
		virtualCamera.Follow = PlayerController.Instance.transform;
		UICanvasController.Instance.blockChange = false;
		UICanvasController.Instance.SetActiveCanvas("SkillsSpace");
	}

	public void Win()
	{
		StartCoroutine(Win_C());
	}

	public IEnumerator Win_C()
	{
		UICanvasController.Instance.SetActiveCanvas("Win");
		UICanvasController.Instance.blockChange = true;
		yield return new WaitForSecondsRealtime(1.25f);
		// The flag is written only after the win canvas has been shown for 1.25 real seconds.
		PlayerPrefs.SetInt("CanInf", 1);
	}

	public IEnumerator Music_C()
	{
		while(audioSource.volume > 0)
		{
			audioSource.volume -= Time.unscaledDeltaTime;
			yield return null;
		}
	}
}
