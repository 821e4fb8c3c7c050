/*
 * Runs the nine buyable abilities. Awake builds the table in AbilityType order and Update advances
 * every timer each frame. BuyAbility and FromJson go through PurchaseNext, and purchasedAbilities
 * marks how far along the table the player owns. Activation is limited to owned abilities that are
 * Ready, and each one then goes Ready, Active, Recharging and back to Ready. Counts and the table
 * are static, so the static getters work without an instance, but Awake rebuilds the table and
 * zeroes both counts, so a loaded game needs FromJson after every Awake.
 */
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Active abilities: bought one after another for gold, then activated for a while, after which
/// they recharge. Time is game time. Create this before Heroes: Hero.SetUpgrades needs the
/// abilities, and they are built in Awake.
/// </summary>
public class ActiveAbilities : MonoBehaviour
{
    /// <summary>
    /// Purchase order.
    /// </summary>
    public enum AbilityType
    {
        /// <summary>
        /// Each value is also the ability's index in the abilities array, which GetAbility relies
        /// on, so the table in Awake must list abilities in this order.
        /// </summary>
        AutomaticFire,
        SpreadShots,
        PunchThrough,
        GoldRush,
        TeamWork,
        Overcharge,
        AugmentedAim,
        ExplosiveShot,
        DimensionShift
    }

    public class Ability : Upgrade
    {
        /// <summary>
        /// Hides Upgrade's member of the same name, so code holding an Ability sees the timer state
        /// rather than the purchase state.
        /// </summary>
        public new enum State
        {
            Ready,
            Active,
            Recharging
        }

        public AbilityType abilityType;
        public string quickKey;
        public UnityEvent onActivated = new UnityEvent();
        public UnityEvent onRecharging = new UnityEvent();
        public UnityEvent onReady = new UnityEvent();

        /// <summary>
        /// The base lengths from the table; the artifact mods are applied each time they are read,
        /// not stored.
        /// </summary>
        private int activeSeconds;
        private int baseRechargeSeconds;
        private State state = State.Ready;
        /// <summary>
        /// Measured against Time.time; only meaningful while Active or Recharging.
        /// </summary>
        private float stateEndTime;
        /// <summary>
        /// The full length of the current phase, kept only to turn the seconds left into a share.
        /// </summary>
        private float stateSeconds;

        /// <summary>
        /// The base gets level -1, no description and no sprite, and the ability's text is built by
        /// descriptionDelegate instead.
        /// </summary>
        public Ability(AbilityType abilityType, string shortName, string quickKey, double cost, int activeSeconds, int baseRechargeSeconds, string descriptionFormat, System.Func<object> effect)
            : base(-1, shortName, null, null, new Mods())
        {
            this.abilityType = abilityType;
            this.quickKey = quickKey;
            this.cost = cost;
            this.activeSeconds = activeSeconds;
            this.baseRechargeSeconds = baseRechargeSeconds;
            // {0} is the artifact-boosted effect, {1} the active time.
            descriptionDelegate = () => string.Format(descriptionFormat, effect(), GetActiveSeconds());
        }

        /// <summary>
        /// The cast drops any fraction: with a base of 60 seconds and a mod of 0.75 this is 45, and
        /// with 0.9 it is 54.
        /// </summary>
        public int rechargeSeconds
        {
            get { return (int)(baseRechargeSeconds * Artifacts.GetAbilityRechargeMod()); }
        }

        public int GetActiveSeconds()
        {
            return activeSeconds + Artifacts.GetAbilityDurationAddSeconds();
        }

        /// <summary>
        /// Hides Upgrade.GetState, so calls made through an Ability get Ready, Active or
        /// Recharging.
        /// </summary>
        public new State GetState()
        {
            return state;
        }

        public void Activate()
        {
            // Activate does not check the state; ActiveAbilities.Activate only calls it on a Ready
            // ability.
            SetState(State.Active, GetActiveSeconds());
            onActivated.Invoke();
        }

        /// <summary>
        /// Called every frame: the end of the active time starts the recharge.
        /// </summary>
        public void UpdateState()
        {
            // At most one change per frame. An Active ability whose time ran out goes to
            // Recharging here, and only a later frame can make it Ready.
            if (state == State.Ready || Time.time < stateEndTime)
            {
                return;
            }

            if (state == State.Active)
            {
                SetState(State.Recharging, rechargeSeconds);
                onRecharging.Invoke();
            }
            else
            {
                SetState(State.Ready, 0);
                onReady.Invoke();
            }
        }

        private void SetState(State newState, float seconds)
        {
            state = newState;
            // A Ready state also stores the recharge length, but nothing reads it while Ready.
            stateSeconds = newState == State.Active ? GetActiveSeconds() : rechargeSeconds;
            // FromJson passes the saved seconds left rather than the full length, so a timer
            // resumes part-way while stateSeconds stays at the full length.
            stateEndTime = Time.time + seconds;
        }

        private float GetStateSecondsLeft()
        {
            return state == State.Ready ? 0 : stateEndTime - Time.time;
        }

        /// <summary>
        /// The active time left plus the whole recharge, or the recharge left.
        /// </summary>
        public float GetSecondsUntilRecharged()
        {
            // For example, Active with 5 seconds left and a 60 second recharge gives 65.
            return GetStateSecondsLeft() + (state == State.Active ? rechargeSeconds : 0);
        }

        /// <summary>
        /// The share of the current active or recharge time still to run, 1 down to 0.
        /// </summary>
        public float GetNormalizedTimeRemaining()
        {
            // A Recharging ability with 30 of 120 seconds left gives 0.25. Max clamps the small
            // negative value seen between the end time passing and this frame's UpdateState.
            return state == State.Ready ? 0 : System.Math.Max(0, GetStateSecondsLeft() / stateSeconds);
        }

        public int GetRemainingSeconds()
        {
            // Rounds up, so 4.2 seconds left shows as 5.
            return (int)System.Math.Ceiling(GetStateSecondsLeft());
        }

        public JSONObject ToJson()
        {
            JSONObject json = new JSONObject();
            json.AddField("state", (int)state);
            json.AddField("secondsLeft", GetStateSecondsLeft());
            return json;
        }

        public void FromJson(JSONObject json)
        {
            // Restores the state without raising onActivated, onRecharging or onReady. A saved
            // Ready state carries 0 seconds left.
            SetState((State)(int)json["state"].n, json["secondsLeft"].n);
        }
    }

    /// <summary>
    /// Raised after a purchase has been paid for.
    /// </summary>
    public UnityEvent onAbilityChanged = new UnityEvent();
    public Stats stats;

    private static ActiveAbilities instance;
    /// <summary>
    /// Static, so the getters below read whichever table the latest Awake built.
    /// </summary>
    private static Ability[] abilities;
    private static int purchasedAbilities;
    private static int dimensionShifts;
    private Stats.Stat statTotalDimensionShifts;

    private void Awake()
    {
        instance = this;
        purchasedAbilities = 0;
        dimensionShifts = 0;
        statTotalDimensionShifts = stats.GetStat("Total Dimension Shifts");
        abilities = new Ability[]
        {
            new Ability(AbilityType.AutomaticFire, "Automatic Fire", "1", 100, 15, 60, "Fires {0} shots a second by itself for {1} seconds.", () => Artifacts.GetRapidFireBulletsPerSecond()),
            new Ability(AbilityType.SpreadShots, "Spread Shots", "2", 2e3, 15, 120, "Every shot fires {0} bullets for {1} seconds.", () => Artifacts.GetSpreadShotsProjectiles()),
            new Ability(AbilityType.PunchThrough, "Punch Through", "3", 4e4, 15, 180, "Shots pierce every block in their path for {1} seconds.", () => null),
            new Ability(AbilityType.GoldRush, "Gold Rush", "4", 8e5, 20, 300, "Enemies drop {0}x gold for {1} seconds.", () => Artifacts.GetGoldRushMultiplier()),
            new Ability(AbilityType.TeamWork, "Team Work", "5", 1.6e7, 20, 600, "Team DPS x{0} for {1} seconds.", () => Artifacts.GetTeamWorkDPSMultiplier()),
            new Ability(AbilityType.Overcharge, "Overcharge", "6", 3.2e8, 15, 900, "Click damage x{0} for {1} seconds.", () => Artifacts.GetAdditionalOverchargedMultiplier()),
            new Ability(AbilityType.AugmentedAim, "Augmented Aim", "7", 6.4e9, 15, 1200, "Critical strike chance x{0} for {1} seconds.", () => Artifacts.GetAdditionalAugmentedAim()),
            new Ability(AbilityType.ExplosiveShot, "Explosive Shot", "8", 1.28e11, 15, 1500, "Critical strike damage x{0} for {1} seconds.", () => Artifacts.GetExplosiveShotsMultiplier()),
            new Ability(AbilityType.DimensionShift, "Dimension Shift", "9", 2.56e12, 5, 1800, "Shifts the dimension: team DPS x{0} for good, more with every shift.", () => Artifacts.GetDimensionShiftMultiplier())
        };
        // Only the first ability is offered at the start; PurchaseNext offers each next one as the
        // previous is bought.
        abilities[0].MakeAvailableForPurchase();
    }

    private void Update()
    {
        // Abilities not yet bought are still Ready, so their UpdateState returns at once.
        foreach (Ability ability in abilities)
        {
            ability.UpdateState();
        }
    }

    public static Ability GetAbility(AbilityType abilityType)
    {
        return abilities[(int)abilityType];
    }

    public static Ability[] GetAbilities()
    {
        return abilities;
    }

    public static bool IsAbilityActive(AbilityType abilityType)
    {
        return GetAbility(abilityType).GetState() == Ability.State.Active;
    }

    public static int GetPurchasedAbilityTotal()
    {
        return purchasedAbilities;
    }

    /// <summary>
    /// The price of the next ability; nothing is left to buy once all are owned.
    /// </summary>
    public static double LevelUpCost()
    {
        return purchasedAbilities < abilities.Length ? abilities[purchasedAbilities].cost : double.MaxValue;
    }

    public static void BuyAbility()
    {
        // The price is read before PurchaseNext raises the count, so the gold removed is the price
        // of the ability just bought.
        double cost = LevelUpCost();
        // The explicit count check stops an index past the end in PurchaseNext once all nine are
        // owned.
        if (purchasedAbilities >= abilities.Length || !GoldBank.CanAfford(cost))
        {
            return;
        }

        PurchaseNext();
        GoldBank.RemoveGold(cost);
        instance.onAbilityChanged.Invoke();
    }

    /// <summary>
    /// The count goes up before onPurchased, whose listeners read it.
    /// </summary>
    private static void PurchaseNext()
    {
        purchasedAbilities++;
        abilities[purchasedAbilities - 1].Purchase();
        // After the last ability there is nothing further to offer.
        if (purchasedAbilities < abilities.Length)
        {
            abilities[purchasedAbilities].MakeAvailableForPurchase();
        }
    }

    public static void ActivateAbilityGroup(string quickKey)
    {
        // Only the owned prefix of the table is searched. Each quick key in the table is unique,
        // so at most one ability starts.
        for (int i = 0; i < purchasedAbilities; i++)
        {
            if (abilities[i].quickKey == quickKey)
            {
                Activate(abilities[i]);
            }
        }
    }

    public static void ActivateAll()
    {
        for (int i = 0; i < purchasedAbilities; i++)
        {
            Activate(abilities[i]);
        }
    }

    /// <summary>
    /// Only a ready ability starts. A shift is counted before onActivated, so heroes see it.
    /// </summary>
    private static void Activate(Ability ability)
    {
        if (ability.GetState() != Ability.State.Ready)
        {
            return;
        }

        // Placed after the Ready check, so a press while the shift is active or recharging adds
        // nothing to either count.
        if (ability.abilityType == AbilityType.DimensionShift)
        {
            dimensionShifts++;
            instance.statTotalDimensionShifts.value++;
        }
        ability.Activate();
    }

    public static int GetDimensionShifts()
    {
        return dimensionShifts;
    }

    /// <summary>
    /// Each shift multiplies DPS by the artifact's factor (1.05 at level 0).
    /// </summary>
    public static double GetDimensionShiftMultiplier()
    {
        // Multiplies the artifact factor f once per shift: no shifts gives 1, and three shifts
        // give f³.
        return System.Math.Pow(Artifacts.GetDimensionShiftMultiplier(), dimensionShifts);
    }

    /// <summary>
    /// A new timeline owns no abilities and no shifts; the scene reload that follows rebuilds them.
    /// </summary>
    public static void DoTimeWarp()
    {
        // The ability objects and their timers are left as they are; only the counts reset.
        purchasedAbilities = 0;
        dimensionShifts = 0;
    }

    /// <summary>
    /// Timers are stored as seconds left, so they carry on after a restart.
    /// </summary>
    public JSONObject ToJson()
    {
        JSONObject json = new JSONObject();
        json.AddField("purchasedAbilities", purchasedAbilities);
        json.AddField("dimensionShifts", dimensionShifts);
        JSONObject timers = new JSONObject(JSONObject.Type.ARRAY);
        json.AddField("abilities", timers);
        // Timers are saved only for owned abilities, in table order, so entry i belongs to ability
        // i.
        for (int i = 0; i < purchasedAbilities; i++)
        {
            timers.Add(abilities[i].ToJson());
        }
        return json;
    }

    /// <summary>
    /// Safe to run twice: only abilities not yet owned are bought.
    /// </summary>
    public void FromJson(JSONObject json)
    {
        // The shift count is overwritten, while purchases only go forward from the current count.
        dimensionShifts = (int)json["dimensionShifts"].n;
        int purchased = (int)json["purchasedAbilities"].n;
        while (purchasedAbilities < purchased)
        {
            PurchaseNext();
        }

        JSONObject timers = json["abilities"];
        // Entries are matched by position with the owned abilities written by ToJson.
        for (int i = 0; i < timers.Count; i++)
        {
            abilities[i].FromJson(timers[i]);
        }
    }
}
