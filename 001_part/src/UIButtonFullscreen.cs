/*
 * A desktop-only button that switches between fullscreen and windowed mode on each press. Windowed
 * mode uses a fixed 1000×600 size, and fullscreen uses the monitor's current resolution. The icon
 * and hint then show the mode the next press will pick.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIButtonFullscreen : MonoBehaviour, IPointerDownHandler {

	public Sprite spriteFullscreen;
	public Sprite spriteWindowed;
	public Image imageSymbol;
	public Text textHint;

	private int defaultWidth = 1000;
	private int defaultHeight = 600;

	private void Awake() {

		// Disable setting on mobile.
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) {

			gameObject.SetActive (false);
		}
	}

	public void OnPointerDown(PointerEventData eventData) {

		if (Screen.fullScreen) {

			Screen.SetResolution (defaultWidth, defaultHeight, false);
			imageSymbol.sprite = spriteFullscreen;
			textHint.text = "Fullscreen";
		} else {

			Screen.SetResolution (Screen.currentResolution.width, Screen.currentResolution.height, true);
			imageSymbol.sprite = spriteWindowed;
			textHint.text = "Windowed";
		}
	}
}
