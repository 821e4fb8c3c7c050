using UnityEngine;

/// <summary>
/// Shared particle systems of the scene: each effect moves its system to the spot and emits a
/// burst there, a quarter as many particles when the ReduceParticles setting is on.
/// </summary>
public class VirtualPS : MonoBehaviour {
	public ParticleSystem sparks;
	public ParticleSystem targetedSparks;
	public ParticleSystem smallExplosion;
	public ParticleSystem artifactBuy;

	private static VirtualPS instance;

	void Awake() {
		instance = this;
	}

	public static void Sparks(Vector3 position) {
		Emit(instance.sparks, position, 8);
	}

	public static void TargetedSparks(Vector3 position) {
		Emit(instance.targetedSparks, position, 16);
	}

	public static void SmallExplosion(Vector3 position) {
		Emit(instance.smallExplosion, position, 24);
	}

	/// <summary>
	/// Bursts where the system sits, in the artifact pop-up.
	/// </summary>
	public static void ArtifactBuy() {
		Emit(instance.artifactBuy, instance.artifactBuy.transform.position, 40);
	}

	private static void Emit(ParticleSystem particleSystem, Vector3 position, int count) {
		if (Settings.GetToggleValue(Settings.Setting_Toggle.ReduceParticles)) {
			count /= 4;
		}
		particleSystem.transform.position = position;
		particleSystem.Emit(count);
	}
}
