/*
 * Defines an upgrade: its level requirement, text, sprite, cost, stat mods and a three-step state.
 * Purchase and MakeAvailableForPurchase change the state and then raise UnityEvents, to which icon
 * widgets subscribe. Mods maps each Mod to a numeric amount, and IncreasesRank checks it for
 * rank-raising mods.
 */
using System.Collections.Generic;
using UnityEngine;

public class Upgrade
{
    public enum Mod
    {
        FireRate,
        HeroDPS,
        Projectiles,
        GoldFind,
        ClickDamage,
        UnitedFront,
        Promotion,
        Collider,
        CriticalChance,
        CriticalDamage,
        Splash,
        Training,
        SpecOps
    }

    public enum State
    {
        Disabled,
        AvailableForPurchase,
        Purchased
    }

    public int upgradeId;
    public int levelRequired;
    public string shortName;
    public string description;
    /// <summary>
    /// When set, callers use this instead of the description field, and call it each time to get
    /// the current text.
    /// </summary>
    public DescriptionDelegate descriptionDelegate;
    
    public Sprite sprite;

    public double cost;
    public Mods mods;

    /// <summary>
    /// Has one amount per Mod key.
    /// </summary>
    public class Mods : Dictionary<Mod, double>
    {
        public Mods() { }

        public void CopyFrom( Mods other )
        {
            foreach( KeyValuePair<Mod, double> kvp in other )
            {
                // Add throws on a key that is already present, so the target must not already hold
                // any of the keys in other.
                Add( kvp.Key, kvp.Value );
            }
        }
    }

    public UpgradeDateEvent onPurchased = new UpgradeDateEvent();
    public UpgradeDateEvent onAvailableForPurchase = new UpgradeDateEvent();

    public class UpgradeDateEvent : UnityEngine.Events.UnityEvent { }

    /// <summary>
    /// Starts as Disabled, the enum's first value.
    /// </summary>
    private State state;

    public Upgrade()
    {
        mods = new Mods();
    }

    /// <summary>
    /// Copies the mods, level, names, description and sprite. The cost, id, description delegate
    /// and state keep their defaults.
    /// </summary>
    public Upgrade( Upgrade other )
    {
        mods = new Mods();
        mods.CopyFrom( other.mods );
        levelRequired = other.levelRequired;
        shortName = other.shortName;
        description = other.description;        
        sprite = other.sprite;
    }

    public Upgrade( int levelRequired, string shortName, string description, Sprite sprite, Mods mods )
    {
        this.levelRequired = levelRequired;
        this.shortName = shortName;
        this.description = description;
        this.sprite = sprite;
        // Keeps the given Mods instance, so later changes to it show up in this upgrade.
        this.mods = mods;
    }

    public void Purchase()
    {
        // The state is set before the event fires, so listeners already see IsPurchased as true.
        state = State.Purchased;
        onPurchased.Invoke();
    }

    public bool IsPurchased()
    {
        return state == State.Purchased;
    }

    public State GetState()
    {
        return state;
    }

    public void MakeAvailableForPurchase()
    {
        state = State.AvailableForPurchase;
        onAvailableForPurchase.Invoke();
    }

    public bool IncreasesRank()
    {
        return mods.ContainsKey( Mod.Promotion ) || mods.ContainsKey( Mod.Training ) || mods.ContainsKey( Mod.SpecOps );
    }

    public delegate string DescriptionDelegate();
}
