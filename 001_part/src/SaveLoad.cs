/*
 * Gathers the state of every game system into one JSON object, encrypts it and hands it to
 * ProfileManager, and reverses that on load. Load runs in Awake and again on resume, unless more
 * than ten minutes have passed, in which case the LoadLatestCloudSave scene is loaded instead;
 * pausing saves. Loading also credits idle gold and kills for the time since the stored SaveTicks,
 * capped at two days. If a stored save cannot be decrypted, saving is blocked for the rest of the
 * session.
 */
using System;
using UnityEngine;
using System.Collections;
using UnityEngine.Analytics;
using CodeStage.AntiCheat.ObscuredTypes;
using JSON_Library;
using BelbeRia;

public class SaveLoad : MonoBehaviour
{
	//////////////////////////////////////////////////////
	// MEMBERS
	//////////////////////////////////////////////////////
	static float TEN_MINUTES = 600;

	public Arena arena;
	public Heroes heroes;
	public GoldBank goldBank;
	public Skills skills;
	public ActiveAbilities activeAbilities;
	public Stats stats;
	public NewGamePlus newGamePlus;
	public Artifacts artifacts;
	
	System.DateTime saveFileCreationDate;
	public static int uniqueId;

	static double idleGoldEarned = 0;
	public Animator leftPanelsAnimator;

	//////////////////////////////////////////////////////
	// INTERNAL
	//////////////////////////////////////////////////////
	System.DateTime lastUpdateTime;
	bool saveFileUnreadable;

	public static double GetIdleGoldEarned ()
	{
		return idleGoldEarned;
	}

	void Awake ()
	{
		saveFileCreationDate = System.DateTime.Now;
		// Casting ticks to int keeps only the low 32 bits, so uniqueId can be negative.
		uniqueId = (int)saveFileCreationDate.Ticks;
		Load ();
	}

	void Start()
	{
		StartCoroutine (UpdateTime());
	}

	void OnApplicationPause (bool pauseStatus)
	{
		if (pauseStatus == false) {
			// The last stamp can be up to 60 seconds older than the pause itself, so the measured
			// gap may overstate the time away by up to a minute.
			double elapsedSeconds = (System.DateTime.Now - lastUpdateTime).TotalSeconds;

			//load the cloud save if it's been 10 minutes
			if (elapsedSeconds > TEN_MINUTES) {
				Application.LoadLevel("LoadLatestCloudSave");
			} else {
				Load ();
			}
		} else {
			Save ();
		}
	}

	/// <summary>
	/// Stamps the clock once a minute and stops while the app is paused, so the resume check
	/// compares against the last stamp before the pause.
	/// </summary>
	IEnumerator UpdateTime()
	{
		lastUpdateTime = System.DateTime.Now;
		while (true) {
			lastUpdateTime = System.DateTime.Now;
			yield return new WaitForSeconds (60);
		}
	}

	public string GetSaveFileStr ()
	{
		return ProfileManager.LoadGame();
	}

	bool IsValidSaveStr (string saveFileStr)
	{
		bool isValid = false;

		try {
			saveFileStr = Decrypt (saveFileStr);
			JSONObject json = new JSONObject (saveFileStr);

			// A save counts as valid only if it decrypts, parses and has an Arena section.
			if (json.HasField ("Arena")) {
				isValid = true;
			}
		} catch (System.Exception ex) {
			Debug.Log (ex.ToString ());
			isValid = false;
		}

		return isValid;
	}

	public bool Import (string saveFileStr)
	{
		if (IsValidSaveStr (saveFileStr)) {
			// The imported string is stored still encrypted, and reloading Arena makes Awake load
			// it.
			ProfileManager.SaveGame(GetVersion (), saveFileStr, true);
			Application.LoadLevel ("Arena");
			return true;
		}

		return false;
	}

	System.Version GetVersion ()
	{
		// The version pairs time warps with the current arena index: 3 warps at arena 120 give
		// version 3.120.
		int a = (int) stats.GetStat ("Total Time Warps").value;
		int b = Arena.GetCurArenaIndex ();
		return new System.Version (a, b);
	}

	public void Load()
	{
		string saveFileStr = ProfileManager.LoadGame ();

		// An empty result means there is no save, so the defaults stay and saving remains allowed.
		if (saveFileStr == string.Empty) {
			return;
		}

		try {
			saveFileStr = Decrypt (saveFileStr);
		} catch (System.Exception ex) {
			Debug.Log (ex.ToString ());
			// The unreadable save is kept: this session's fresh defaults are not saved over it.
			saveFileUnreadable = true;
			return;
		}

		JSONObject json = new JSONObject (saveFileStr);

		if (json.HasField ("saveFileCreationDate")) {
			saveFileCreationDate = new System.DateTime (long.Parse (json ["saveFileCreationDate"].str));
			uniqueId = (int)saveFileCreationDate.Ticks;
		}

		// Sections load in this fixed order, and an absent section keeps its current values.
		if (json.HasField ("Artifacts")) {
			artifacts.FromJson (json ["Artifacts"]);
		}

		if (json.HasField ("Arena")) {
			arena.FromJson (json ["Arena"]);
		}

		if (json.HasField ("Heroes")) {
			heroes.FromJson (json ["Heroes"]);
		}

		if (json.HasField ("GoldBank")) {
			goldBank.FromJson (json ["GoldBank"]);
		}

		if (json.HasField ("Skills")) {
			skills.FromJson (json ["Skills"]);
		}

		if (json.HasField ("ActiveAbilities")) {
			activeAbilities.FromJson (json ["ActiveAbilities"]);
		}

		if (json.HasField ("Stats")) {
			stats.FromJson (json ["Stats"]);
		}

		if (json.HasField ("NewGamePlus")) {
			newGamePlus.FromJson (json ["NewGamePlus"]);
		}
		
		if (json.HasField ("SaveTicks")) {
			long prevTicks = long.Parse(json ["SaveTicks"].str);
			TimeSpan timeSpan = new TimeSpan (DateTime.Now.Ticks - prevTicks);
			double totalSeconds = timeSpan.TotalSeconds;

			// Caps idle time at two days, 172,800 seconds; a negative gap, such as from a clock
			// set back, pays nothing.
			if (timeSpan.TotalDays > 2) {
				totalSeconds = 60 * 60 * 24 * 2;
			}

			if (totalSeconds > 0) {
				// Idle play counts at half DPS: 100 DPS over an hour gives 180,000 damage and
				// 12,000 gold before the find multipliers.
				double dps = Heroes.GetDPS () * totalSeconds * 0.5;
				idleGoldEarned = (dps / 15);
				idleGoldEarned *= Heroes.GetGoldFindMultiplier ();
				idleGoldEarned *= Artifacts.GetGoldFindMultiplier ();

				double arenaHP = Arena.GetArenaHP (Arena.GetCurArenaIndex ());

				if (dps > 0 && arenaHP > 0) {
					// Kills are damage over the current arena HP, capped at one per four seconds:
					// 180,000 damage at 500 HP gives 360, under the hour's cap of 900.
					long kills = (long)(dps / arenaHP);
					kills = Math.Min (kills, (long)(totalSeconds * 0.25));

					// Each idle kill adds a fixed mix of kill kinds by HP tier; below 1,000 HP,
					// 360 kills add 720 red and 360 white.
					if (arenaHP < 1e3) {
						stats.GetStat ("Total Red Kills").value += kills * 2;
						stats.GetStat ("Total White Kills").value += kills;
					} else if (arenaHP < 1e4) {
						stats.GetStat ("Total Red Kills").value += kills * 6;
						stats.GetStat ("Total White Kills").value += (kills * 3);
					} else if (arenaHP < 1e5) {
						stats.GetStat ("Total Red Kills").value += kills * 10;
						stats.GetStat ("Total White Kills").value += (kills * 6);
					} else {
						stats.GetStat ("Total Red Kills").value += kills * 22;
						stats.GetStat ("Total White Kills").value += (kills * 18);
						stats.GetStat ("Total Gold Kills").value += (kills * 4);
					}

					// Total Kills is recomputed as the sum of the three kinds rather than
					// incremented.
					stats.GetStat ("Total Kills").value = 
						stats.GetStat ("Total Red Kills").value +
						stats.GetStat ("Total White Kills").value +
						stats.GetStat ("Total Gold Kills").value;

				}
				
				if (idleGoldEarned > 0) {
					GoldBank.AddGold (idleGoldEarned);
					leftPanelsAnimator.SetTrigger ("IdleSummary");
				}
			}
		}
			
		PlayerPrefs.SetString ("SaveVersion", GetVersion ().ToString ());
		ProfileManager.SendVitalStats ();
	}

	public void Save ()
	{
		Save (false);
	}

	public void Save (bool forceCloudSave)
	{
		if (saveFileUnreadable) {
			return;
		}

		JSONObject json = new JSONObject ();

		json.AddField ("saveFileCreationDate", saveFileCreationDate.Ticks.ToString());
		json.AddField ("Artifacts", artifacts.ToJson ());
		json.AddField ("Arena", arena.ToJson ());
		json.AddField ("Heroes", heroes.ToJson ());
		json.AddField ("GoldBank", goldBank.ToJson ());
		json.AddField ("Skills", skills.ToJson ());
		json.AddField ("ActiveAbilities", activeAbilities.ToJson ());
		json.AddField ("Stats", stats.ToJson ());
		json.AddField ("NewGamePlus", newGamePlus.ToJson ());
		// Load measures the idle gap from this stamp.
		json.AddField ("SaveTicks", DateTime.Now.Ticks.ToString());

		string saveStr = json.ToString ();
		saveStr = Encrypt (saveStr);

		ProfileManager.SaveGame(GetVersion (), saveStr, forceCloudSave);
	}

	public void ResetAllProgress ()
	{
		// Writes a save holding only the creation date and a time stamp, as version 0.0, and
		// forces it to the cloud; the in-memory state is not touched.
		JSONObject json = new JSONObject ();

		json.AddField ("saveFileCreationDate", saveFileCreationDate.Ticks.ToString());
		json.AddField ("SaveTicks", DateTime.Now.Ticks.ToString());

		string saveStr = json.ToString ();
		saveStr = Encrypt (saveStr);

		ProfileManager.SaveGame(new System.Version(0,0), saveStr, true);
	}

	string Encrypt (string str)
	{
		return Encryption.EncryptString (str);
	}

	string Decrypt (string str)
	{
		return Encryption.DecryptString (str);
	}
}
