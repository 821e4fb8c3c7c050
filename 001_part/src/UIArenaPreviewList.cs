/*
 * Builds the strip of arena previews around the current arena and adds a new preview at the far
 * edge when the arena changes. Start clones up to five previews from an inactive template, two
 * before and two after the current arena. After that the previews shift their own states on arena
 * events, and this list only supplies the new edge preview.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIArenaPreviewList : MonoBehaviour {

	public GameObject arenaPreviewTemplate;
	public ArenaBackground arenaBackground;

	private void Start () {

		// Create prev previews.
		if (Arena.GetCurArenaIndex () > 2) {
			// Arena 3 or higher gets an End preview two back, and the Prev preview below needs
			// arena 2 or higher, so arena 1 shows no earlier previews.
			CreateArenaPreview (Arena.GetCurArenaIndex () - 2, UIArenaPreview.PreviewState.End);
		}

		if (Arena.GetCurArenaIndex () > 1) {
			CreateArenaPreview (Arena.GetCurArenaIndex () - 1, UIArenaPreview.PreviewState.Prev);
		}

		// Create current previews.
		CreateArenaPreview (Arena.GetCurArenaIndex (), UIArenaPreview.PreviewState.Current);

		// Create next previews.
		CreateArenaPreview (Arena.GetCurArenaIndex () + 1, UIArenaPreview.PreviewState.Next);
		CreateArenaPreview (Arena.GetCurArenaIndex () + 2, UIArenaPreview.PreviewState.Start);

		// Bind.
		Arena.onNextArena.AddListener (OnNextArena);
		Arena.onPrevArena.AddListener (OnPrevArena);
	}

	// Create the arena preview.
	private void CreateArenaPreview (int arenaNumber, UIArenaPreview.PreviewState state) {

		// The template is switched on only while it is cloned, so the copy starts active, and it
		// is switched off again at the end.
		arenaPreviewTemplate.SetActive (true);
		GameObject arenaPreviewGO = Instantiate (arenaPreviewTemplate);
		arenaPreviewGO.transform.SetParent (arenaPreviewTemplate.transform.parent, false);

		// Each background covers ten arenas: arenas 1–10 give 0 and 11–20 give 1. The modulo then
		// wraps, so with 3 backgrounds arena 35 gives 3 % 3 = 0.
		int bgNumber = Mathf.FloorToInt ((arenaNumber - 1) / 10f);

		bgNumber %= arenaBackground.arenaInfos.Length;

		ArenaBackground.ArenaInfo arenaInfo = arenaBackground.arenaInfos [bgNumber];

		UIArenaPreview uiPreview = arenaPreviewGO.GetComponent<UIArenaPreview> ();
		uiPreview.SetState (arenaNumber, arenaInfo.thumbnail, state);
		
		arenaPreviewTemplate.SetActive (false);
	}

	private void OnNextArena() {

		// Adds a Start preview two ahead of the new current arena, which fills the place left by
		// the preview that moved toward Current.
		CreateArenaPreview (Arena.GetCurArenaIndex () + 2, UIArenaPreview.PreviewState.Start);
	}

	private void OnPrevArena() {

		int prevPrevIndex = Arena.GetCurArenaIndex () - 2;

		// No preview is made below arena 1, which matches the checks in Start.
		if (prevPrevIndex < 1) {
			return;
		}

		CreateArenaPreview (prevPrevIndex, UIArenaPreview.PreviewState.End);
	}
}
