using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The artifacts panel, holding one UIArtifact tile per artifact type. The component stays on an
/// active object so Awake sets the singleton at load; only the panel child is shown and hidden.
/// </summary>
public class UIPopUpArtifacts : MonoBehaviour {

	public GameObject panel;
	public Button buttonClose;
	public Button buttonRespec;
	public UIPopUpYesNo popUpYesNo;

	private static UIPopUpArtifacts instance;

	private void Awake() {

		instance = this;
		buttonClose.onClick.AddListener (() => panel.SetActive (false));
		buttonRespec.onClick.AddListener (OnClickRespec);
	}

	public static void ShowPopUp() {

		instance.panel.SetActive (true);
	}

	private void OnClickRespec() {

		popUpYesNo.Show ("Want to respec your artifacts?\n\n<color=#ff7b00>Every Time Cube spent is refunded, but the timeline starts over.</color>", OnClickYesNo);
	}

	private void OnClickYesNo(bool yesClicked) {

		if (yesClicked) {

			Artifacts.Respec ();
		}
	}
}
