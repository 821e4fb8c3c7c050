/*
 * A dropped gold pickup drifts forward, then gains a large collider after a quarter second so
 * hovering can collect it. It collects itself without sound three seconds later. Collecting tweens
 * it to the gold widget and credits GoldBank once the tween ends.
 */
using UnityEngine;
using System.Collections;

public class Gold : MonoBehaviour {

	public double goldValue;
	public AudioClip audioGoldPickup;

	TweenPosition tweenPosition;
	bool isCollected;

	void Awake() {
		tweenPosition = GetComponent<TweenPosition> ();
	}

	IEnumerator floatAway;
	IEnumerator Start () {
		floatAway = FloatAway ();
		StartCoroutine (floatAway);

		yield return new WaitForSeconds (0.25f);

		// add collider
		BoxCollider collider = gameObject.AddComponent<BoxCollider>();
		collider.size *= 10;

		yield return new WaitForSeconds (3);
		Collect (false);
	}

	IEnumerator FloatAway() {
		float speed = 2;
		// Speed falls by 2 per second, so the drift lasts one second and covers about one unit.
		while (speed > 0) {
			transform.position += transform.forward * speed * Time.deltaTime;
			speed -= Time.deltaTime * 2;
			yield return 0;
		}
	}

	public void Collect(bool withAudio) {
		// Stops gold from being credited twice when hovering and the timeout both call this.
		if (isCollected) {
			return;
		}
		isCollected = true;

		if (withAudio) {
			OneShotAudio.Play (audioGoldPickup, transform.position, 0.15f, OneShotAudio.AudioQueue.Pickups);
		}

		if (floatAway != null) {
			StopCoroutine (floatAway);
		}
		Destroy (GetComponent<BoxCollider> ());
		tweenPosition.duration = 0.5f;
		tweenPosition.start = transform.position;
		tweenPosition.end = WidgetGold.GetPosition ();
		tweenPosition.Play ();

		StartCoroutine (FinishCollection ());
	}

	IEnumerator FinishCollection() {
		yield return new WaitForSeconds (tweenPosition.duration);
		GoldBank.AddGold (goldValue);
		Destroy(gameObject);
	}
}
