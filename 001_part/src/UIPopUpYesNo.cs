using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Asks a yes/no question. The component stays on an active object so Awake wires the buttons at
/// load; only the panel child is shown and hidden.
/// </summary>
public class UIPopUpYesNo : MonoBehaviour {

	public GameObject panel;
	public Text textMessage;
	public Button buttonYes;
	public Button buttonNo;

	private System.Action<bool> onClickYesNo;

	private void Awake() {

		buttonYes.onClick.AddListener (() => Answer (true));
		buttonNo.onClick.AddListener (() => Answer (false));
	}

	public void Show(string message, System.Action<bool> callback) {

		textMessage.text = message;
		onClickYesNo = callback;
		panel.SetActive (true);
	}

	/// <summary>
	/// Hides before calling back, so the callback may show the pop-up again.
	/// </summary>
	private void Answer(bool yesClicked) {

		panel.SetActive (false);
		onClickYesNo (yesClicked);
	}
}
