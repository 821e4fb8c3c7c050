/*
 * Drives one skill row. SetSkill binds a Skill to the widgets and subscribes to skill, gold and
 * hero events. Each of these events recomputes affordability, the button animation state, level,
 * damage, price and next-level hints. A click plays a sound chosen by whether the purchase is an
 * upgrade or a level, then buys.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISkill : MonoBehaviour
{
    public Text textName;
    public Text textDPS;
    public Text textLevel;
    public Text textBuyCaption;
    public Text textBuyValue;
    public Text textHintNextLevel;
    public Button buyButton;
    public Animator buttonStateAnimator;
    public UIUpgradeIconList upgradeIconList;
    public GameObject hintsGO;
    public Text textHintNextDPS;
    public AudioClip audioBuyLevel;
    public AudioClip audioBuyUpgrade;

    private AudioSource audioSource;
    private Skill skill;

    void Start()
    {
        Heroes.onHeroesChanged.AddListener( OnHeroesChanged );
    }

    /// <summary>
    /// Must run before any click, since it fetches the AudioSource that OnClickBuy plays. Each call
    /// adds another set of listeners.
    /// </summary>
    public void SetSkill( Skill skill )
    {
        this.skill = skill;

        textName.text = skill.name;

        OnSkillChanged();
        buyButton.onClick.AddListener( OnClickBuy );
        GoldBank.onGoldChanged.AddListener( OnGoldChanged );

        skill.onSkillChanged.AddListener( OnSkillChanged );

        upgradeIconList.SetUpgradeData( skill.upgrades );
        audioSource = GetComponent<AudioSource>();
    }

    void OnGoldChanged()
    {
        buyButton.interactable = GoldBank.CanAfford( skill.UpgradeCost() );
    }

    void OnClickBuy()
    {
        // The sound is chosen before BuyUpgrade, so it reflects what is about to be bought.
        audioSource.clip = skill.UpgradeAvailable() ? audioBuyUpgrade : audioBuyLevel;
        audioSource.Play();

        skill.BuyUpgrade();
    }

    /// <summary>
    /// Clears any pending triggers so that only the one set next drives the animator.
    /// </summary>
    void ResetTriggers()
    {
        buttonStateAnimator.ResetTrigger( "Upgrade" );
        buttonStateAnimator.ResetTrigger( "UpgradeNext" );
        buttonStateAnimator.ResetTrigger( "LevelUp" );
    }

    void OnSkillChanged()
    {
        // Re-checked here as well as on gold changes, because the cost moves with the level.
        buyButton.interactable = GoldBank.CanAfford( skill.UpgradeCost() );

        // Check if MAX
        bool hasMaxed = skill.GetNextUpgrade() == null;

        if( hasMaxed )
        {
            buyButton.gameObject.SetActive( false );
            hintsGO.SetActive( false );
        }
        else
        {
            ResetTriggers();

            if( skill.UpgradeAvailable() )
            {
                // Upgrades transform the button
                // into a new color and caption.
                buttonStateAnimator.SetTrigger( "Upgrade" );
            }
            else if( skill.UpgradeNext() )
            {
                // UpgradeNext is the same as an upgrade,
                // but the button starts disabled. (bad UI, I know)
                buttonStateAnimator.SetTrigger( "UpgradeNext" );
            }
            else
            {
                // With just a regular level-up, the buttons
                // caption can just get a new color.
                buttonStateAnimator.SetTrigger( "LevelUp" );
            }
        }

        textDPS.text = "DMG " + ClickerUtils.FormatValue( skill.GetDamage() );
        textLevel.text = "LVL " + skill.curLevel.ToString( "#,##0" );

        // Update buy caption text. Show "xN" instead of "BUY" when several levels are bought at once.
        if( skill.GetMaxPurchaseCount() == 1 )
        {
            textBuyCaption.text = skill.curLevel == 0 ? "BUY" : "LVL UP";
            textHintNextLevel.text = "Next Level:\n";
        }
        else
        {
            // With curLevel 10 and a purchase count of 5, the hint reads "LVL 15" and the caption
            // reads "x5".
            textHintNextLevel.text = "LVL " + ( skill.curLevel + skill.GetMaxPurchaseCount() ).ToString() + "\n";
            textBuyCaption.text = "x" + skill.GetMaxPurchaseCount().ToString();
        }

        string priceString = ClickerUtils.FormatValue( skill.UpgradeCost() );
        textBuyValue.text = priceString;

        string nextDPS = ClickerUtils.FormatValue( skill.GetNextDamage() );
        // The leading newline places the value on the line after the "Next Level" or "LVL" text.
        textHintNextDPS.text = "\n" + nextDPS;
    }

    public void OnHoverStart()
    {
        hintsGO.SetActive( true );
    }

    public void OnHoverStop()
    {
        hintsGO.SetActive( false );
    }

    void OnHeroesChanged()
    {
        OnSkillChanged();
    }
}
