using UnityEngine;

/// <summary>
/// The settings panel; it holds the setting toggles and buttons and is shown and hidden whole.
/// </summary>
public class UIPopUpSettings : MonoBehaviour {

	// The panel starts active, so that its children's Start runs (the volume sliders put the saved
	// volumes on the mixer there); it hides on its first frame, after every Start.
	void Update() {

		Hide ();
		enabled = false;
	}

	public void Show() {

		gameObject.SetActive (true);
	}

	public void Hide() {

		gameObject.SetActive (false);
	}
}
