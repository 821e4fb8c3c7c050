/*
 * Plays award effects for four tiers from static calls: each emits one particle from that tier's
 * particle system, and the bronze and gold tiers also play a sound. All calls go through the
 * instance set in Awake.
 */
using UnityEngine;

public class AwardFireworks : MonoBehaviour {

	public ParticleSystem fireworksBronze;
	public ParticleSystem fireworksSilver;
	public ParticleSystem fireworksGold;
	public ParticleSystem fireworksDiamond;
	
	public AudioSource audioBronze;
	public AudioSource audioGold;
	
	static private AwardFireworks instance;
	
	private void Awake()
	{
		instance = this;
	}

	static public void FireworkBronze()
	{
		// Silver and diamond have no audio source field, so only bronze and gold make a sound.
		instance.audioBronze.Play();
		instance.fireworksBronze.Emit( 1 );
	}

	static public void FireworkSilver()
	{
		instance.fireworksSilver.Emit( 1 );
	}

	static public void FireworkGold()
	{
		instance.audioGold.Play();
		instance.fireworksGold.Emit( 1 );
	}

	static public void FireworkDiamond()
	{
		instance.fireworksDiamond.Emit( 1 );
	}
}
