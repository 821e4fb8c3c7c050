/*
 * Shows the activate-all button only when at least two abilities have been bought, checks again on
 * every ability change, and triggers all abilities at once when clicked.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIButtonActivateAll : MonoBehaviour {

	public Text textCaption;
	public ActiveAbilities activeAbilities;

	private void Start() {
		Button button = GetComponent<Button> ();
		button.onClick.AddListener (OnClickActivateAll);

		activeAbilities.onAbilityChanged.AddListener (OnAbilityChanged);
		RefreshButtonVisibility ();
	}

	private void OnAbilityChanged() {
		RefreshButtonVisibility ();
	}

	private void RefreshButtonVisibility() {
		// Hiding this object keeps the listener on activeAbilities, so the button can come back
		// once the count reaches two.
		gameObject.SetActive (ActiveAbilities.GetPurchasedAbilityTotal () >= 2);
	}

	private void OnClickActivateAll() {
		ActiveAbilities.ActivateAll ();
	}
}
