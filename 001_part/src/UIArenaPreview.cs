/*
 * Shows one arena thumbnail in the sliding strip of previews and moves its own state along Start,
 * Next, Current, Prev, End as the arena changes. SetState fills in the number and thumbnail, then
 * Refresh picks the border color, whether the button works and an animator trigger. Each next or
 * prev arena event shifts the state one step; stepping past either end unhooks the listeners and
 * destroys the object.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIArenaPreview : MonoBehaviour {

	public Text textArenaNumber;
	public Image imageThumbnail;
	public Button button;
	public Image imageBorder;
	public Color borderEnabledColor;
	public Color borderCurrentColor;
	public Color borderDisabledColor;
	private Animator animator;
	private PreviewState curState;

	public enum PreviewState {
		Start,
		Next,
		Current,
		Prev,
		End
	}

	private void Awake () {

		animator = GetComponent<Animator>();
		button.onClick.AddListener (OnClicked);
	}

	private void Start() {

		Arena.onNextArena.AddListener (OnNextArena);
		Arena.onPrevArena.AddListener (OnPrevArena);
	}

	private void OnClicked() {

		// Clicks only do something in Prev or Next, and Refresh leaves the button disabled in
		// every other state.
		if (curState == PreviewState.Prev) {

			Arena.RequestPrevArena ();
		} else if(curState == PreviewState.Next) {

			Arena.RequestNextArena ();
		}
	}

	// Apply the given information.
	public void SetState(int arenaNumber, Sprite spriteThumbnail, PreviewState state) {

		// "#,##0" adds thousands separators, so 1234 shows as "1,234".
		textArenaNumber.text = arenaNumber.ToString ("#,##0");
		imageThumbnail.sprite = spriteThumbnail;

		// Highlight boss levels.
		if (arenaNumber % 5 == 0) {
			textArenaNumber.color = Color.red;
		}

		curState = state;
		Refresh ();
	}

	private void Refresh() {

		// The button starts disabled on every refresh, and only the enabled Next and Prev branches
		// turn it back on.
		button.interactable = false;

		switch (curState) {

		case PreviewState.Current:
			imageBorder.color = borderCurrentColor;
			break;

		case PreviewState.Next:

			// Max arena.
			if (Arena.GetCurArenaIndex () + 1 > Arena.GetMaxArenaIndex ()) {
				imageBorder.color = borderDisabledColor;
			} else {

				imageBorder.color = borderEnabledColor;
				button.interactable = true;
			}

			break;

		case PreviewState.Prev:

			// Only allow quick shifting on boss arenas.
			if (Arena.IsBossArena()) {
				imageBorder.color = borderEnabledColor;
				button.interactable = true;
			} else {

				imageBorder.color = borderDisabledColor;
			}
			break;

		default:
			imageBorder.color = borderDisabledColor;
			break;
		}

		// Set the animation state.
		animator.SetTrigger (curState.ToString());
	}

	private void OnNextArena() {

		if (curState == PreviewState.End) {
			DoDestroy ();
		} else {

			// A next-arena event moves a preview one step from Start toward End.
			curState++;
			Refresh ();
		}
	}

	private void OnPrevArena() {

		if (curState == PreviewState.Start) {
			DoDestroy ();
		} else {

			curState--;
			Refresh ();
		}
	}

	private void DoDestroy() {

		Arena.onNextArena.RemoveListener (OnNextArena);
		Arena.onPrevArena.RemoveListener (OnPrevArena);

		Destroy (gameObject);
	}
}
