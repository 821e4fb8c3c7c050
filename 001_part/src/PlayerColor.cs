/*
 * Recolors whatever Renderer, UI Graphic or legacy ParticleRenderer sits on this object to the hue
 * of the nearest PlayerColorRoot among its parents, keeping each color's saturation and
 * brightness. It runs on Start and whenever RefreshColor is called again; with no root above it
 * nothing changes.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.UI;

public class PlayerColor : MonoBehaviour
{
	//////////////////////////////////////////////////////
	// INTERNAL
	//////////////////////////////////////////////////////
	int playerHue;

	void Start ()
	{
		RefreshColor();
	}

	public void RefreshColor ()
	{
		PlayerColorRoot playerColorRoot = PBUtils.GetComponentInParents<PlayerColorRoot> (transform);
		if (playerColorRoot == null) {
			return;
		}

		playerHue = playerColorRoot.playerHue;

		RefreshMaterial ();
		RefreshGraphic ();
		RefreshParticleLegacy ();
	}

	void RefreshParticleLegacy ()
	{
		ParticleRenderer particleRend = GetComponent<ParticleRenderer> ();

		if (particleRend == null) {
			return;
		}

		HSBColor hsbColor = new HSBColor (GetComponent<Renderer> ().material.color);

		// Hue is stored in degrees but HSBColor takes 0 to 1: the default 215 becomes about 0.597.
		hsbColor.h = (playerHue / 360.0f);

		particleRend.material.color = hsbColor.ToColor ();
	}

	void RefreshMaterial ()
	{
		if (gameObject.GetComponent<Renderer> () == null) {
			return;
		}

		// Reading .material gives this renderer its own material instance, so a shared material is
		// not recolored for every object.
		HSBColor hsbColor = new HSBColor (GetComponent<Renderer> ().material.color);

		hsbColor.h = (playerHue / 360.0f);

		GetComponent<Renderer> ().material.color = hsbColor.ToColor ();
	}

	void RefreshGraphic ()
	{
		Graphic graphic = GetComponent<Graphic> ();

		if (graphic == null) {
			return;
		}

		HSBColor hsbColor = new HSBColor (graphic.color);

		hsbColor.h = (playerHue / 360.0f);

		graphic.color = hsbColor.ToColor ();
	}
}
