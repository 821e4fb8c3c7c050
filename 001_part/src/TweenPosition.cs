/*
 * Moves a transform's localPosition from start to end over duration seconds, either linearly or
 * through Easing.Ease. In PingPong mode each finished pass swaps start and end and starts another
 * pass, so it keeps going until the coroutine is stopped. Play restarts from start, stopping any
 * running pass; playOnStart makes Start call it.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Interpolates a transform between a start and end position.
/// </summary>
public class TweenPosition : MonoBehaviour {
    public float duration;
    public Vector3 start;
    public Vector3 end;
    public PlaybackMode playbackMode = PlaybackMode.Once;
    public Easing.EasingType easingType;
    public bool playOnStart = false;

    public enum PlaybackMode {
		Once,
		PingPong
	}

    private IEnumerator runningCoroutine;

    private void Start() {
        if (playOnStart) {
            Play();
        }
    }

    public void Play () {
        if (this == null) {
            return;
        }
        if (runningCoroutine != null) {
            this.StopCoroutine (runningCoroutine);
            runningCoroutine = null;
        }
        runningCoroutine = TweenCoroutine ();
        this.StartCoroutine (runningCoroutine);
    }

	IEnumerator TweenCoroutine () {
		float progress = 0;
		float startTime = Time.time;
		float endTime = startTime + duration;
		
        while (progress < 1) {
            // Linear uses the raw progress; any other type maps progress through Easing.Ease over
            // the range 0 to 1 before the lerp.
            if (easingType == Easing.EasingType.Linear) {
                transform.localPosition = Vector3.Lerp(start, end, progress);
            }
            else {
                transform.localPosition = Vector3.Lerp (start, end, Easing.Ease(easingType, 0, 1, progress));
            }
			yield return 0;
			// Elapsed-time progress: with duration 4 and 1 s gone, 1 - 3 / 4 = 0.25.
			progress = 1 - ((endTime - Time.time) / duration);
		}
		transform.localPosition = end;
		
		if (playbackMode == PlaybackMode.PingPong) {
			// The swap changes the public fields themselves, so after a PingPong pass a later Play
			// starts from the opposite end.
			var temp = start;
			start = end;
			end = temp;

            // runningCoroutine is updated to the new pass so that Play can still stop it.
            runningCoroutine = TweenCoroutine ();
			StartCoroutine (runningCoroutine);
        }
    }
}
