/*
 * Asks for confirmation before leaving for a page described by description. On yes it saves
 * progress and then runs JavaScript in the host page that sets top.location to url.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UIButtonOpenURL : MonoBehaviour, IPointerClickHandler {

	public UIPopUpYesNo popUpYesNo;
	public SaveLoad saveLoad;
	public string url = string.Empty;
	public string description = string.Empty;


	public void OnPointerClick(PointerEventData eventData) {

		popUpYesNo.Show (string.Format("Want to visit {0}?\n\n<color=#ff7b00>Your progress will be saved before the page changes.</color>", description), OnClickYesNo);
	}

	protected void OnClickYesNo(bool yesClicked) {

		if (yesClicked) {

			// Saving comes first because changing the page unloads the running game.
			saveLoad.Save ();
			Application.ExternalEval ("top.location = '" + url + "'");
		}
	}
}
