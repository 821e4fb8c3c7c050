/*
 * Hides every layer from the attached camera for its first frame by zeroing the culling mask, then
 * shows all layers again with -1.
 */
using System.Collections;
using UnityEngine;

public class MainCamera : MonoBehaviour
{
	Camera mainCam;

	//////////////////////////////////////////////////////
	// INTERNAL
	//////////////////////////////////////////////////////
	IEnumerator Start ()
	{
		mainCam = GetComponent<Camera> ();
		mainCam.cullingMask = 0;

		yield return 0;

		mainCam.cullingMask = -1;
	}
}
