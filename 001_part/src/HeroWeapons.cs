/*
 * Holds weapon display data from the Inspector; GetWeapon indexes the weapons array by WeaponType
 * value, so array order must follow the enum.
 */
using UnityEngine;

public class HeroWeapons : MonoBehaviour {
	public enum WeaponType{
		Pistol = 0,
		FlakCannon = 1,
		SpreadRifle = 2,
		RocketLauncher = 3,
		ParticleBall = 4
	}

	[System.Serializable]
	public class Weapon{
		public WeaponType weaponType;
		public Color color;
		public Sprite sprite;
		public string description;
		public Sprite weaponSprite;
	}

	public Weapon[] weapons;

	public Weapon GetWeapon(WeaponType weaponType){
		return weapons[(int)weaponType];
	}
}
