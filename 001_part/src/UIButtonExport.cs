/*
 * A desktop-only button that asks for confirmation, saves, and copies the save string to the
 * system clipboard. The settings popup is hidden while the yes/no dialog is open and shown again
 * whatever the answer.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UIButtonExport : MonoBehaviour, IPointerClickHandler {

	public SaveLoad saveLoad;
	public UIPopUpYesNo popUpYesNo;
	public UIPopUpImportExport popupImportExport;
	public UIPopUpSettings uiPopUpSettings;

	private void Awake() {

		// Disable setting on mobile.
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) {

			gameObject.SetActive (false);
		}
	}

	public void OnPointerClick (PointerEventData eventData) {

		uiPopUpSettings.Hide ();
		popUpYesNo.Show ("Create an export code?\n\n<color=#ff7b00>Make sure to paste it somewhere safe!</color>", OnClickYesNo);
	}
	
	private void OnClickImportExport(bool okClicked, string inputFieldStr) {

		uiPopUpSettings.Show ();
	}

	private void OnClickYesNo(bool yesClicked) {

		// Copy to clipboard.
		if (yesClicked) {

			Export ();
		}

		uiPopUpSettings.Show ();
	}

	private void Export() {

		// Setting the content, selecting all and copying puts the text on the system clipboard.
		// Save runs first so the copied string holds the current progress.
		TextEditor te = new TextEditor();
        saveLoad.Save();
		te.content = new GUIContent(saveLoad.GetSaveFileStr());
		te.SelectAll();
		te.Copy();
	}
}
