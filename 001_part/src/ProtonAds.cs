using UnityEngine;

/// <summary>
/// Offers a rewarded ad for the rainbow ball through the yes/no pop-up.
/// </summary>
public static class ProtonAds {

	/// <summary>
	/// Returns false, calling nothing, when no ad is available. Otherwise asks first: yes shows the
	/// ad, which calls onComplete when watched; no calls onSkipped. The pop-up is found while
	/// active, so UIPopUpYesNo must sit on an active object.
	/// </summary>
	public static bool OfferTimeCubeAd(System.Action onComplete, System.Action onSkipped, int timeCubeCount, double adGold, double plainGold) {

		if (!AdColonyHelper.IsAdAvailable ()) {

			return false;
		}

		string message = timeCubeCount == 0
			? string.Format ("Watch an ad to receive {0} gold?\n\n<color=#ff7b00>Otherwise you receive {1} gold.</color>", ClickerUtils.FormatValue (adGold), ClickerUtils.FormatValue (plainGold))
			: string.Format ("Watch an ad to receive {0} Time Cubes?\n\n<color=#ff7b00>You receive {1} gold either way.</color>", timeCubeCount, ClickerUtils.FormatValue (plainGold));

		// The ball pays plain gold when the ad is declined or does not start.
		Object.FindObjectOfType<UIPopUpYesNo> ().Show (message, (bool yesClicked) => {

			if (!yesClicked || !AdColonyHelper.ShowAd (onComplete)) {

				onSkipped ();
			}
		});

		return true;
	}
}
