using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using BelbeRia;

/// <summary>
/// Asks the web service for a pair code and shows it; confirming pairs this device. A service that
/// cannot be reached is reported in the text, and closing calls back with false.
/// </summary>
public class UIPopUpPairDevice : MonoBehaviour {

	public Text textMessage;
	public Button buttonConfirm;
	public Button buttonClose;

	private Action<bool> callback;
	private string pairCode;
	private string deviceGuid;

	// Runs on the first Show, when the popup is activated.
	private void Awake() {

		buttonConfirm.onClick.AddListener (OnClickConfirm);
		buttonClose.onClick.AddListener (() => Close (false));
	}

	public void Show(Action<bool> callback) {

		this.callback = callback;
		gameObject.SetActive (true);
		StartCoroutine (RequestPairCode ());
	}

	private IEnumerator RequestPairCode() {

		buttonConfirm.interactable = false;
		textMessage.text = "Requesting pair code...";
		deviceGuid = Guid.NewGuid ().ToString ();

		TG_GetPairCodeResponse r = new TG_GetPairCodeResponse ();
		yield return StartCoroutine (TG_Services.Authenticate.GetPairCode (Environment.MachineName, deviceGuid, r));

		if (r.success) {
			pairCode = r.pairCode;
			textMessage.text = "Your pair code is\n" + pairCode + "\n\nEnter it @\npairing.example/pair";
			buttonConfirm.interactable = true;
		} else {
			textMessage.text = "Cloud Not Reachable";
		}
	}

	private void OnClickConfirm() {

		StartCoroutine (PairDevice ());
	}

	private IEnumerator PairDevice() {

		buttonConfirm.interactable = false;

		TG_AuthenticateResponse r = new TG_AuthenticateResponse ();
		yield return StartCoroutine (TG_Services.Authenticate.Device (pairCode, deviceGuid, r));

		if (r.success) {
			PlayerPrefs.SetString ("PairCode", pairCode);
			PlayerPrefs.SetString ("DeviceGuid", deviceGuid);
			PlayerPrefs.Save ();
			ProfileManager.RetryLogin ();
			Close (true);
		} else {
			textMessage.text = r.error != "" ? r.error : "Cloud Not Reachable";
			buttonConfirm.interactable = true;
		}
	}

	private void Close(bool paired) {

		gameObject.SetActive (false);
		callback (paired);
	}
}
