/*
 * Drives the player's pistol each frame. The crosshair follows the mouse, the gun pivot turns
 * toward the aim ray, and a click or the automatic-fire ability calls Shoot. Any Gold or TimeCube
 * under the cursor is collected just by hovering. Shoot rolls one critical result and one damage
 * value, then SpawnBullet casts one ray per bullet and ProcessHit damages the enemy or triggers
 * the rainbow ball, while a tracer is drawn from the fire spot to the hit point. After Start,
 * changes to the settings toggles switch between the custom crosshair and the system cursor and
 * mirror the weapon for left-handed play.
 */
using UnityEngine;
using UnityEngine.Events;

public class ClickerPistol : MonoBehaviour {

	public Tracer tracerPrafab;
	public Transform firespot;
	public RectTransform validShootArea;
	public Transform gunPivot;
	public TweenColor pistolCriticalTween;
	public Animator pistolAnimator;

	public RectTransform crosshairT;
	public TweenScale crosshairTweenScale1;

	private float maxDist = 100;
	private float nextFireTime = 0;

	public Stats stats;
	private Stats.Stat totalClicks;
	private Stats.Stat totalCriticalStrikes;

	public class ClickerPistolEvent : UnityEvent {}
	/// <summary>
	/// Created anew in Awake, so listeners must subscribe after this component's Awake has run; it
	/// fires once per critical Shoot.
	/// </summary>
	static public ClickerPistolEvent onCriticalHit = null;


	private Vector2 lastTouchPosition = Vector2.zero;

	private Vector3 _crosshairPosition = Vector3.zero;
	Vector3 crosshairPosition {
		get {
			return _crosshairPosition;
		}
		// Skips unchanged values so the UI anchor is written only when the aim moves; depth is
		// zeroed because the value is used as a screen point.
		set {
			if (value == _crosshairPosition) {
				return;
			}
			_crosshairPosition = value;
			_crosshairPosition.z = 0;

			// crosshair visuals
			crosshairT.anchoredPosition = _crosshairPosition;
		}
	}

	private AudioSource audioSource;

	void Awake() {
		onCriticalHit = new ClickerPistolEvent ();
		totalClicks = stats.GetStat ("Total Clicks");
		totalCriticalStrikes = stats.GetStat ("Total Critical Strikes");
		audioSource = GetComponent<AudioSource> ();

		if (Application.platform == RuntimePlatform.Android) {
			crosshairPosition = new Vector3 (Screen.width / 2, Screen.height / 2, 0);
		}
	}

	void Start() {
		RefreshCrosshairVisibility ();
		RefreshWeaponHandPosition ();
		Settings.onToggleChanged.AddListener (OnSettingsToggleChanged);
	}

	void OnSettingsToggleChanged(Settings.Setting_Toggle settingToggle, bool isEnabled) {
		if (settingToggle == Settings.Setting_Toggle.CustomCrosshair) {
			RefreshCrosshairVisibility ();
		}
		else if (settingToggle == Settings.Setting_Toggle.LeftHandedWeapon) {
			RefreshWeaponHandPosition ();
		}
	}

	void RefreshCrosshairVisibility() {
		// crosshair
		var canvas = crosshairT.GetComponentInParents<Canvas> ();
		canvas.enabled = Settings.GetToggleValue (Settings.Setting_Toggle.CustomCrosshair);

		// System cursor
		Cursor.visible = !Settings.GetToggleValue (Settings.Setting_Toggle.CustomCrosshair);
	}

	void RefreshWeaponHandPosition() {
		var pos = transform.localPosition;
		// Using the absolute value means repeated runs give the same result: an x of 0.5 becomes
		// -0.5 when left-handed and stays 0.5 otherwise.
		pos.x = Settings.GetToggleValue (Settings.Setting_Toggle.LeftHandedWeapon) ? -Mathf.Abs (pos.x) : Mathf.Abs (pos.x);
		transform.localPosition = pos;
	}

	void Update () {
		// web: bring focus to the webgl player with a mouse click
		if (Application.platform == RuntimePlatform.WebGLPlayer) {
			if (Input.GetMouseButtonDown (0)) {
				Application.ExternalEval("document.getElementById('saveCode').focus();");
			}
		}

		if (Input.GetMouseButtonDown (0)) {
			Cursor.visible = !Settings.GetToggleValue(Settings.Setting_Toggle.CustomCrosshair);
		}

		bool wantsToShoot = false;
		crosshairPosition = Input.mousePosition;
		wantsToShoot = Input.GetMouseButtonDown (0);

		var ray = Camera.main.ScreenPointToRay (crosshairPosition);
		// Aims the gun at the point 100 units along the ray through the crosshair.
		gunPivot.LookAt (ray.origin + ray.direction * 100);

		if (wantsToShoot) {
			Shoot ();
		}

		// Runs every frame, so gold is picked up just by hovering, without clicking.
		CollectGold (ray);

		// auto fire
		if (ActiveAbilities.IsAbilityActive (ActiveAbilities.AbilityType.AutomaticFire)) {
			// A delay of 0.1 fires at most every 0.1 seconds, and never more than once per frame.
			if (nextFireTime <= Time.time) {
				nextFireTime = Time.time + Artifacts.GetRapidFireDelay ();
				Shoot ();
			}
		}
	}

	void CollectGold(Ray ray) {
		var hits = Physics.RaycastAll (ray, (float)maxDist);
		foreach (var hit in hits) {
			if (hit.collider.tag == "Gold") {
				hit.collider.gameObject.GetComponent<Gold>().Collect(true);
			}
			else if (hit.collider.tag == "TimeCube") {
				hit.collider.gameObject.GetComponent<TimeCube>().Collect(true);
			}
		}
	}
	void Shoot () {
		if (Settings.GetToggleValue(Settings.Setting_Toggle.CustomCrosshair)) {
			crosshairTweenScale1.Play ();
		}

		audioSource.Play ();

		bool isCritical = Skills.GetIsCritical ();
		double damage = Skills.GetClickDamage (isCritical);

		var ray = Camera.main.ScreenPointToRay (crosshairPosition);
		SpawnBullet (ray, isCritical, damage);

		// The centre bullet plus bullets at -3 and +3 degrees about the world up axis make three;
		// counts above 3 add one at -6 and counts above 4 add one at +6, so a count of five gives
		// five bullets.
		if (ActiveAbilities.IsAbilityActive (ActiveAbilities.AbilityType.SpreadShots)) {
			var ray2 = ray;
			ray2.direction = Quaternion.AngleAxis (-3, Vector3.up) * ray.direction;
			SpawnBullet (ray2, isCritical, damage);
			ray2 = ray;
			ray2.direction = Quaternion.AngleAxis (3, Vector3.up) * ray.direction;
			SpawnBullet (ray2, isCritical, damage);
			if (Artifacts.GetSpreadShotsProjectiles () > 3) {
				ray2 = ray;
				ray2.direction = Quaternion.AngleAxis (-6, Vector3.up) * ray.direction;
				SpawnBullet (ray2, isCritical, damage);
			}
			if (Artifacts.GetSpreadShotsProjectiles () > 4) {
				ray2 = ray;
				ray2.direction = Quaternion.AngleAxis (6, Vector3.up) * ray.direction;
				SpawnBullet (ray2, isCritical, damage);
			}
		}

		// Counted once per Shoot, not once per bullet, and the same holds for total clicks.
		if (isCritical) {
			onCriticalHit.Invoke ();
			pistolCriticalTween.Play ();
			totalCriticalStrikes.value++;
		}

		pistolAnimator.SetTrigger ("Shoot");

		totalClicks.value++;
	}
	void SpawnBullet(Ray ray, bool isCritical, double damage) {
		var tracer = Instantiate (tracerPrafab);

		// Raycast Hit
		Vector3 hitLocation = Vector3.zero;
		// Punch-through processes every collider along the ray, and the tracer ends at the point
		// of the last entry in the returned array; with no hits it ends at maxDist.
		if (ActiveAbilities.IsAbilityActive (ActiveAbilities.AbilityType.PunchThrough)) {
			var hits = Physics.RaycastAll (ray, (float)maxDist);
			foreach (var hit in hits) {
				hitLocation = ProcessHit (hit, isCritical, damage, tracer);
			}
			if (hits.Length == 0) {
				hitLocation = ray.origin + ray.direction * (float)maxDist;
			}
		} else {
			RaycastHit hit;
			if (Physics.Raycast (ray, out hit, (float)maxDist)) {
				hitLocation = ProcessHit (hit, isCritical, damage, tracer);
			} else {
				hitLocation = ray.origin + ray.direction * (float)maxDist;
			}
		}

		tracer.Shoot (firespot.position, hitLocation);
	}

	Vector3 ProcessHit(RaycastHit hit, bool isCritical, double damage, Tracer tracer) {
		var enemy = hit.collider.GetComponent<BoxEnemy> ();
		// Dead enemies take no damage but still end the tracer at their hit point.
		if (enemy != null && enemy.IsAlive ()) {
			VirtualPS.Sparks (hit.point);
			enemy.ApplyClickDamage (damage);

			if (isCritical) {
				tracer.SetCriticalTracer ();
			}
		} else if (hit.collider.gameObject.name == "RainbowBall") {
			hit.collider.transform.parent.GetComponent<RainbowBall> ().OnRainbowBallClicked ();
		}
		return hit.point;
	}


}
