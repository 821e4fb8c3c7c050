/*
 * Shows the remaining HP of the current arena as text and a bar each frame. It also shows a boss
 * countdown that is visible only in boss arenas.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIWaveHP : MonoBehaviour
{
    public Text textArenaName;
    public Text textWaveHP;
    public Text textBossTime;
    public RectTransform rectTransformHP;
    public Scrollbar scrollbarBossTime;

    void Start()
    {
        // Both directions use one handler, because only the boss widgets' visibility depends on
        // the arena.
        Arena.onNextArena.AddListener( OnArenaChanged );
        Arena.onPrevArena.AddListener( OnArenaChanged );
        OnArenaChanged();
    }

    void OnArenaChanged()
    {
        scrollbarBossTime.gameObject.SetActive( Arena.IsBossArena() );
        textBossTime.gameObject.SetActive( Arena.IsBossArena() );
    }

    void Update()
    {
        double remainingHP = Arena.RemainingArenaHP();
        textWaveHP.text = ClickerUtils.FormatValue( remainingHP ) + " HP";

        // A total of 0 gives an empty bar instead of a division by zero.
        double hpScale = Arena.TotalArenaHP() == 0 ? 0 : remainingHP / Arena.TotalArenaHP();
        // The bar is 190 units at full HP. For 50 HP left of 200, the width is 0.25 * 190 = 47.5.
        rectTransformHP.sizeDelta = new Vector2( (float)( hpScale * 190 ), 5f );

        float timeRemaining = Arena.GetBossTimeRemaining();
        textBossTime.text = ClickerUtils.FormatSeconds( timeRemaining );
        scrollbarBossTime.size = timeRemaining / Arena.GetBossTimeTotal();
    }
}
