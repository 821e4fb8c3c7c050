/*
 * Fades a material's color from startColor to endColor over duration seconds in a coroutine. Play
 * restarts the fade from startColor, stopping one already running. useSharedMaterial writes to the
 * renderer's sharedMaterial, which other renderers using it also show, instead of the instance
 * from material.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Interpolates a material between startColor and endColor.
/// </summary>
public class TweenColor : MonoBehaviour {
    public float duration;
    public Color startColor;
    public Color endColor;
    public bool useSharedMaterial;

    private Renderer r;
    private IEnumerator runningCoroutine;
	
    public void Play() {
        // Unity's overloaded equality makes a destroyed component compare equal to null, so Play
        // on a destroyed object does nothing.
        if (this == null) {
            return;
        }
        if (r == null) { r = GetComponent<Renderer>(); }
        if (runningCoroutine != null) {
            this.StopCoroutine(runningCoroutine);
            runningCoroutine = null;
        }
        runningCoroutine = TweenCoroutine (useSharedMaterial ? r.sharedMaterial : r.material);
        this.StartCoroutine (runningCoroutine);
	}
	
	private IEnumerator TweenCoroutine (Material m) {
		float progress = 0;
		float startTime = Time.time;
		float endTime = startTime + duration;
		
		while (progress < 1) {
			m.color = Color.Lerp (startColor, endColor, progress);
			yield return 0;
			// Progress comes from elapsed time: with duration 2 and 0.5 s gone, progress = 1 - 1.5
			// / 2 = 0.25.
			progress = 1 - ((endTime - Time.time) / duration);
		}
        // The last frame usually overshoots 1, so the color is snapped to endColor.
        m.color = endColor;
    }
	
}
