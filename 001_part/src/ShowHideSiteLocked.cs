/*
 * On Start, shows this object only when BrandManager.IsLite matches showIfSiteIsLocked.
 */
using UnityEngine;

public class ShowHideSiteLocked : MonoBehaviour
{
	public bool showIfSiteIsLocked = true;

	void Start ()
	{
		if (showIfSiteIsLocked) {
			gameObject.SetActive (BrandManager.IsLite ());
		} else {
			gameObject.SetActive (!BrandManager.IsLite ());
		}
	}
}
