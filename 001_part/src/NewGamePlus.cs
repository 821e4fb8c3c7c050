/*
 * Tracks time cubes: a pending reward grows during the current timeline and is banked into the
 * spendable total by a time warp or a respec, each of which resets the other systems, saves and
 * reloads Arena. The static methods reach the live component through a static field set in Awake,
 * so Awake must run first; only GetTimeCubeDPSMultiplier checks for a missing instance. Totals are
 * mirrored into Stats entries, and ToJson and FromJson carry the two counters as decimal strings.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.Events;
using JSON_Library;

public class NewGamePlus : MonoBehaviour
{
	////////////////////////////////////////////////////////////
	// EVENT HANDLER
	////////////////////////////////////////////////////////////
	public class NewGamePlusEvent : UnityEvent {}
	/// <summary>
	/// Recreated in every Awake, so listeners added to an earlier scene's event object are not on
	/// the new one.
	/// </summary>
	public static NewGamePlusEvent onTimeCubesChanged = null;

	////////////////////////////////////////////////////////////
	// MEMBERS
	////////////////////////////////////////////////////////////
	public SaveLoad saveLoad;
	public Stats stats;

	ObscuredULong totalTimeCubes = 0;
	ObscuredULong nextTimeCubesReward = 0;

	Stats.Stat statTotalTimeCubes;
	Stats.Stat statTimelineTimeCubes;
	Stats.Stat statTimelineMaxTimeCubes;

	//////////////////////////////////////////////////////
	// INTERNAL
	//////////////////////////////////////////////////////
	[HideInInspector]
	public NewGamePlusEvent onTimeCubesRewardChanged = new NewGamePlusEvent();

	static NewGamePlus instance;

	void Awake ()
	{
		instance = this;

		onTimeCubesChanged = new NewGamePlusEvent ();

		statTotalTimeCubes = stats.GetStat ("Total Time Cubes");
		statTimelineTimeCubes = stats.GetStat ("Timeline Time Cubes");
		statTimelineMaxTimeCubes = stats.GetStat ("Timeline Max Time Cubes");
	}

	public ulong GetTimeCubesReward ()
	{
		return nextTimeCubesReward;
	}

	public ulong GetTotalTimeCubes ()
	{
		return totalTimeCubes;
	}

	public static double GetTimeCubeDPSMultiplier ()
	{
		if (instance == null) {
			return 1.0;
		}

		// Reads the lifetime stat, not the spendable total, so spending cubes does not lower it:
		// 25 lifetime cubes give 1 + 25 * 0.1 = 3.5.
		return (1.0 + (instance.statTotalTimeCubes.value * 0.1));
	}

	public static void AddTimeCubesReward (ulong timeCubeCount)
	{
		instance.nextTimeCubesReward += timeCubeCount;

		// The timeline stat mirrors the pending reward, and the max stat keeps the highest pending
		// reward reached.
		instance.statTimelineTimeCubes.value = instance.nextTimeCubesReward;

		if (instance.statTimelineMaxTimeCubes.value < instance.statTimelineTimeCubes.value) {
			instance.statTimelineMaxTimeCubes.value = instance.statTimelineTimeCubes.value;
		}

		instance.onTimeCubesRewardChanged.Invoke ();
	}

	public static void RemoveTimeCubes (ulong timeCubeCount)
	{
		// Clamps at zero instead of letting the unsigned subtraction wrap: removing 8 from 5
		// leaves 0.
		if (timeCubeCount >= instance.totalTimeCubes) {
			instance.totalTimeCubes = 0;
		} else {
			instance.totalTimeCubes -= timeCubeCount;
		}

		onTimeCubesChanged.Invoke ();
	}

	public void DoTimeWarp ()
	{
		// The pending reward is banked before it is cleared, and the resets run before the save so
		// the saved state is already reset.
		totalTimeCubes += nextTimeCubesReward;
		statTotalTimeCubes.value += nextTimeCubesReward;
		stats.GetStat ("Total Time Warps").value += 1;

		nextTimeCubesReward = 0;
		statTimelineTimeCubes.value = 0;

		Heroes.DoTimeWarp ();
		Arena.DoTimeWarp ();
		Skills.DoTimeWarp ();
		ActiveAbilities.DoTimeWarp ();
		GoldBank.DoTimeWarp ();

		saveLoad.Save ();

		Application.LoadLevel ("Arena");
	}

	public static bool CanAfford (ulong timeCubeCost)
	{
		return instance.totalTimeCubes >= timeCubeCost;
	}

	public static void Respec ()
	{
		instance.DoRespec ();
	}

	void DoRespec ()
	{
		statTotalTimeCubes.value += nextTimeCubesReward;

		// Unlike a time warp, the spendable total is rebuilt from the lifetime stat, so spent
		// cubes come back: 30 lifetime and 5 pending give 35.
		totalTimeCubes = (ulong)statTotalTimeCubes.value;
		stats.GetStat ("Total Redos").value += 1;
		nextTimeCubesReward = 0;
		statTimelineTimeCubes.value = 0;

		Heroes.DoTimeWarp ();
		Arena.DoTimeWarp ();
		Skills.DoTimeWarp ();
		ActiveAbilities.DoTimeWarp ();
		GoldBank.DoTimeWarp ();

		saveLoad.Save ();

		Application.LoadLevel ("Arena");
	}

	public JSONObject ToJson ()
	{
		JSONObject json = new JSONObject ();
		
		json.AddField ("totalTimeCubes", totalTimeCubes.ToString());
		json.AddField ("nextTimeCubesReward", nextTimeCubesReward.ToString());

		return json;
	}

	public void FromJson (JSONObject json)
	{
		ulong ullValue;

		if (json.HasField ("totalTimeCubes")) {
			// A missing field or a string that fails to parse leaves the current value unchanged.
			if(ulong.TryParse(json["totalTimeCubes"].str, out ullValue)) {
				totalTimeCubes = ullValue;
			}
		}

		if (json.HasField ("nextTimeCubesReward")) {
			if(ulong.TryParse(json["nextTimeCubesReward"].str, out ullValue)) {
				nextTimeCubesReward = ullValue;
			}
		}
	}
}
