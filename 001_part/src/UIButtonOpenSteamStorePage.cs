/*
 * Builds on the URL button by hiding the settings popup while the confirm dialog is open. The
 * settings popup is shown again once the dialog is answered.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UIButtonOpenSteamStorePage : UIButtonOpenURL, IPointerClickHandler {

	public uint appId;
	public UIPopUpSettings uiPopUpSettings;

	public void OnPointerClick(PointerEventData eventData) {

		uiPopUpSettings.Hide ();
		popUpYesNo.Show (string.Format("Want to visit {0}?\n\n<color=#ff7b00>Your progress will be saved before the page changes.</color>", description), OnClickYesNo);
	}

	/// <summary>
	/// This hides the base handler with new, and the click above passes this version, so the base
	/// save-and-navigate runs first and then the settings popup comes back.
	/// </summary>
	private new void OnClickYesNo(bool yesClicked) {

		base.OnClickYesNo (yesClicked);
		uiPopUpSettings.Show ();
	}
}
