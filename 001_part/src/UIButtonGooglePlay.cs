/*
 * Switches leaderboard and achievement buttons, which open the Unity Social UIs, by whether the
 * local user is signed in. OnEnable hides both buttons and this object, and the click handler does
 * nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;

public class UIButtonGooglePlay : MonoBehaviour, IPointerClickHandler {

	public Sprite iconOn;
	public Sprite iconOff;
	public Image image;
	public Button buttonLeaderboards;
	public Button buttonAchievements;

	private bool connecting;

	/// <summary>
	/// Each time this object is enabled, it hides both extra buttons and switches itself off.
	/// </summary>
	private void OnEnable () {

		buttonLeaderboards.gameObject.SetActive (false);
		buttonAchievements.gameObject.SetActive (false);
		gameObject.SetActive (false);
	}
		
	private void Awake() {

		buttonLeaderboards.onClick.AddListener (OnClickLeaderboards);
		buttonAchievements.onClick.AddListener (OnClickAchievements);
	}

	private void OnClickLeaderboards() {
		Social.ShowLeaderboardUI ();
	}

	private void OnClickAchievements() {
		Social.ShowAchievementsUI ();
	}

	public void OnPointerClick(PointerEventData eventData) {
	}

	/// <summary>
	/// When Social.localUser is authenticated, both buttons are shown with the "on" icon; otherwise
	/// both are hidden with the "off" icon.
	/// </summary>
	private void RefreshMobile() {

		// On.
		if (Social.localUser.authenticated) {
			buttonLeaderboards.gameObject.SetActive (true);
			buttonAchievements.gameObject.SetActive (true);
			image.sprite = iconOn;
		}
		// Off.
		else {
			buttonLeaderboards.gameObject.SetActive (false);
			buttonAchievements.gameObject.SetActive (false);
			image.sprite = iconOff;
		}
	}
}
