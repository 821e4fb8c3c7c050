using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Shows one pop-up alert at a time; messages raised while one is showing wait in a queue and play
/// in arrival order, three seconds each.
/// </summary>
public class UIAlerts : MonoBehaviour {

	public Text textHeader;
	public Text textShadow;
	public Text textAlert;
	public Image imageSymbol;

	public AudioClip audioAchievement;
	public AudioClip audioMiniBoss;
	public AudioClip audioArenaBoss;

	private Animator animator;
	private int lastBossLevelMsg;

	// There'll be a queue of messages.
	private Queue<IEnumerator> messageQueue = new Queue<IEnumerator> ();

	private void Awake() {

		animator = GetComponent<Animator> ();
		Arena.onMajorBossSpawned.AddListener (onMajorBossSpawned);
		Arena.onMajorBossDestroyed.AddListener (OnMajorBossDestroyed);
		Arena.onMiniBossSpawned.AddListener (OnMiniBossSpawned);
		Arena.onMiniBossDestroyed.AddListener (OnMiniBossDestroyed);
		Achievements.onAchievementUnlocked.AddListener (OnAchievementUnlocked);
	}

	private void OnAchievementUnlocked(Achievements.Achievement achievement) {

		if(achievement == null) {

			return;
		}

		// Description text is either reqired or reward; 
		// we only show the reward so split and grab 2nd line.
		string[] descriptionSplit = achievement.description.Split ('\n');
		// Takes the last line, so a description with no newline is shown whole.
		string rewardDescription = descriptionSplit [descriptionSplit.Length - 1];

		QueueMessage (
			"Achieved " + achievement.name, 
			rewardDescription,
			"Normal",
			audioAchievement,
			achievement.sprite
		);
	}

	private void onMajorBossSpawned() {

		// Only do the message once per level.
		if (lastBossLevelMsg == Arena.GetCurArenaIndex()) {

			return;
		}

		lastBossLevelMsg = Arena.GetCurArenaIndex ();

		QueueMessage (
			"Arena Boss", 
			"Arena Boss",
			"Boss",
			audioArenaBoss
		);
	}

	private void OnMajorBossDestroyed() {

		QueueMessage (
			"Arena Boss",
			"Defeated"
		);
	}

	private void OnMiniBossSpawned() {

		// Only do the message once per level.
		if (lastBossLevelMsg == Arena.GetCurArenaIndex()) {

			return;
		}

		lastBossLevelMsg = Arena.GetCurArenaIndex ();

		QueueMessage (
			"Mini Boss", 
			"Mini Boss",
			"MiniBoss",
			audioMiniBoss
		);
	}

	private void OnMiniBossDestroyed() {

		QueueMessage (
			"Mini Boss",
			"Defeated"
		);
	}

	public void ShowMessage(string header, string message) {
	
		QueueMessage (header, message, "Normal", audioAchievement);
	}

	/// <summary>
	/// The first queued coroutine is the one running; it dequeues itself when done and starts the
	/// next, so the queue count doubles as the "busy" flag.
	/// </summary>
	private void QueueMessage(string header, string message, string animationTrigger = "Normal", AudioClip audioClip = null, Sprite symbolSprite = null) {

		// Queue the messages.
		messageQueue.Enqueue (PlayMessageQueue(
			header,
			message,
			animationTrigger,
			audioClip,
			symbolSprite
		));

		// Only start a coroutine if there wasn't one started prior. 
		// This prevents multiple messages showing at the same time.
		if(messageQueue.Count == 1) {
			// Count is 1 only when the queue was empty before this enqueue, meaning nothing is
			// playing now.
			StartCoroutine (messageQueue.Peek ());
		}
	}

	private IEnumerator PlayMessageQueue(string header, string message, string animationTrigger, AudioClip audioClip, Sprite symbolSprite) {

		// Set the text.
		textHeader.text = header;
		textShadow.text = message;
		textAlert.text = message;

		animator.SetTrigger(animationTrigger);

		// Play response audio.
		if (audioClip != null) {

			OneShotAudio.Play (
				audioClip, 
				Camera.main.transform.position, 
				1f,
				OneShotAudio.AudioQueue.Pickups
			);
		}

		// Set the symbol.
		if (symbolSprite == null) {

			imageSymbol.enabled = false;
		} else {

			imageSymbol.enabled = true;
			imageSymbol.sprite = symbolSprite;
		}

		// Wait for seconds.
		yield return new WaitForSeconds (3f);

		// Remove the top of the queue and play the next message.
		messageQueue.Dequeue ();

		if (messageQueue.Count > 0) {
			StartCoroutine (messageQueue.Peek ());
		}
	}
}
