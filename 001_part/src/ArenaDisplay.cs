/*
 * Each frame, this shows either the boss countdown with one decimal or the count of enemies left
 * before the wave advances. On a wave below the highest reached, the count is replaced by an
 * infinity image, because kills there do not advance the wave.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;

public class ArenaDisplay : MonoBehaviour
{
    public GameObject remainingGO;
    public GameObject bossGO;
    public Text textRemainingValue;
    public Text TextBossValue;
    public Image imageInfinity;
    
    // Update is called once per frame
    void Update ()
    {
        Refresh();
    }

    void Refresh()
    {
        if (Arena.IsBossArena())
        {
            remainingGO.SetActive(false);
            bossGO.SetActive(true);
            TextBossValue.text = Arena.GetBossTimeRemaining().ToString("0.0");
            
        }
        else
        {
            remainingGO.SetActive(true);
            bossGO.SetActive(false);
            textRemainingValue.text = Arena.GetEnemiesRemaining().ToString();
            textRemainingValue.enabled = Arena.IsOnHighestWave();
            imageInfinity.enabled = !Arena.IsOnHighestWave();
        }
    }
}
