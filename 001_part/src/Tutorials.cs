/*
 * Runs a set of one-time onboarding hints. On Start, unless the "Total Time Warps" stat is above
 * zero, it builds one helper object per hint. Each helper gets the hint's GameObject and the game
 * systems it watches. A helper whose goal is already met returns from its constructor without
 * subscribing; otherwise it listens to game events, activates its hint GameObject when a show test
 * passes, and fires the hint Animator's "Disappear" trigger on a completion event. The helpers are
 * not stored anywhere: the delegates they register on those events are the only references that
 * keep them reachable.
 */
using UnityEngine;

public class Tutorials : MonoBehaviour {
    public ActiveAbilities activeAbilities;
    public Heroes heroes;
    public Stats stats;

    public GameObject tutorialUpgradeClickDamageGO;
    public GameObject tutorialUnlockActiveAbilityGO;
    public GameObject tutorialUseActiveAbilityGO;
    public GameObject tutorialHireHeroGO;
    public GameObject tutorialDestroyBlockGO;
    public GameObject tutorialBuyMultipleGO;

    private void Start() {
        // After any Time Warp no helper is built, so none of these hints appear in later
        // timelines.
        if (stats.GetStat("Total Time Warps").value > 0) {  return; }       
        new TutorialUpgradeClickDamage (tutorialUpgradeClickDamageGO);
        new TutorialUnlockActiveAbility (tutorialUnlockActiveAbilityGO, tutorialUseActiveAbilityGO, activeAbilities);
        new TutorialHireHero (tutorialHireHeroGO, heroes);
        new TutorialDestroyBlock (tutorialDestroyBlockGO, stats);
        new TutorialBuyMultiple (tutorialBuyMultipleGO, heroes);

    }

    //Show: Once you have enough gold
    //Hide: Once you have purchased a Click Pistol upgrade
    private class TutorialUpgradeClickDamage {
        private GameObject go;

        public TutorialUpgradeClickDamage (GameObject target) {
            // With the Click Pistol already upgraded, no listener is added and go stays null.
            if (Skills.GetClickPistolSkill().curLevel > 0) { return; }
            go = target;
            Skills.GetClickPistolSkill().onSkillChanged.AddListener (OnSkillChanged);
            GoldBank.onGoldChanged.AddListener (OnGoldChanged);
        }

        private void OnGoldChanged () {
            AppearTest();
        }

        private void AppearTest () {
            // Checked on every gold change until the first Click Pistol upgrade is affordable; the
            // gold listener is then removed so activation happens once.
            if (!GoldBank.CanAfford(Skills.GetClickPistolSkill().UpgradeCost())) { return; }
            GoldBank.onGoldChanged.RemoveListener (OnGoldChanged);
            go.SetActive (true);
        }

        private void OnSkillChanged () {
            // onSkillChanged can fire for other changes, so only a level above zero counts as the
            // upgrade being bought.
            if (Skills.GetClickPistolSkill().curLevel == 0) { return; }
            Skills.GetClickPistolSkill().onSkillChanged.RemoveListener (OnSkillChanged);
            go.GetComponent<Animator>().SetTrigger ("Disappear");
        }
    }

    //Show: Once you have upgraded Click Pistol and have enough gold
    //Hide: Once you have purchased an ability
    //The use ability tutorial then shows until Automatic Fire is activated.
    private class TutorialUnlockActiveAbility {
        private GameObject go;
        private GameObject tutorialUseActiveAbilityGO;
        private ActiveAbilities activeAbilities;

        public TutorialUnlockActiveAbility (GameObject target, GameObject tutorialUseActiveAbilityGO, ActiveAbilities activeAbilities) {
            // Any purchased ability means this tutorial and the use-ability one that follows are
            // skipped entirely.
            if (ActiveAbilities.GetPurchasedAbilityTotal() > 0) { return; }

            go = target;
            this.tutorialUseActiveAbilityGO = tutorialUseActiveAbilityGO;
            this.activeAbilities = activeAbilities;
            Skills.GetClickPistolSkill().onSkillChanged.AddListener (OnSkillChanged);
            GoldBank.onGoldChanged.AddListener (OnGoldChanged);
            activeAbilities.onAbilityChanged.AddListener (OnAbilityChanged);
            ActiveAbilities.GetAbility (ActiveAbilities.AbilityType.AutomaticFire).onActivated.AddListener (OnAutomaticFireActivated);
        }

        private void OnGoldChanged () {
            AppearTest();
        }

        private void OnSkillChanged () {
            AppearTest();
        }

        private void AppearTest () {
            // Both conditions are needed: a Click Pistol upgrade already bought and enough gold
            // for the next ability. Either may become true last, so both the skill and gold events
            // run this test.
            if (Skills.GetClickPistolSkill().curPurchasedUpgrades == 0) {return; }
            if (!GoldBank.CanAfford (ActiveAbilities.LevelUpCost())) { return; }
            Skills.GetClickPistolSkill().onSkillChanged.RemoveListener (OnSkillChanged);
            GoldBank.onGoldChanged.RemoveListener (OnGoldChanged);
            go.SetActive (true);
        }

        private void OnAbilityChanged () {
            if (ActiveAbilities.GetPurchasedAbilityTotal() == 0) { return; }
            activeAbilities.onAbilityChanged.RemoveListener (OnAbilityChanged);
            // Bought before the hint showed: it must not show later.
            Skills.GetClickPistolSkill().onSkillChanged.RemoveListener (OnSkillChanged);
            GoldBank.onGoldChanged.RemoveListener (OnGoldChanged);
            go.GetComponent<Animator>().SetTrigger ("Disappear");
            // The first ability purchase swaps hints: the unlock hint plays "Disappear" and the
            // use-ability hint is activated, staying until Automatic Fire is activated.
            tutorialUseActiveAbilityGO.SetActive (true);
        }

        private void OnAutomaticFireActivated () {
            // The listener is removed on the first activation, so later activations leave the hint
            // alone.
            ActiveAbilities.GetAbility (ActiveAbilities.AbilityType.AutomaticFire).onActivated.RemoveListener (OnAutomaticFireActivated);
            tutorialUseActiveAbilityGO.GetComponent<Animator>().SetTrigger ("Disappear");
        }
    }

    //Show: Once you have enough gold
    //Hide: Once you have hired a hero
    private class TutorialHireHero {
        private GameObject go;
        private Heroes heroes;

        public TutorialHireHero (GameObject target, Heroes heroes) {
            go = target;
            this.heroes = heroes;
            // Unlike the other helpers, go and heroes are stored before this early return, but no
            // listener is added when a hero is already hired.
            if (heroes.GetTotalPurchasedHeroes() > 0) { return; }
            Heroes.onHeroesChanged.AddListener (OnHeroesChanged);
            GoldBank.onGoldChanged.AddListener (OnGoldChanged);
        }

        private void OnGoldChanged () {
            AppearTest ();
        }

        private void AppearTest () {
            // Affordability is judged against the level-up cost of the first entry in
            // heroes.heroes.
            if (!GoldBank.CanAfford (heroes.heroes[0].LevelUpCost())) { return; }
            GoldBank.onGoldChanged.RemoveListener (OnGoldChanged);
            go.SetActive (true);
        }

        private void OnHeroesChanged () {
            // onHeroesChanged may fire for other hero changes, so only a hired count above zero
            // hides the hint.
            if (heroes.GetTotalPurchasedHeroes() == 0) { return; }
            Heroes.onHeroesChanged.RemoveListener (OnHeroesChanged);
            go.GetComponent<Animator>().SetTrigger ("Disappear");
        }
    }

    //Show: Once the first enemy spawns
    //Hide: Once you have defeated the first enemy
    private class TutorialDestroyBlock {
        private GameObject go;
        private Stats.Stat statTotalKills;

        public TutorialDestroyBlock (GameObject target, Stats stats) {
            statTotalKills = stats.GetStat ("Total Kills");
            // Any recorded kill skips this hint.
            if (statTotalKills.value > 0) { return; }
            go = target;
            statTotalKills.onStatChanged.AddListener (OnKill);
            Arena.onEnemySpawned.AddListener (OnEnemySpawned);
        }

        private void OnEnemySpawned () {
            AppearTest();
        }

        private void AppearTest () {
            // The first enemy spawn shows the hint with no further test; removing the listener
            // keeps later spawns from re-activating it.
            Arena.onEnemySpawned.RemoveListener (OnEnemySpawned);
            go.SetActive (true);
        }

        private void OnKill(Stats.Stat stat) {
            // Any change to the Total Kills stat is treated as the first kill.
            statTotalKills.onStatChanged.RemoveListener (OnKill);
            go.GetComponent<Animator>().SetTrigger ("Disappear");
        }
    }

    //Show: Once you have 2 heroes
    //Hide: Once you have purchased a batch of multiple hero upgrades
    private class TutorialBuyMultiple {
        private GameObject go;
        private Heroes heroes;

        public TutorialBuyMultiple (GameObject target, Heroes heroes) {
            go = target;
            this.heroes = heroes;
            // With two or more heroes already hired the hint is skipped.
            if (heroes.GetTotalPurchasedHeroes() > 1) { return; }
            Heroes.onHeroesChanged.AddListener (OnHeroesChanged);
            UIButtonBuyMultiple.onBuyMultipleChanged.AddListener (OnBuyMultipleChanged);
        }

        private void OnHeroesChanged () {
            AppearTest ();
        }

        private void AppearTest () {
            // Only a count of exactly 2 shows the hint; any other count leaves the listener in
            // place for the next change.
            if (heroes.GetTotalPurchasedHeroes() != 2) { return; }
            Heroes.onHeroesChanged.RemoveListener (OnHeroesChanged);
            go.SetActive (true);
        }

        private void OnBuyMultipleChanged () {
            // Any buy-multiple change hides the hint and drops both listeners, whether or not the
            // hint has been shown yet.
            Heroes.onHeroesChanged.RemoveListener (OnHeroesChanged);
            UIButtonBuyMultiple.onBuyMultipleChanged.RemoveListener (OnBuyMultipleChanged);
            go.GetComponent<Animator>().SetTrigger ("Disappear");
        }
    }
}
