/*
 * Represents one enemy box: its health, colour type and weapon-targeting flags, turning incoming
 * damage into either death or a health bar update. SetMaxHP is called after spawning to set
 * health, type, colour and shader; damage then arrives through ApplyClickDamage, which layers on
 * the artifact multipliers, or directly through ApplyDamage. When health reaches zero the OnDeath
 * callback runs, rewards are spawned, and the game object is destroyed.
 */
using UnityEngine;
using System;

/// <summary>
/// An enemy logic and presentation box.
/// </summary>
public class BoxEnemy : MonoBehaviour {
	
	// Allow enemy customization in editor.
	public const int RED = 0;
	public const int WHITE = 1;
	public const int YELLOW = 2;
	public const int RAINBOW = 3;
	public const int TIME_CUBE = 4;
	/// <summary>
	/// Indexed by enemyType in SetMaxHP, so it needs an entry for every type constant up to
	/// TIME_CUBE (4).
	/// </summary>
	public Color[] enemyColors;
	public GameObject goldPrefab;
	public GameObject timeCubePrefab;
	public Shader rainbowShader;
	public Shader timeCubeShader;
	
	public int enemyType;
	
	// Box requires a health bar to present its health to the player.
	private GeometryHealth geometryHealth;
	
	// Handle death.
	public delegate void OnDeathHandler(BoxEnemy target );
    /// <summary>
    /// Runs once, just before rewards spawn and the object is destroyed.
    /// </summary>
    public OnDeathHandler OnDeath;
	
	// Box statistics.
	private double maxHealth = 100;
	private double health = 100;
	public int targetCount;
	/// <summary>
	/// Bit field with one bit per HeroWeapons.WeaponType; a set bit means that weapon is currently
	/// targeting this box.
	/// </summary>
	private int targetMask;
	
	private TweenColor tc;
	
	/// <summary>
	/// Time before which FlashOutline ignores further calls.
	/// </summary>
	private float nextAllowdFlashTime;

	/// <summary>
	/// Number of time cubes spawned on death; it is used only when enemyType is TIME_CUBE.
	/// </summary>
	public int timeCubeCount;

	private void Awake()
	{
		geometryHealth = GetComponent<GeometryHealth>();
		
		tc = GetComponent<TweenColor>();
	}

	private void Start()
	{
		Refresh();
	}
	
	public void AddTargedted(HeroWeapons.WeaponType weponType)
	{
		// Sets the weapon's bit; setting it twice has no extra effect, and RemoveTargedted clears
		// it.
		targetMask |= (1 << (int)weponType);
	}
	public void RemoveTargedted(HeroWeapons.WeaponType weponType)
	{
		targetMask &= ~(1 << (int)weponType);
	}
	
	public bool IsAlive()
	{
		return health > 0;
	}
	
	public void ApplyClickDamage( double damage )
	{
		if(!IsAlive())
		{
			return;
		}
		
		bool played = false;
		
		// Apply targeted multipliers.
		if( targetMask > 0 )
		{
			// Any targeting bit applies the general factor, e.g. damage 10 with a factor of 1.5
			// becomes 15.
			damage *= Artifacts.GetTargetedMultiplier();
		}
		// A per-weapon factor applies only when it exceeds 1 and that weapon's bit is set, so 15
		// with a pistol factor of 2 becomes 30; several weapons can stack.
		if( Artifacts.GetTargetedMultiplierPistol() > 1 && ( targetMask & ( 1 << (int)HeroWeapons.WeaponType.Pistol ) ) > 0 )
		{
			damage *= Artifacts.GetTargetedMultiplierPistol();
			played = true;
		}
		if( Artifacts.GetTargetedMultiplierFlak() > 1  && ( targetMask & ( 1 << (int)HeroWeapons.WeaponType.FlakCannon ) ) > 0 )
		{
			damage *= Artifacts.GetTargetedMultiplierFlak();
			played = true;
		}
		if( Artifacts.GetTargetedMultiplierSpread() > 1  && ( targetMask & ( 1 << (int)HeroWeapons.WeaponType.SpreadRifle ) ) > 0 )
		{
			damage *= Artifacts.GetTargetedMultiplierSpread();
			played = true;
		}
		if( Artifacts.GetTargetedMultiplierRocket() > 1  && ( targetMask & ( 1 << (int)HeroWeapons.WeaponType.RocketLauncher ) ) > 0 )
		{
			damage *= Artifacts.GetTargetedMultiplierRocket();
			played = true;
		}
		if( Artifacts.GetTargetedMultiplierParticle() > 1  && ( targetMask & ( 1 << (int)HeroWeapons.WeaponType.ParticleBall ) ) > 0 )
		{
			damage *= Artifacts.GetTargetedMultiplierParticle();
			played = true;
		}
		
		// Sparks appear only when a per-weapon factor applied, not for the general factor alone.
		if( played )
		{
			VirtualPS.TargetedSparks( transform.position );
		}
		
		// Multiply by click multiplier.
		switch( enemyType )
		{
			// Rainbow enemies use the red click multiplier; TIME_CUBE matches no case, so its
			// damage is left unchanged here.
			case ( RED ):
			case ( RAINBOW ):
				damage *= Artifacts.GetClickMultiplierRed();
				break;
			case ( WHITE ):
				damage *= Artifacts.GetClickMultiplierWhite();
				break;
			case( YELLOW ):
				damage *= Artifacts.GetClickMultiplierYellow();
				break;
		}

		ApplyDamage( damage );
	}

	public void ApplyDamage( double damage )
	{
		if(!IsAlive())
		{
			return;
		}

		// Health can go negative; any value at or below zero counts as death.
		health -= damage;

		if(health <= 0)
		{
			if( OnDeath != null )
			{
				// Called before the object is destroyed, so handlers can still read this box.
				OnDeath(this);
			}
		
			SpawnGold();
			VirtualPS.SmallExplosion(transform.position);
			Destroy(gameObject);
		}
        else
		{
			Refresh();
		}
	}
	
	private void SpawnGold()
	{
		// The base reward scales with max health, e.g. 150 HP gives 10 before the multipliers
		// below.
		double goldReward = maxHealth / 15;

		if(ActiveAbilities.IsAbilityActive(ActiveAbilities.AbilityType.GoldRush))
		{
			goldReward *= Artifacts.GetGoldRushMultiplier();
		}
		goldReward *= Heroes.GetGoldFindMultiplier();
		goldReward *= Artifacts.GetGoldFindMultiplier();
		// Per-colour factor from Artifacts; it is 1 for TIME_CUBE.
		goldReward *= Artifacts.GetGoldFindMultiplier(enemyType);

        if( enemyType == RAINBOW )
		{
			// A rainbow enemy drops 10 pieces, each worth ten times the reward rounded up, so a
			// reward of 10 gives 10 pieces of 100.
			for( int i = 0; i < 10; ++i )
			{
				GameObject goldObj = Instantiate( goldPrefab, transform.position, transform.rotation ) as GameObject;
				goldObj.transform.rotation = Quaternion.LookRotation( UnityEngine.Random.onUnitSphere );
				goldObj.GetComponent<Gold>().goldValue = System.Math.Ceiling( goldReward * 10 );
			}
		}
		else if( enemyType == TIME_CUBE )
		{
			// Time cubes drop timeCubeCount pieces worth 1 each; the gold multipliers above do not
			// change them.
			for( int i = 0; i < timeCubeCount; ++i )
			{
				GameObject timeCubeObj = Instantiate( timeCubePrefab, transform.position, transform.rotation ) as GameObject;
				timeCubeObj.transform.LookAt(Camera.main.transform);
				timeCubeObj.transform.rotation = Quaternion.Slerp( timeCubeObj.transform.rotation, Quaternion.LookRotation( UnityEngine.Random.onUnitSphere ), 0.1f );
				timeCubeObj.GetComponent<TimeCube>().timeCubeValue = 1;
			}
		}
		else
		{
			GameObject goldObj = Instantiate( goldPrefab, transform.position, transform.rotation ) as GameObject;
			goldObj.transform.rotation = Quaternion.LookRotation( UnityEngine.Random.onUnitSphere );
			// The reward is rounded up, so 6.2 becomes 7.
			goldObj.GetComponent<Gold>().goldValue = System.Math.Ceiling( goldReward );
		}
	}

	private void Refresh()
	{
		// The health bar takes a fraction, e.g. 25 of 100 HP gives 0.25.
		geometryHealth.SetHealthNormalized((float)(health / maxHealth));
	}

	public void SetMaxHP( double enemyHP, int enemyType )
	{
		// Restores full health, so calling this on a damaged box heals it.
		maxHealth = enemyHP;
		health = enemyHP;
		
		this.enemyType = enemyType;
		
		// enemyType indexes enemyColors directly.
		geometryHealth.bodyColor = enemyColors[enemyType];
		geometryHealth.SetupBodyColor();
		
		if( enemyType == RAINBOW )
		{
			GetComponent<Renderer>().material.shader = rainbowShader;
		}
		else if( enemyType == TIME_CUBE )
		{
			GetComponent<Renderer>().material.shader = timeCubeShader;
		}
	}

	public double GetHP()
	{
		return health;
	}
	
	public void Outline( Color c)
	{
		tc.startColor = c;
		tc.endColor = c;
		tc.duration = 0;
		tc.Play();
	}
	
	public void FlashOutline( Color c)
	{
		// Throttles flashes to one per 0.2 seconds; earlier calls are dropped.
		if( nextAllowdFlashTime > Time.time )
		{
			return;	
		}
		
		nextAllowdFlashTime = Time.time + 0.2f;
		
		tc.startColor = c;
		tc.duration = 0.2f;
		tc.Play();
	}
}
