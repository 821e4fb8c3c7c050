/*
 * Runs a bonus ball that appears on a timer and, when clicked, pays out gold, plus time cubes from
 * arena 100 onward if an ad is watched. A once-a-second check starts one appearance coroutine at a
 * time: hidden for a few seconds, active for 60, then a new due time taken from Artifacts.
 * Animator triggers Disabled and Active drive visibility, and the click records the ball's
 * position and gold offer so the ad callbacks can pay out later.
 */
using UnityEngine;
using System;
using System.Collections;

public class RainbowBall : MonoBehaviour
{
	private const double AD_GOLD_MULTIPLIER = 2.0;

	//////////////////////////////////////////////////////
	// MEMBERS
	//////////////////////////////////////////////////////
	public GameObject goldPrefab;
	public GameObject timeCubePrefab;

	public Transform ballT;
	public ParticleSystem ps;

	public UIAlerts uiAlerts;
	public Stats stats;
	Stats.Stat statTotalRainbowBallKills;
	Stats.Stat statTotalTimeWarps;
	Stats.Stat statTimelineMaxWave;

	//////////////////////////////////////////////////////
	// INTERNAL
	//////////////////////////////////////////////////////
	Animator animator;
	/// <summary>
	/// Holds the running appearance coroutine; null means none is running, which keeps BallCheck
	/// from starting a second one.
	/// </summary>
	IEnumerator sendInTheBall = null;

	float nextRainbowBallTime;
	Vector3 lastBallPosition = Vector3.zero;
	double offeredGold = 0;

	float nextHeroCheck = 0;

	void Start ()
	{
		animator = GetComponent<Animator> ();

		statTotalRainbowBallKills = stats.GetStat ("Total Rainbow Ball Kills");
		statTotalTimeWarps = stats.GetStat ("Total Time Warps");
		statTimelineMaxWave = stats.GetStat ("Timeline Max Wave");

		Heroes.onHeroesChanged.AddListener(OnHeroesChanged);

		animator.SetTrigger ("Disabled");

		CalcuateNextRainbowTime ();
		StartCoroutine (BallCheck ());
	}

	void OnHeroesChanged()
	{
		if (Time.time >= nextHeroCheck) {
			// While gold is below 1/15 of the arena HP, a hero change has a 10% chance to make the
			// ball due now, and such checks then pause for 30 seconds; above that threshold every
			// change is checked again.
			if (GoldBank.TotalGold () < (Arena.GetArenaHP () / 15.0)) {
				if (UnityEngine.Random.value < 0.1) {
					nextRainbowBallTime = Time.time;
				}

				nextHeroCheck = Time.time + 30;
			}
		}
	}

	IEnumerator BallCheck ()
	{
		while (true) {
			yield return new WaitForSeconds (1.0f);

			if (sendInTheBall == null && Time.time >= nextRainbowBallTime) {
				sendInTheBall = SendInTheBallCoroutine ();
				StartCoroutine (sendInTheBall);
			}
		}
	}

	IEnumerator SendInTheBallCoroutine ()
	{
		animator.SetTrigger ("Disabled");
		// Random.Range with int arguments excludes the maximum, so the delay is 5 to 14 whole
		// seconds.
		yield return new WaitForSeconds (UnityEngine.Random.Range (5, 15));

		animator.SetTrigger ("Active");
		yield return new WaitForSeconds (60);

		CalcuateNextRainbowTime ();
		sendInTheBall = null;
	}

	void CalcuateNextRainbowTime ()
	{
		nextRainbowBallTime = Time.time + Artifacts.GetTimeUntilNextRainbowBall ();
	}

	public void OnRainbowBallClicked ()
	{
		lastBallPosition = ballT.position;
		offeredGold = GetRainbowBallGold ();

		if (Settings.GetToggleValue (Settings.Setting_Toggle.RainbowAdsEnabled)) {
			// If the ad cannot be offered, the base gold is paid at once; otherwise payment waits
			// for OnAdComplete or OnAdSkipped.
			if (!ProtonAds.OfferTimeCubeAd ((OnAdComplete), OnAdSkipped, GetTimeCubeSpawnCount (), offeredGold * AD_GOLD_MULTIPLIER, offeredGold)) {
				SpawnGold (offeredGold);
			}
		} else {
			SpawnGold (offeredGold);
		}

		animator.SetTrigger ("Disabled");
		statTotalRainbowBallKills.value += 1;
	}

	void OnAdComplete()
	{
		int timeCubeSpawnCount = GetTimeCubeSpawnCount ();

		// Below arena 100 no cubes are offered, so watching the ad doubles the gold instead.
		if (timeCubeSpawnCount == 0) {
			SpawnGold (offeredGold * AD_GOLD_MULTIPLIER);
		} else {
			SpawnGold (offeredGold);
			SpawnTimeCubes (timeCubeSpawnCount);
		}
	}

	void OnAdSkipped()
	{
		SpawnGold (offeredGold);
	}

	int GetTimeCubeSpawnCount ()
	{
		if (Arena.GetCurArenaIndex () < 100) {
			return 0;
		}

		// At least one cube: a wave worth 10 cubes gives 10 / 4 = 2 by integer division, and one
		// worth 3 gives 1.
		return Mathf.Max (1, Arena.GetTimeCubesForWave (Arena.GetCurArenaIndex ()) / 4);
	}

	void SpawnTimeCubes (int timeCubeSpawnCount)
	{
		for (int i = 0; i < timeCubeSpawnCount; i++) {
			GameObject gameObject = Instantiate (timeCubePrefab, lastBallPosition, Quaternion.identity) as GameObject;
			gameObject.transform.LookAt (Camera.main.transform);
			gameObject.transform.rotation = Quaternion.Slerp (gameObject.transform.rotation, Quaternion.LookRotation (UnityEngine.Random.onUnitSphere), 0.1f);
			gameObject.GetComponent<TimeCube>().timeCubeValue = 1;
		}

		if (timeCubeSpawnCount == 1) {
			uiAlerts.ShowMessage ("Rainbow Bonus", "Bonus Time Cube");
		} else {
			uiAlerts.ShowMessage ("Rainbow Bonus", timeCubeSpawnCount + " Time Cubes");
		}
	}

	double GetRainbowBallGold()
	{
		double goldReward = Arena.GetRainbowBallGold ();

		// Active Abilities
		if (ActiveAbilities.IsAbilityActive (ActiveAbilities.AbilityType.GoldRush)) {
			goldReward *= Artifacts.GetGoldRushMultiplier ();
		}

		// Heroes
		goldReward *= Heroes.GetGoldFindMultiplier ();

		// Artifacts
		goldReward *= Artifacts.GetGoldFindMultiplier ();
		goldReward *= Artifacts.GetGoldFindMultiplierRainbowBall ();

		return goldReward;
	}

	void SpawnGold (double totalGold)
	{
		ps.Emit (100);

		// Split over ten pickups, each rounded up, so 95 gold yields ten pickups of 10 and pays
		// 100 in total.
		double goldForEachCube = totalGold / 10.0;
		for (int i = 0; i < 10; i++) {
			GameObject gameObject = Instantiate (goldPrefab, ballT.position, ballT.rotation) as GameObject;
			gameObject.transform.rotation = Quaternion.LookRotation (UnityEngine.Random.onUnitSphere);
			gameObject.GetComponent<Gold>().goldValue = Math.Ceiling (goldForEachCube);
		}		

		uiAlerts.ShowMessage ("Rainbow Bonus", ClickerUtils.FormatValue (totalGold) + " Gold");
	}
}
