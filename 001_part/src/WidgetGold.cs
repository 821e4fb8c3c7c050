using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The gold counter on the HUD. Its transform.position is its point on the screen, in pixels, as
/// for a screen-space canvas.
/// </summary>
public class WidgetGold : MonoBehaviour {
	public Text textGold;

	private static WidgetGold instance;

	void Awake() {
		instance = this;
	}

	/// <summary>
	/// Every frame, as a HUD counter does: a load and the number notation change the shown gold
	/// without raising GoldBank.onGoldChanged.
	/// </summary>
	void Update() {
		textGold.text = ClickerUtils.FormatValue(GoldBank.TotalGold());
	}

	/// <summary>
	/// The world point, 3 units in front of the camera, that shows under the counter: coins fly
	/// there.
	/// </summary>
	public static Vector3 GetPosition() {
		Ray ray = Camera.main.ScreenPointToRay(instance.transform.position);
		return ray.origin + ray.direction * 3;
	}
}
