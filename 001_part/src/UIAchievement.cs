/*
 * One entry in the achievements list. SetAchievement fills it from an Achievements.Achievement and
 * sets the Animator to "Unlocked" or "Locked", and the unlock event switches it live. Hovering
 * shows a hint and refreshes the progress text. A static field remembers the last hint shown, so
 * enabling any entry again closes that hint.
 */
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.EventSystems;

public class UIAchievement : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {
    public Image symbol;
    public Text textName;
    public Text textDescription;
    public Text textProgress;
    public GameObject hintGO;

    private Achievements.Achievement achievement;
    private Animator animator;

    /// <summary>
    /// Shared by all entries: a hint still open when the list was hidden is closed by the next
    /// OnEnable of any entry.
    /// </summary>
    private static GameObject activeHintGO = null;
    public void SetAchievement (Achievements.Achievement achievement) {
        this.achievement = achievement;
        symbol.sprite = achievement.sprite;
        textName.text = achievement.name;
        textDescription.text = achievement.description;
        // Real progress now, read again on each hover until unlocked.
        textProgress.text = string.Format ("{0} / {1}", ClickerUtils.FormatValue (achievement.GetStatProgress()), ClickerUtils.FormatValue (achievement.GetStatMax()));
        animator = GetComponent<Animator>();
        animator.SetTrigger(achievement.HasAchievement() ? "Unlocked" : "Locked");
        achievement.onAchievementUnlocked.AddListener (OnAchievementUnlocked);
    }

    private void OnEnable() {
        // OnEnable can run before SetAchievement, for example when a clone is created from the
        // active template, so achievement and animator are still null then.
        if (achievement == null) { return; }
        if (activeHintGO != null) {
            activeHintGO.SetActive(false);
            activeHintGO = null;
        }
        // The trigger is set again on each enable so the entry shows the current unlock state.
        animator.SetTrigger(achievement.HasAchievement() ? "Unlocked" : "Locked");
    }

    private void OnAchievementUnlocked (Achievements.Achievement achievement) {
        animator.SetTrigger ("Unlocked");
    }

    public void RefreshProgressText() {
        // Unlocked entries keep the last progress text written.
        if (achievement.HasAchievement()) {
            return;
        }
        textProgress.text = string.Format ("{0} / {1}", ClickerUtils.FormatValue (achievement.GetStatProgress()), ClickerUtils.FormatValue (achievement.GetStatMax()));
    }

    public void OnPointerEnter(PointerEventData eventData) {
        hintGO.SetActive(true);
        activeHintGO = hintGO;
        RefreshProgressText();
    }

    public void OnPointerExit(PointerEventData eventData) {
        hintGO.SetActive(false);
    }
}
