/*
 * Holds a hue in degrees, 215 by default, that PlayerColor components read from their nearest
 * ancestor.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class PlayerColorRoot : MonoBehaviour
{
	//////////////////////////////////////////////////////
	// MEMBERS
	//////////////////////////////////////////////////////
	public int playerHue = 215;
}
