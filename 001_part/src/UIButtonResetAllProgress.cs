/*
 * After confirmation, wipes every PlayerPrefs key except the audio settings and device pairing,
 * resets saved progress and reloads the Arena scene.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class UIButtonResetAllProgress : MonoBehaviour, IPointerClickHandler {

	public SaveLoad saveLoad;
	public UIPopUpYesNo popUpYesNo;
	public UIPopUpSettings uiPopUpSettings;

	public void OnPointerClick (PointerEventData eventData) {

		uiPopUpSettings.Hide ();
		popUpYesNo.Show ("Want to reset all progress?\n\n<color=#ff7b00>This is not the same as Time Warp, your data will be gone.</color>", OnClickYesNo);
	}

	private void OnClickYesNo(bool yesClicked) {

		if (yesClicked) {
			Reset ();
		}

		uiPopUpSettings.Show ();
	}

	private void Reset() {
		
		// Backup these PlayerPrefs.
		var mute = PlayerPrefs.GetInt("MUTE", 0);
		var sfxVol = PlayerPrefs.GetFloat("SFXVolume", 0);
		var musVol = PlayerPrefs.GetFloat("MusicVolume", 0);

		// Backup Pair.
		if (PlayerPrefs.HasKey ("PairCode") && PlayerPrefs.HasKey ("DeviceGuid")) {

			string pairCode = PlayerPrefs.GetString ("PairCode", string.Empty);
			string deviceGuid = PlayerPrefs.GetString ("DeviceGuid", string.Empty);
			PlayerPrefs.DeleteAll ();
			PlayerPrefs.SetString ("PairCode", pairCode);
			PlayerPrefs.SetString ("DeviceGuid", deviceGuid);
		} else {
			PlayerPrefs.DeleteAll ();
		}
		

		// Restore these PlayerPrefs.
		PlayerPrefs.SetInt("MUTE", mute);
		PlayerPrefs.SetFloat("SFXVolume", sfxVol);
		PlayerPrefs.SetFloat("MusicVolume", musVol);

		// Reloading the scene comes last so it starts from the cleared prefs and the reset
		// progress.
		saveLoad.ResetAllProgress ();
		SceneManager.LoadScene("Arena");
	}
}
