using System.Collections;
using UnityEngine;

/// <summary>
/// A dropped time cube. Like Gold it floats away, gets a collider after a short delay so hovering
/// collects it, and collects itself after a while; collecting adds its value to the reward the
/// next time warp pays.
/// </summary>
public class TimeCube : MonoBehaviour {
	public ulong timeCubeValue;
	public AudioClip audioTimeCubePickup;

	private bool isCollected;

	IEnumerator Start() {
		StartCoroutine(FloatAway());

		yield return new WaitForSeconds(0.25f);

		BoxCollider collider = gameObject.AddComponent<BoxCollider>();
		collider.size *= 10;

		yield return new WaitForSeconds(3);
		Collect(false);
	}

	IEnumerator FloatAway() {
		float speed = 2;
		while (speed > 0) {
			transform.position += transform.forward * speed * Time.deltaTime;
			speed -= Time.deltaTime * 2;
			yield return 0;
		}
	}

	/// <summary>
	/// Repeat calls, such as hovering on every frame, are ignored.
	/// </summary>
	public void Collect(bool withAudio) {
		if (isCollected) {
			return;
		}
		isCollected = true;

		if (withAudio) {
			OneShotAudio.Play(audioTimeCubePickup, transform.position, 0.15f, OneShotAudio.AudioQueue.Pickups);
		}

		NewGamePlus.AddTimeCubesReward(timeCubeValue);
		Destroy(gameObject);
	}
}
