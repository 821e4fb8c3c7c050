using UnityEngine;
using System.Collections;

public class GoldBank : MonoBehaviour {

	public Stats stats;
	private Stats.Stat statTotalGold;
	private Stats.Stat statHoardGold;

	public class GoldChangedEvent : UnityEngine.Events.UnityEvent {}
	static public GoldChangedEvent onGoldChanged = null;

	static GoldBank instance;

	private CodeStage.AntiCheat.ObscuredTypes.ObscuredDouble totalGold = 0;
	/// <summary>
	/// Needs an instance that has already woken. A NaN total resets to zero.
	/// </summary>
	static public void AddGold(double newGold) {
		instance.totalGold += newGold;
		if (double.IsNaN (instance.totalGold)) {
			instance.totalGold = 0;
		}

		instance.statTotalGold.value += newGold;
		// Hoard gold tracks the highest balance reached.
		instance.statHoardGold.value = System.Math.Max (instance.statHoardGold.value, instance.totalGold);

		// Throttles events: one goes out now, then at most one more after 0.25s if the total
		// changed in the meantime.
		if (instance.broadcastGoldChanged == null) {
			instance.broadcastGoldChanged = instance.BroadcastGoldChanged ();
			instance.StartCoroutine (instance.broadcastGoldChanged);
		}
	}

	IEnumerator broadcastGoldChanged;

	IEnumerator BroadcastGoldChanged() {
		onGoldChanged.Invoke ();

		// don't send two events if we quickly get 3 nearby item deaths/collections
		double before = totalGold;

		yield return new WaitForSeconds (0.25f);

		// send a second one if in the meantime we acquired more gold
		if (before != totalGold) {
			onGoldChanged.Invoke ();
		}
		broadcastGoldChanged = null;
	}

	static public bool CanAfford(double cost) {
		return instance.totalGold >= cost;
	}

	static public void RemoveGold(double newGold) {
		instance.totalGold -= newGold;
		// No bounds check, so callers should test CanAfford first.
		onGoldChanged.Invoke ();
	}

	static public double TotalGold() {
		return instance.totalGold;
	}

	// Use this for initialization
	void Awake () {
		instance = this;
		onGoldChanged = new GoldChangedEvent ();

		// Statistics
		statTotalGold = stats.GetStat("Total Gold");
		statHoardGold = stats.GetStat("Hoard Gold");
	}

	public static void DoTimeWarp() {
		instance.totalGold = Artifacts.GetStartingGold ();
	}

	public JSONObject ToJson() {
		var json = new JSONObject ();
		// Stored as a string in the invariant culture, so a save reads the same under any locale.
		json.AddField ("totalGold", ((double)totalGold).ToString(System.Globalization.CultureInfo.InvariantCulture));
		return json;
	}
	public void FromJson(JSONObject json) {
		totalGold = double.Parse(json ["totalGold"].str, System.Globalization.CultureInfo.InvariantCulture);
	}

}
