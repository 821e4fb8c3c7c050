/*
 * The button stays visible only in Lite-branded builds, which is checked once in Start.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UIButtonLiveLeaderboard : MonoBehaviour {

	private void Start () {

		gameObject.SetActive (BrandManager.IsLite ());
	}
}
