/*
 * Builds the achievement grid from a template and shows the share of achievements unlocked as a
 * percentage and as a scrollbar size, recomputed on every unlock.
 */
using UnityEngine.UI;
using UnityEngine;

public class UIAchievementsList : MonoBehaviour {
    public Achievements achievements;
    public GameObject achievementTemplate;
    public Scrollbar progressScrollbar;
    public Text textProgress;

    private void Start () {
        // The template is made active so its clones start active, then hidden after the loop so
        // only the clones show. Each clone is parented next to the template.
        achievementTemplate.SetActive(true);
        foreach (Achievements.Achievement achievement in achievements.GetAchievements()) {
            GameObject go = GameObject.Instantiate (achievementTemplate);
            go.transform.SetParent (achievementTemplate.transform.parent, false);
            go.GetComponent<UIAchievement>().SetAchievement(achievement);
            achievement.onAchievementUnlocked.AddListener (OnAchievementUnlocked);
        }
        achievementTemplate.SetActive(false);

        // Passing null computes the starting total; the argument is not read.
        OnAchievementUnlocked (null);
    }

    private void OnAchievementUnlocked(Achievements.Achievement unlockedAchievement) {
        int unlockedAchievementTotal = 0;
        foreach (Achievements.Achievement achievement in achievements.GetAchievements()) {
            if (achievement.HasAchievement()) {
                unlockedAchievementTotal++;
            }
        }
        // Example: 3 of 12 unlocked gives p = 0.25, the text "25%" and a scrollbar size of 0.25.
        float p = (float) unlockedAchievementTotal / achievements.GetAchievements().Length;
        textProgress.text = (p * 100).ToString ("0") + "%";
        progressScrollbar.size = p;
    }
}
