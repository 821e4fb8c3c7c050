/*
 * Asks ProfileManager to retry login, waits a fixed three seconds, then loads the Arena scene.
 */
using System.Collections;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.Events;
using JSON_Library;

public class LoadLatestCloudSave : MonoBehaviour
{
	//////////////////////////////////////////////////////
	// INTERNAL
	//////////////////////////////////////////////////////
	IEnumerator Start ()
	{
		ProfileManager.RetryLogin ();

		yield return new WaitForSeconds (3.0f);

		Application.LoadLevel ("Arena");
	}
}
