/*
 * Sets the pairing summary once in Awake from the brand and pairing state, and leaves the pair
 * button visible only for Lite builds with no pairing. A click hides the settings popup and opens
 * the pairing popup, which brings settings back when it closes.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using BelbeRia;

public class UIButtonPairDevice : MonoBehaviour, IPointerClickHandler {

	public Text textDeviceSummary;
	public Text textButtonLabel;
	public UIPopUpPairDevice popUpPairDevice;
	public UIPopUpSettings uiPopUpSettings;

	private void Awake() {

		// Unbranded builds arent allowed to cloud save, disable the pairing.
		if (!BrandManager.IsLite ()) {
			gameObject.SetActive (false);

			textDeviceSummary.text = "Pair your mobile devices @\npairing.example/pair";
			return;
		}

		// Order matters: an active pairing comes first, then a stored PairCode without an active
		// pairing shows the cloud as unreachable. Only when neither is present is the button
		// labelled and left visible.
		if (TG_Services.IsPaired) {

			textDeviceSummary.text = "Device Paired\nCloud Save Active";
			gameObject.SetActive (false);
		}
		else if (PlayerPrefs.HasKey ("PairCode")) {

			textDeviceSummary.text = "Cloud Not Reachable";
			gameObject.SetActive (false);
		} else {
			textButtonLabel.text = "Pair Device";
		}
	}
	
	public void OnPointerClick (PointerEventData eventData) {

		uiPopUpSettings.Hide ();
		popUpPairDevice.Show (OnClickYesNo);
	}
	
	private void OnClickYesNo(bool yesClicked) {

		uiPopUpSettings.Show ();
	}
}
