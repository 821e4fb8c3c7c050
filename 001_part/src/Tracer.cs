using System.Collections;
using UnityEngine;

/// <summary>
/// The streak a bullet leaves: stretched from the muzzle to the hit point, shown for a moment,
/// then removed.
/// </summary>
public class Tracer : MonoBehaviour {
	public float showSeconds = 0.1f;
	/// <summary>
	/// Marks the streak of a critical shot.
	/// </summary>
	public bool isCritical;

	public void SetCriticalTracer() {
		isCritical = true;
	}

	public void Shoot(Vector3 from, Vector3 to) {
		transform.position = from;
		transform.LookAt(to);
		transform.localScale = new Vector3(1, 1, Vector3.Distance(from, to));
		StartCoroutine(Remove());
	}

	IEnumerator Remove() {
		yield return new WaitForSeconds(showSeconds);
		Destroy(gameObject);
	}
}
