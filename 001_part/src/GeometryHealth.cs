/*
 * Recolours a mesh's vertices and moves the top of its health bar so the mesh itself shows health.
 */
using UnityEngine;

public class GeometryHealth : MonoBehaviour {

	public Color bodyColor;
	public Color healthIndicatorColor;

	Mesh m;
	void Awake () {
		MeshFilter mf = GetComponent<MeshFilter>();
		m = mf.mesh;
		SetupBodyColor ();
	}

	public void SetupBodyColor() {
		Color[] colors = new Color[m.vertexCount];
		for (int i = 0; i<m.vertexCount; i++) {
			// The first 8 vertices take the indicator colour, the next 8 the body colour, and the
			// rest are transparent black.
			if (i < 8) {
				colors [i] = healthIndicatorColor;
			}
			else if (i < 16) {
				colors [i] = bodyColor;
			}
			else {
				colors [i] = new Color (0, 0, 0, 0);
			}
		}
		m.colors = colors;
	}

	public void SetHealthNormalized(float healthNormalized) {
		// recalculate in the range -0.4 -> 0.4
		healthNormalized -= 0.5f;
		healthNormalized *= 0.8f;

		Vector3[] vert = m.vertices;
		vert [4].y = healthNormalized;
		vert [5].y = healthNormalized;
		vert [6].y = healthNormalized;
		vert [7].y = healthNormalized;

		vert [12].y = healthNormalized;
		vert [13].y = healthNormalized;
		vert [14].y = healthNormalized;
		vert [15].y = healthNormalized;
		m.vertices = vert;
	}
}
