using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One purchase row for a hero: name, level, DPS, buy button, next-DPS hint, upgrade icons and the
/// rate-of-fire bar.
/// </summary>
public class UIHero : MonoBehaviour
{
    public Text textName;
    public Text textDPS;
    public Text textLevel;
    public Text textBuyCaption;
    public Text textBuyValue;
    public Text textHintNextDPS;
    public Button buyButton;
    public UIUpgradeIconList upgradeIconList;
    public Scrollbar rateOfFireBar;

    private Hero hero;

    /// <summary>
    /// Must be called once per instance; each call adds the click, gold and hero listeners again.
    /// </summary>
    public void SetHero( Hero hero )
    {
        this.hero = hero;

        textName.text = hero.name;

        OnHeroChanged();
        buyButton.onClick.AddListener( OnClickBuy );
        GoldBank.onGoldChanged.AddListener( OnGoldChanged );

        hero.onHeroChanged.AddListener( OnHeroChanged );
        hero.onHeroSpecOps.AddListener( OnHeroSpecOps );

        upgradeIconList.SetUpgradeData( hero.GetCurrentUpgrades() );
    }

    void Update()
    {
        rateOfFireBar.size = hero.GetRateOfFireProgress();
    }

    void OnGoldChanged()
    {
        buyButton.interactable = GoldBank.CanAfford( hero.LevelUpCost() );
    }

    void OnClickBuy()
    {
        hero.BuyUpgrade();
    }

    /// <summary>
    /// A new spec-ops cycle brings a new set of upgrade icons.
    /// </summary>
    void OnHeroSpecOps()
    {
        upgradeIconList.SetUpgradeData( hero.GetCurrentUpgrades() );
    }

    void OnHeroChanged()
    {
        buyButton.interactable = GoldBank.CanAfford( hero.LevelUpCost() );

        textDPS.text = "DPS " + ClickerUtils.FormatValue( hero.GetDPS() );
        textLevel.text = "LVL " + ( (int)hero.curLevel ).ToString( "#,##0" );

        if( hero.PromotionAvailable() )
        {
            textBuyCaption.text = "PROMOTE";
        }
        else if( hero.TrainingAvailable() )
        {
            textBuyCaption.text = "TRAIN";
        }
        else if( hero.SpecOpsAvailable() )
        {
            textBuyCaption.text = "SPEC OPS";
        }
        else if( hero.UpgradeAvailable() )
        {
            textBuyCaption.text = "UPGRADE";
        }
        else if( hero.GetMaxPurchaseCount() > 1 )
        {
            textBuyCaption.text = "x" + hero.GetMaxPurchaseCount().ToString();
        }
        else
        {
            textBuyCaption.text = hero.curLevel == 0 ? "HIRE" : "LVL UP";
        }

        textBuyValue.text = ClickerUtils.FormatValue( hero.LevelUpCost() );
        textHintNextDPS.text = "Next DPS " + ClickerUtils.FormatValue( hero.GetNextDPS() );
    }
}
