/*
 * Rotates a transform's localRotation from the Euler angles in start to those in end over duration
 * seconds. Play restarts the rotation, stopping one already running.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Interpolates a transform's rotation between a start and end value.
/// </summary>
public class TweenRotation : MonoBehaviour {
    public float duration;
    public Vector3 start;
    public Vector3 end;

    private IEnumerator runningCoroutine;
	
    public void Play() {
        if (this == null) {
            return;
        }
        if (runningCoroutine != null) {
            this.StopCoroutine(runningCoroutine);
            runningCoroutine = null;
        }
        runningCoroutine = TweenCoroutine();
        this.StartCoroutine(runningCoroutine);
    }

	private IEnumerator TweenCoroutine () {
		float progress = 0;
		float startTime = Time.time;
		float endTime = startTime + duration;
		
		while (progress < 1) {
			// LerpAngle on each axis takes the shorter way round, so going from 350 to 10 degrees
			// passes through 0 rather than through 180.
			transform.localRotation = Quaternion.Euler (
                Mathf.LerpAngle (start.x, end.x, progress),
				Mathf.LerpAngle (start.y, end.y, progress),
				Mathf.LerpAngle (start.z, end.z, progress));
			yield return 0;
			// Elapsed-time progress: with duration 2 and 1 s gone, 1 - 1 / 2 = 0.5.
			progress = 1 - ((endTime - Time.time) / duration);
		}
        // Snaps to end because the last frame usually overshoots.
        transform.localRotation = Quaternion.Euler(end);
    }
}
