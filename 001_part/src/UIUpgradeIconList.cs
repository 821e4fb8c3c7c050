/*
 * Creates one UIUpgradeIcon per upgrade from a template. After each purchase it decides which
 * icons are visible, so that only the current tier since the latest rank-raising purchase, plus
 * the next item to buy, are shown. SetUpgradeData clears any earlier icons first, so it can be
 * called again with a new array.
 */
using UnityEngine;

public class UIUpgradeIconList : MonoBehaviour
{
    public GameObject upgradeIconTemplate;

    private Upgrade[] upgradeData;
    private GameObject[] upgradeIconGOs;

    public void SetUpgradeData( Upgrade[] upgradeData )
    {
        // Runs while this.upgradeData still holds the old array, so listeners are removed from the
        // upgrades that received them.
        if( upgradeIconGOs != null )
        {
            for( int i = 0; i < upgradeIconGOs.Length; i++ )
            {
                this.upgradeData[i].onPurchased.RemoveListener( OnUpgradePurchased );
                GameObject.Destroy( upgradeIconGOs[i] );
            }
        }

        this.upgradeData = upgradeData;
        upgradeIconGOs = new GameObject[upgradeData.Length];

        // Clones copy the template's active state. An active template gives clones that are
        // active, so their Awake has run before SetUpgradeData uses their animator.
        upgradeIconTemplate.SetActive( true );

        for( int i = 0; i < upgradeData.Length; i++ )
        {
            GameObject upgradeIconGO = (GameObject)GameObject.Instantiate( upgradeIconTemplate );
            upgradeIconGO.transform.SetParent( upgradeIconTemplate.transform.parent, false );
            upgradeIconGOs[i] = upgradeIconGO;
            upgradeData[i].onPurchased.AddListener( OnUpgradePurchased );

            UIUpgradeIcon uiUpgradeIcon = upgradeIconGO.GetComponent<UIUpgradeIcon>();
            uiUpgradeIcon.SetUpgradeData( upgradeData[i] );
        }

        upgradeIconTemplate.SetActive( false );

        HorizontalLayoutGroupReversed horizontalGroup = GetComponent<HorizontalLayoutGroupReversed>();

        if( horizontalGroup != null )
        {
            horizontalGroup.NewChildrenAdded();
        }

        // Applies the starting visibility without waiting for a purchase.
        OnUpgradePurchased();
    }

    /// <summary>
    /// Rank-raising purchases include a Promotion, or the first of a run of Training or SpecOps
    /// upgrades.
    /// </summary>
    void OnUpgradePurchased()
    {
        // Stop checking if upgrades are sorted if there are no hidden icons left.
        if( upgradeData[upgradeData.Length - 1].IsPurchased() ) return;

        int hideAllAfterIndex = 0;

        // Scans from the end for the newest rank-raising purchase. If none is found,
        // hideAllAfterIndex stays 0.
        for( int i = upgradeData.Length - 1; i >= 0; i-- )
        {
            if( upgradeData[i].IsPurchased() )
            {
                // Regular promos hide all others, and reveal themselves.
                if( upgradeData[i].mods.ContainsKey( Upgrade.Mod.Promotion ) )
                {
                    hideAllAfterIndex = i + 1;
                    upgradeIconGOs[hideAllAfterIndex].SetActive( true );
                    break;
                }
                // Train Gen 2 is special. Also hides remaining, and reveals itself.
                else if( upgradeData[i].mods.ContainsKey( Upgrade.Mod.Training ) )
                {
                    if( !upgradeData[i - 1].mods.ContainsKey( Upgrade.Mod.Training ) )
                    {
                        hideAllAfterIndex = i + 1;
                        upgradeIconGOs[hideAllAfterIndex].SetActive( true );
                        break;
                    }
                }
                // Spec Ops Gen 2 also
                else if( upgradeData[i].mods.ContainsKey( Upgrade.Mod.SpecOps ) && !upgradeData[i - 1].mods.ContainsKey( Upgrade.Mod.SpecOps ) )
                {
                    hideAllAfterIndex = i + 1;
                    upgradeIconGOs[hideAllAfterIndex].SetActive( true );
                    break;
                }
            }
        }

        // Icons below hideAllAfterIndex are hidden. From there on, each purchased icon is shown
        // with the first unpurchased one after it. For six upgrades where 2 is a purchased
        // Promotion, 3 is purchased and 4 and 5 are not, the icons shown are 3 and 4.
        for( int i = 0; i < upgradeData.Length; i++ )
        {
            if( i < hideAllAfterIndex )
            {
                upgradeIconGOs[i].SetActive( false );
            }
            else if( upgradeData[i].IsPurchased() || i == hideAllAfterIndex )
            {
                upgradeIconGOs[i].SetActive( true );

                // The early return leaves the last upgrade unpurchased, so a purchased i is below
                // Length-1 and i+1 is in range.
                if( i + 1 < upgradeData.Length && upgradeData[i].IsPurchased() && !upgradeData[i+1].IsPurchased() )
                {
                    // Advancing i here keeps the next icon from being re-checked and hidden by the
                    // else branch.
                    i++;
                    upgradeIconGOs[i].SetActive( true );
                }
            }
            else
            {
                upgradeIconGOs[i].SetActive( false );
            }
        }
    }
}
