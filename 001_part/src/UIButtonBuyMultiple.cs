/*
 * Cycles the shared buy-quantity mode on each click, saves it in PlayerPrefs under "BuyMode" and
 * fires onBuyMultipleChanged so listeners can recompute. Other code reads the mode through the
 * static instance, so Awake must run before GetBuyMode.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class UIButtonBuyMultiple : MonoBehaviour, IPointerClickHandler {

	public enum BuyMode {
		Single,
		Upgrade,
		Promotion,
		Max,
		Total
	}

	public class BuyMultipleEvent : UnityEvent { }
	/// <summary>
	/// Both arrays are indexed by the enum value, so their order must match Single, Upgrade,
	/// Promotion, Max, and Total only gives the count.
	/// </summary>
	private static string[] LABELS = new string[] { "x1", "xU", "xP", "Max" };
	private static string[] HINTS = new string[] { "Buy One", "Until Upgrade", "Until Promotion", "Buy Max" };

	private BuyMode buyMode;
	public Text textLabel;
	public Text textHint;

	public static BuyMultipleEvent onBuyMultipleChanged = null;
	public Heroes heroes;

	private static UIButtonBuyMultiple instance;
	public static BuyMode GetBuyMode() {
		return instance.buyMode;
	}

	private void Awake() {
		instance = this;

		buyMode = (BuyMode)PlayerPrefs.GetInt("BuyMode", 0);
		onBuyMultipleChanged = new BuyMultipleEvent();
	}

	private void Start() {
		Refresh ();
	}

	public void OnPointerClick(PointerEventData eventData) {
		
		// Wraps with modulo 4, so Max (3) + 1 comes back to Single (0).
		buyMode = (BuyMode)(((int)buyMode+1)%(int)BuyMode.Total);
		PlayerPrefs.SetInt("BuyMode", (int)buyMode);

		Refresh ();
		onBuyMultipleChanged.Invoke ();
	}

	private void Refresh() {
		
		textLabel.text = LABELS[(int)buyMode];
		textHint.text = HINTS[(int)buyMode];
	}
}
