/*
 * Panel for buying the next ability, which becomes the Time Warp panel once every ability is
 * owned. Start builds one icon per ability in two rows, wires the unlock and warp buttons, and
 * hides the panel until the first Click Pistol upgrade is bought. Refresh sets the cost text and
 * affordability, reveals icons up to the next one to buy, and switches modes; gold changes update
 * only the unlock button. Warping asks for confirmation through popUpYesNo, and a yes calls
 * newGamePlus.DoTimeWarp.
 */
using UnityEngine.UI;
using UnityEngine;

public class UIAbilityUnlocks : MonoBehaviour {
    public UIUpgradeIcon abilityIconTemplate;
    public Transform[] iconRows;
    public Button unlockButton;
    public Text textUnlockCost;
    public Button warpButton;
    public Image upgradeSymbol;
    public Text textHeader;
    public Text textDimensionWarpReward;
    public NewGamePlus newGamePlus;
    public UIPopUpYesNo popUpYesNo;

    private AudioSource audioSource;
    private UIUpgradeIcon[] upgradeIcons;

    private void Start() {
        audioSource = GetComponent<AudioSource>();
        upgradeIcons = new UIUpgradeIcon[ActiveAbilities.GetAbilities().Length];
        int index = 0;
        foreach (ActiveAbilities.Ability ability in ActiveAbilities.GetAbilities()) {
            UIUpgradeIcon upgradeIcon = Instantiate (abilityIconTemplate) as UIUpgradeIcon;
            upgradeIcon.transform.SetParent(index < 5 ? iconRows[0] : iconRows[1], false);
            upgradeIcon.SetUpgradeData (ability);
            ability.onPurchased.AddListener (OnAbilityPurchased);
            upgradeIcons[index] = upgradeIcon;
            index++;
        }
        abilityIconTemplate.gameObject.SetActive (false);

        unlockButton.onClick.AddListener(OnClickUnlock);
        warpButton.onClick.AddListener (OnClickWarp);
        GoldBank.onGoldChanged.AddListener (OnGoldChanged);
        newGamePlus.onTimeCubesRewardChanged.AddListener (OnTimeCubesRewardChanged);

        if (Skills.GetClickPistolSkill().curPurchasedUpgrades == 0) {
            Skills.GetClickPistolSkill().onSkillChanged.AddListener (OnSkillChanged);
            // Hidden until OnSkillChanged sees a purchased upgrade; Refresh below still runs in
            // this same Start call.
            this.gameObject.SetActive (false);
        }

        Refresh();
    }

    //Only show the unlock panel once they have purchased an upgrade
    private void OnSkillChanged () {
        if (Skills.GetClickPistolSkill().curPurchasedUpgrades == 0) { return; }
        Skills.GetClickPistolSkill().onSkillChanged.RemoveListener (OnSkillChanged);
        this.gameObject.SetActive (true);
    }

    private void OnTimeCubesRewardChanged () {
        Refresh();
    }

    private void Refresh() {
        textUnlockCost.text = ClickerUtils.FormatValue(ActiveAbilities.LevelUpCost());
        bool canAfford = GoldBank.CanAfford (ActiveAbilities.LevelUpCost());
        unlockButton.interactable = canAfford;

        for (int n = 0; n < upgradeIcons.Length; n++) {
            // The "<=" shows the owned icons plus the next one: with 2 purchased, icons 0 to 2
            // show, and icon 2 is the one to unlock next.
            upgradeIcons[n].gameObject.SetActive(n <= ActiveAbilities.GetPurchasedAbilityTotal());
        }

        // With every ability owned, the unlock button and both icon rows give way to the warp
        // button and the reward text.
        if (ActiveAbilities.GetPurchasedAbilityTotal() >= upgradeIcons.Length) {
            warpButton.gameObject.SetActive (true);
            unlockButton.gameObject.SetActive(false);
            iconRows[0].gameObject.SetActive (false);
            iconRows[1].gameObject.SetActive (false);

            textHeader.text = "Time Warp";
            bool availableToWarp = TimeWarpAvailable(); 
            if (availableToWarp) {
                textDimensionWarpReward.text = string.Format ("Start a new timeline to receive {0} Time Cubes", newGamePlus.GetTimeCubesReward().ToString ("#,##0"));
            }
            else {
                textDimensionWarpReward.text = "Unlocks when you collect some Time Cubes";
            }
            warpButton.interactable = availableToWarp;
        }
        else {
            // Indexing by the purchased count picks the next ability's icon; it stays in range
            // because this branch only runs while that count is below upgradeIcons.Length.
            upgradeSymbol.sprite = upgradeIcons [ActiveAbilities.GetPurchasedAbilityTotal()].imageSymbol.sprite;
            // The second row appears once five abilities are owned, matching the five-per-row
            // split in Start.
            iconRows [1].gameObject.SetActive (ActiveAbilities.GetPurchasedAbilityTotal() >= 5);
        }               

    }

    private void OnClickUnlock() {
        audioSource.Play();
        ActiveAbilities.BuyAbility();
    }

    private void OnAbilityPurchased() {
        Refresh();
    }

    private void OnGoldChanged() {
        // Only interactability changes here; the cost text is rewritten by Refresh after purchases
        // and reward changes.
        bool canAfford = GoldBank.CanAfford (ActiveAbilities.LevelUpCost());
        unlockButton.interactable = canAfford;
    }

    private void OnClickWarp () {
        if (TimeWarpAvailable()) {
            // The message shows the reward as it stands at click time.
            popUpYesNo.Show (string.Format ("Want to Time Warp and receive {0} Time Cubes?\n\n<color=#ff7b00>Your progress will be reset, but you will receive powerful Time Cubes that improve Team DPS by 10% each.</color>",
                newGamePlus.GetTimeCubesReward().ToString ("#,##0")), OnClickYesNo);
        }
    }

    private bool TimeWarpAvailable () {
        // A zero reward disables warping.
        return newGamePlus.GetTimeCubesReward() != 0;
    }

    private void OnClickYesNo (bool yesClicked) {
        if (yesClicked) {
            newGamePlus.DoTimeWarp();
        }
    }
}
