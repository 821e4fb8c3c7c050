/*
 * A desktop-only button that, after confirmation, reads text from the system clipboard, trims it
 * and passes it to SaveLoad.Import. The settings popup is hidden during the dialog and shown again
 * afterward.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UIButtonImport : MonoBehaviour, IPointerClickHandler {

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
		popUpYesNo.Show ("Want to import a code?\n\n<color=#ff7b00>Make sure it's copied to your clipboard.</color>", OnClickYesNo);
	}

	private void OnClickImportExport(bool okClicked, string inputFieldStr) {

		if(okClicked) {

			saveLoad.Import (inputFieldStr.Trim());
		}

		uiPopUpSettings.Show ();
	}

	private void OnClickYesNo(bool yesClicked) {

		// Paste from clipboard.
		if(yesClicked) {

			Import ();
		}

		uiPopUpSettings.Show ();
	}

	private void Import() {
		
		// Pasting into a TextEditor with empty content reads the clipboard, and Trim removes
		// spaces and newlines picked up when copying. An empty clipboard passes an empty string
		// on.
		TextEditor te = new TextEditor();
		te.content = new GUIContent (string.Empty);
		te.Paste();

		string pasteStr = te.content.text.Trim ();

		saveLoad.Import (pasteStr);
	}
}
