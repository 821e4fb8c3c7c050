using UnityEngine;

/// <summary>
/// The settings panel; it holds the setting toggles and buttons and is shown and hidden whole.
/// </summary>
public class UIPopUpSettings : MonoBehaviour {

	public void Show() {

		gameObject.SetActive (true);
	}

	public void Hide() {

		gameObject.SetActive (false);
	}
}
