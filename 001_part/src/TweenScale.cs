/*
 * Scales a transform's localScale from start to end over duration seconds, either linearly or
 * through Easing.Ease. In PingPong mode each finished pass swaps start and end and begins again,
 * looping until stopped. Play restarts from start and stops any running pass; playOnStart makes
 * Start call it.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Interpolates a transform's scale between a start and end value.
/// </summary>
public class TweenScale : MonoBehaviour {

	public float duration;
	public Vector3 start;
	public Vector3 end;
	public PlaybackMode playbackMode = PlaybackMode.Once;
    public Easing.EasingType easingType;
    public bool playOnStart = false;

    public enum PlaybackMode {
		Once,
		PingPong,
	}

    private IEnumerator runningCoroutine;

    private void Start() {
        if (playOnStart) {
            Play();
        }
    }

    public void Play() {
        if (this == null) { return; }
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
			// Linear lerps on raw progress; any other type eases progress over 0 to 1 first.
			if (easingType == global::Easing.EasingType.Linear) {
                transform.localScale = Vector3.Lerp (start, end, progress);
            }
            else {
                transform.localScale = Vector3.Lerp(start, end, Easing.Ease(easingType, 0, 1, progress));
            }
			yield return 0;
			// Elapsed-time progress: with duration 0.5 and 0.25 s gone, 1 - 0.25 / 0.5 = 0.5.
			progress = 1 - ((endTime - Time.time) / duration);
		}
		transform.localScale = end;

        if (playbackMode == PlaybackMode.PingPong) {
            // The swap changes the public fields, so after a PingPong pass a later Play starts
            // from the opposite end.
            Vector3 temp = start;
            start = end;
            end = temp;

            // The new pass is stored so that Play can still stop it.
            runningCoroutine = TweenCoroutine();
            StartCoroutine(runningCoroutine);
        }
    }
}
