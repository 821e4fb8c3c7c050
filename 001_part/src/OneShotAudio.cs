/*
 * Plays short sound effects through small pools of reusable AudioSources, one pool per AudioQueue,
 * instead of creating an object per sound. Pools are built lazily on first use, each source using
 * logarithmic rolloff and routed to the mixer group of the component instance, so Awake must have
 * set that instance before the first Play. Each queue hands out its six sources round-robin, so a
 * seventh overlapping sound on one queue reuses the oldest source and cuts it off.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.Audio;

public class OneShotAudio : MonoBehaviour
{
	#region ONE_SHOT_AUDIO
	////////////////////////////////////////////////////////////
	// ONE_SHOT_AUDIO
	////////////////////////////////////////////////////////////
	private static readonly int AUDIO_SOURCES_PER_QUEUE = 6;

	public enum AudioQueue
	{ 
		Explosions = 0,
		Pickups = 1,
		Total = 2,
	}

	/// <summary>
	/// Indexed by AudioQueue: Explosions follow Time.timeScale through pitch, while Pickups keep
	/// the pitch their source already has.
	/// </summary>
	static bool[] useTimeScale = { true, false }; // Explosions, Pickups
	static AudioSource[][] audioSources = new AudioSource[(int) AudioQueue.Total][];
	static int[] nextAudioSource = new int[AUDIO_SOURCES_PER_QUEUE];

	public static void Play (AudioClip audioClip, Vector3 pos, float volume, AudioQueue queue)
	{
		AudioSource audioSrc = GetAudioSource (queue);

		audioSrc.transform.position = pos;
		audioSrc.clip = audioClip;
		if (useTimeScale [(int) queue]) {
			audioSrc.pitch = Time.timeScale;
		}
		audioSrc.volume = volume;

		audioSrc.Play ();
	}

	private static void CreateAudioSources ()
	{
		for (int i = 0; i < (int) AudioQueue.Total; i++) {
			audioSources [i] = new AudioSource[AUDIO_SOURCES_PER_QUEUE];

			for (int j = 0; j < AUDIO_SOURCES_PER_QUEUE; j++) {
				GameObject go = new GameObject ("OneShotAudio");
				AudioSource audioSrc = go.AddComponent<AudioSource> ();
				audioSrc.rolloffMode = AudioRolloffMode.Logarithmic;
				audioSrc.minDistance = 15;
				audioSrc.maxDistance = 100;
				audioSrc.outputAudioMixerGroup = instance.sfxGroup;
				audioSources [i] [j] = audioSrc;
			}
		}
	}

	private static AudioSource GetAudioSource (AudioQueue queue)
	{
		// Checking the first slot as well rebuilds pools whose objects Unity has destroyed, for
		// example after a scene load.
		if (audioSources [(int)queue] == null || audioSources[(int)queue][0] == null) {
			CreateAudioSources ();
		}

		AudioSource audioSrc = audioSources [(int) queue] [nextAudioSource [(int) queue]];
		nextAudioSource [(int) queue] = (nextAudioSource [(int) queue] + 1) % AUDIO_SOURCES_PER_QUEUE;

		return audioSrc;
	}
	#endregion
	////////////////////////////////////////////////////////////
	// MEMBERS
	////////////////////////////////////////////////////////////
	public AudioMixerGroup sfxGroup;

	//////////////////////////////////////////////////////
	// INTERNAL
	//////////////////////////////////////////////////////
	static OneShotAudio instance;

	void Awake ()
	{
		instance = this;
	}
}
