/*
 * Shows one upgrade as an icon with a hover hint. SetUpgradeData fills in the sprite, name,
 * description, cost and level label, then subscribes to the upgrade's purchase and availability
 * events. Those events, and each enable, set an animator trigger for the state. Descriptions built
 * by a delegate are rebuilt whenever an artifact changes.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent( typeof( Animator ) )]
public class UIUpgradeIcon : MonoBehaviour
{
    public Image imageSymbol;
    public GameObject hintGO;
    public Text textUpgradeName;
    public Text textUpgradeCost;
    public Text textUpgradeDescription;
    public Text textLevelRequired;

    private Animator animator;
    private Upgrade upgradeData;

    void Awake ()
    {
        // Needs to run before SetUpgradeData, whose Refresh sets animator triggers.
        animator = GetComponent<Animator>();
    }

    void Start ()
    {
        Refresh();
    }

    /// <summary>
    /// Animator triggers are not kept while the object is inactive, so the state is set again on
    /// each enable.
    /// </summary>
    void OnEnable()
    {
        Refresh();
    }

    void Refresh()
    {
        // Icons with no upgrade set yet show nothing.
        if( upgradeData == null ) return;

        // Disabled upgrades set no trigger and keep the animator's current state.
        switch( upgradeData.GetState() )
        {
            case Upgrade.State.Purchased:
                animator.SetTrigger( "Enabled" );
            break;

            case Upgrade.State.AvailableForPurchase:
                // Checked in this order: Promotion, then Training, then SpecOps, then plain.
                // OnAvailableForPurchase uses the same order.
                if( upgradeData.mods.ContainsKey( Upgrade.Mod.Promotion ) )
                {
                    animator.SetTrigger( "Promoted" );
                }
                else if( upgradeData.mods.ContainsKey( Upgrade.Mod.Training ) )
                {
                    animator.SetTrigger( "Training" );
                }
                else if( upgradeData.mods.ContainsKey( Upgrade.Mod.SpecOps ) )
                {
                    animator.SetTrigger( "SpecOps" );
                }
                else
                {
                    animator.SetTrigger( "Highlighted" );
                }
                break;
        }
    }

    public void SetUpgradeData( Upgrade upgradeData )
    {
        this.upgradeData = upgradeData;

        imageSymbol.sprite = upgradeData.sprite;
        textUpgradeName.text = upgradeData.shortName;
        // A delegate's text is read at call time. OnArtifactChanged rebuilds it later.
        textUpgradeDescription.text = upgradeData.descriptionDelegate == null ? upgradeData.description : upgradeData.descriptionDelegate();
        textUpgradeCost.text = ClickerUtils.FormatValue( upgradeData.cost );

        // A negative levelRequired means no level label is shown.
        if( upgradeData.levelRequired < 0 )
        {
            textLevelRequired.gameObject.SetActive( false );
        }
        else
        {
            textLevelRequired.text = "LVL " + upgradeData.levelRequired.ToString( "#,##0" );
        }

        upgradeData.onPurchased.AddListener( OnPurchased );
        upgradeData.onAvailableForPurchase.AddListener( OnAvailableForPurchase );

        if( upgradeData.descriptionDelegate != null )
        {
            // Only icons with delegate-built text listen for artifact changes.
            Artifacts.onArtifactChanged.AddListener( OnArtifactChanged );
        }

        Refresh();
    }

    /// <summary>
    /// A rebuilt icon list destroys its old icons; their upgrades and artifacts stop calling them.
    /// </summary>
    void OnDestroy()
    {
        if( upgradeData == null ) return;

        upgradeData.onPurchased.RemoveListener( OnPurchased );
        upgradeData.onAvailableForPurchase.RemoveListener( OnAvailableForPurchase );
        Artifacts.onArtifactChanged.RemoveListener( OnArtifactChanged );
    }

    void OnArtifactChanged()
    {
        if( upgradeData == null ) return;
        if( upgradeData.descriptionDelegate == null ) return;

        textUpgradeDescription.text = upgradeData.descriptionDelegate();
    }

    /// <summary>
    /// Once bought, the level requirement no longer applies, so its label is hidden.
    /// </summary>
    void OnPurchased()
    {
        if( animator != null )
        {
            animator.SetTrigger( "Enabled" );
        }

        textLevelRequired.gameObject.SetActive( false );
    }

    void OnAvailableForPurchase()
    {
        textLevelRequired.gameObject.SetActive( false );

        if( upgradeData.mods.ContainsKey( Upgrade.Mod.Promotion ) )
        {
            animator.SetTrigger( "Promoted" );
        }
        else if( upgradeData.mods.ContainsKey( Upgrade.Mod.Training ) )
        {
            animator.SetTrigger( "Training" );
        }
        else if( upgradeData.mods.ContainsKey( Upgrade.Mod.SpecOps ) )
        {
            animator.SetTrigger( "SpecOps" );
        }
        else
        {
            animator.SetTrigger( "Highlighted" );
        }
    }

    public void OnHoverStart()
    {
        hintGO.SetActive( true );
    }

    public void OnHoverStop()
    {
        hintGO.SetActive( false );
    }
}
