/*
 * Shows one artifact's shop entry and keeps it in step with artifact changes and the time cube
 * balance. Start finds the artifact by type, keeps the description as a format template and binds
 * the buy button and change events. Refresh then rewrites the cost, level and next effect, sets
 * whether the button works and fires an animator trigger. Hovering shows the hint, and a click
 * toggles it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIArtifact : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler {

	public Artifact.ArtifactType artifactType;
	public Text textUpgradeCost;
	public Text textDescription;
	public Text textLevel;
	public Text textEffect;
	public GameObject hintGO;
	public Button mobileBuyButton;

	/// <summary>
	/// Shared by every UIArtifact, so opening a hint by click closes a hint that was clicked open
	/// on another entry.
	/// </summary>
	private static GameObject activeHintGO = null;

	private Artifact artifact;
	private Button button;
	private Animator animator;
	/// <summary>
	/// Holds the description with a {0} placeholder. The shown text is overwritten on every
	/// refresh, so Start must capture the template before the first Refresh.
	/// </summary>
	private string rawDescriptionText = string.Empty;

	public void Start() {

		artifact = Artifacts.GetArtifact (artifactType);
		button = GetComponent<Button> ();
		animator = GetComponent<Animator> ();
		rawDescriptionText = textDescription.text;
		mobileBuyButton.gameObject.SetActive (false);

		// Bind events.
		button.onClick.AddListener (OnClickBuy);
		artifact.onArtifactChanged.AddListener (OnArtifactChanged);
		NewGamePlus.onTimeCubesChanged.AddListener (OnTimeCubesChanged);
		Refresh ();
	}

	private void OnArtifactChanged() {
		Refresh ();
	}

	private void OnTimeCubesChanged() {
		Refresh ();
	}

	/// <summary>
	/// OnEnable can run before Start has set artifact, and Refresh then returns early. It also
	/// closes any clicked-open hint when the panel appears again.
	/// </summary>
	private void OnEnable() {
		Refresh ();

		if (activeHintGO != null) {

			activeHintGO.SetActive (false);
			activeHintGO = null;
		}
	}

	private void Refresh() {

		if (artifact == null) {
			return;
		}

		// Dont refresh if not visible.
		if (!gameObject.activeInHierarchy) {
			return;
		}

		// Basic data.
		textUpgradeCost.text = artifact.GetUpgradeCost ().ToString("#,##0");
		textDescription.text = string.Format(rawDescriptionText, artifact.GetEffectString ());

		// Level data.
		if(artifact.GetMaxLevel() == 0) {
			textLevel.text = string.Format ("LVL {0}", artifact.GetLevel().ToString("#,##0"));
		} else {
			textLevel.text = string.Format ("{0} of {1}", artifact.GetLevel ().ToString ("#,##0"), artifact.GetMaxLevel ().ToString ("#,##0"));
		}

		// Effects.
		if(artifact.IsMaxUpgraded()) {
			textEffect.text = string.Empty;
		} else {
			textEffect.text = string.Format ("Next:\n{0}", artifact.GetEffectString (artifact.GetLevel () + 1));
		}

		// Disable button.
		button.interactable = false;

		// Locked.
		if(artifact.IsLocked()) {
			animator.SetTrigger ("Locked");
			return;
		}

		// Max upgraded.
		if(artifact.IsMaxUpgraded()) {

			animator.SetTrigger ("MaxedOut");
			textUpgradeCost.text = "FULL";
			return;
		}

		if(NewGamePlus.CanAfford(artifact.GetUpgradeCost())) {
			
			// Level 0 picks the "Unpurchased" triggers, which separate a first buy from an
			// upgrade.
			if (artifact.GetLevel () == 0) {
				animator.SetTrigger ("UnpurchasedCanAfford");
			} else {
				animator.SetTrigger ("CanAfford");
			}
			
			button.interactable = true;
		} else {
			
			if (artifact.GetLevel () == 0) {
				animator.SetTrigger ("UnpurchasedCanNotAfford");
			} else {
				animator.SetTrigger ("CanNotAfford");
			}
		}
	}

	private void OnClickBuy() {
		
		artifact.BuyUpgrade ();
	}

	public void OnPointerClick(PointerEventData eventData) {

		// Clicking the entry whose hint is open just closes it; clicking another entry closes the
		// old hint and opens this one.
		if (activeHintGO) {
			
			activeHintGO.SetActive (false);
			
			if (activeHintGO == hintGO) {
				
				activeHintGO = null;
				return;
			}
		}

		activeHintGO = hintGO;
		activeHintGO.SetActive (true);
	}

	public void OnPointerEnter(PointerEventData eventData) {
		
		hintGO.SetActive (true);
	}

	public void OnPointerExit(PointerEventData eventData) {
		
		hintGO.SetActive (false);
	}
}
