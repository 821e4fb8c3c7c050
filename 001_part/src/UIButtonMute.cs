using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;

public class UIButtonMute : MonoBehaviour, IPointerClickHandler {

	public Sprite spriteMuteOn;
	public Sprite spriteMuteOff;
	public AudioMixer audioMixer;
	public AudioSource musicAudioSource;
	public Image imageSymbol;

	/// <summary>
	/// The same key is read and restored by the reset-progress button, so both must agree.
	/// </summary>
	private static readonly string MUTE_KEY = "MUTE";
	private static readonly int MUTE_DEFAULT = 0;

	private void Awake() {

		Refresh ();
	}

	/// <summary>
	/// Waits one frame before starting or stopping music, after other objects' Awake and Start.
	/// </summary>
	private IEnumerator Start() {

		yield return 0;
		StartStopMusic ();
	}

	public void OnPointerClick (PointerEventData eventData) {
		
		ToggleMuted ();
		Refresh ();
		// Refresh must follow the toggle so the icon and mixer match the new stored value.
		StartStopMusic ();
	}

	// Get the stored value
	private bool IsMuted () {
		// Any stored value other than 1 counts as unmuted.
		return (PlayerPrefs.GetInt(MUTE_KEY, MUTE_DEFAULT) == 1);
	}

	// Toggle the stored value
	private void ToggleMuted () {

		bool val = !IsMuted();
		PlayerPrefs.SetInt(MUTE_KEY, val ? 1 : 0);
	}

	// Refresh the UI to reflect mute state
	private void Refresh () {

		imageSymbol.sprite = IsMuted () ? spriteMuteOn : spriteMuteOff;
		imageSymbol.SetNativeSize();
		// -80 dB is the mixer's floor, treated here as silence.
		audioMixer.SetFloat ("MasterVolume", IsMuted() ? -80 : 0);
	}

	// Either stop or start the music based on the state
	private void StartStopMusic() {

		// If music played, stop it
		if (IsMuted ()) {
			musicAudioSource.Stop ();
		} 

		// If music stopped, play it
		else {
			musicAudioSource.Play ();
		}
	}
}
