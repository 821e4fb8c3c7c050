/*
 * Holds the rules for upgrades bought with time cubes. A static table, filled once in the static
 * constructor and indexed by the numeric value of ArtifactType, stores each kind's cost curve,
 * level cap, effect formula, display format and prerequisite kinds. Each Artifact instance pairs
 * one kind with its own level and lock flag. Start must run once every prerequisite can be looked
 * up through Artifacts.GetArtifact, because it subscribes to their onArtifactChanged events. After
 * that, a purchase raises this artifact's event, which makes its dependents recheck whether all of
 * their prerequisites have reached level 1. ToJson and FromJson persist only the kind and the
 * level.
 */
using UnityEngine;
using System;
using JSON_Library;
using CodeStage.AntiCheat.ObscuredTypes;

public class Artifact {

     /// <summary>
     /// Selects the row of dataList that this instance reads; FromJson can replace it.
     /// </summary>
     private ArtifactType artifactType;
     /// <summary>
     /// Shared by all instances, with one slot per enum value below Total, so there are 54 slots
     /// for values 0 through 53.
     /// </summary>
     private static Data[] dataList;

     /// <summary>
     /// The explicit numbers mark where each group starts, and the members after one count up from
     /// it. The static constructor fills dataList by these raw numbers rather than by name, so
     /// renumbering the enum changes which row a kind gets.
     /// </summary>
     public enum ArtifactType {
          Unknown = 0,

          GoldFind = 1,
          GoldFindRed,
          GoldFindWhite,
          GoldFindYellow,

          StartWave = 5,
          TimeCubeChance,
          TimeCubeFind,
          BossTimer,
          EnemiesToAdvance,

          GoldFindRainbowBlock = 10,
          GoldFindRainbowBall,

          RainbowBallChance = 12,
          RainbowConvertRed,
          RainbowEnemyChance,
          RainbowConvertWhite,
          RainbowConvertYellow,

          DamageTargeted = 17,
          DamageTargetedParticleBall,
          DamageTargetedRocketLauncher,
          DamageTargetedSpreadRifle,
          DamageTargetedFlakCannon,
          DamageTargetedPulsePistol,

          ClickDamageRed = 23,
          ClickDamageWhite,
          ClickDamageYellow,
          ClickDamage,
          CriticalStrikeChance,
          CriticalStrikeMultiplier,

          AbilityDuration_1 = 29,
          AbilityDuration_2,
          AbilityCooldown_1,
          AbilityCooldown_2,
          SpreadShots,
          RapidFire,
          TeamWork,
          Overcharge,
          AugmentedAim,
          ExplosiveShot,
          DimensionShift,
          GoldRush,

          TeamDPS = 41,
          PulsePistolDPS,
          FlakCannonDPS,
          SpreadRifleDPS,
          RocketLauncherDPS,
          ParticleBallDPS,
          RocketSplashDiagonal,
          NeverMissFlak,
          NeverMissSpread,
          ConvertWhiteToRed,
          ConvertYellowToWhite,
          ParticleCollider,
          StartingGold,

          /// <summary>
          /// Not a real kind; its value, 54, sets the size of dataList.
          /// </summary>
          Total,
     };

     /// <summary>
     /// Tuning row for one kind. Because this is a struct, dataList[i].field = x edits the array
     /// slot in place, while copying it into a local, as GetUpgradeCost does, gives a separate
     /// copy.
     /// </summary>
     private struct Data {
          public double baseCost;
          public double upgradeMultiplier;
          public double upgradeExponent;
          public double upgradeExponentScale;
          public uint maxLevel;
          public double baseValue;
          public double incValue;
          public ArtifactType[] requires;

          public delegate double CustomModValue( Data data, uint level );
          public CustomModValue customModValue;
          public delegate string CustomEffectString( double value );
          public CustomEffectString customEffectString;

          /// <summary>
          /// Fills the linear value fields and sets the cost defaults: multiplier 5, scale 1 and
          /// exponent 0, which selects the geometric cost formula in GetUpgradeCost. Callers
          /// overwrite these defaults afterwards where needed.
          /// </summary>
          public Data( double baseCost, uint maxLevel, double baseValue, double incValue, ArtifactType[] requires ) {
               this.baseCost = baseCost;
               this.maxLevel = maxLevel;
               this.baseValue = baseValue;
               this.incValue = incValue;
               this.requires = requires;
               this.customModValue = null;
               this.customEffectString = null;
               this.upgradeMultiplier = 5d;
               this.upgradeExponent = 0;
               this.upgradeExponentScale = 1d;
          }


     };

     static Artifact() {
          dataList = new Data[(int)ArtifactType.Total];

          // Unknown gets a placeholder row, so Start and the getters find a non-null requires
          // array for value 0.
          dataList[0] = new Data( 1, 1, 1, 1, new ArtifactType[] { } );

          // With exponent 3, scale 1.5 and multiplier 1, the cost is ceil(((level + 1) / 1.5)^3),
          // so level 0 costs 1 and level 2 costs 8.
          dataList[5] = new Data( 1, 200, 1, 10, new ArtifactType[] { } );
          dataList[5].upgradeExponent = 3;
          dataList[5].upgradeExponentScale = 1.5;
          dataList[5].upgradeMultiplier = 1;
          // No exponent is set, so the cost is geometric, ceil(2 * 1.125^level): level 0 costs 2
          // and level 1 costs ceil(2.25) = 3.
          dataList[6] = new Data( 2, 75, 25, 1, new ArtifactType[] { ArtifactType.StartWave } );
          dataList[6].upgradeMultiplier = 1.125;
          dataList[7] = new Data( 10, 10, 0, 10, new ArtifactType[] { ArtifactType.TimeCubeChance } );
          dataList[7].upgradeMultiplier = 3;
          dataList[8] = new Data( 1, 30, 30, 1, new ArtifactType[] { ArtifactType.StartWave } );
          dataList[8].upgradeMultiplier = 1.3;
          // The negative increment makes the value fall as the level rises, from 10 at level 0
          // down to 5 at the cap of 5.
          dataList[9] = new Data( 10, 5, 10, -1, new ArtifactType[] { ArtifactType.BossTimer } );


          // The cost is floor(ceil((level + 0.25)^3) * 1.08). Level 0 costs 1; at level 3,
          // ceil(34.33) = 35, and 35 times 1.08 is 37.8, which floors to 37.
          dataList[1] = new Data( 0.25, 100, 0, 3, new ArtifactType[] { } );
          dataList[1].upgradeExponent = 3;
          dataList[1].upgradeMultiplier = 1.08;
          dataList[2] = new Data( 0.25, 100, 1, 1, new ArtifactType[] { ArtifactType.GoldFind } );
          dataList[2].upgradeExponent = 3;
          dataList[2].upgradeMultiplier = 1;
          dataList[3] = new Data( 0.25, 100, 1, 1, new ArtifactType[] { ArtifactType.GoldFindRed } );
          dataList[3].upgradeExponent = 3;
          dataList[3].upgradeMultiplier = 10;
          dataList[4] = new Data( 0.25, 100, 1, 1, new ArtifactType[] { ArtifactType.GoldFindWhite } );
          dataList[4].upgradeExponent = 3;
          dataList[4].upgradeMultiplier = 25;
          dataList[10] = new Data( 0.25, 100, 1, 1, new ArtifactType[] { ArtifactType.GoldFindYellow } );
          dataList[10].upgradeExponent = 3;
          dataList[10].upgradeMultiplier = 30;
          dataList[11] = new Data( 15, 10, 1, 1, new ArtifactType[] { ArtifactType.GoldFindRainbowBlock } );
          // Entry 53 is StartingGold. Its value comes from the customModValue delegate set further
          // down, so GetModValue ignores the baseValue and incValue given here.
          dataList[53] = new Data( 1, 200, 1000, 10, new ArtifactType[] { ArtifactType.GoldFind } );
          dataList[53].upgradeExponent = 3;
          dataList[53].upgradeExponentScale = 1.5;
          dataList[53].upgradeMultiplier = 1;

          dataList[12] = new Data( 10, 5, 0, 10, new ArtifactType[] { ArtifactType.StartingGold } );
          dataList[13] = new Data( 15, 20, 0, 1, new ArtifactType[] { ArtifactType.RainbowBallChance } );
          dataList[14] = new Data( 20, 5, 5, 1, new ArtifactType[] { ArtifactType.RainbowConvertRed } );
          dataList[15] = new Data( 25, 20, 0, 1, new ArtifactType[] { ArtifactType.RainbowEnemyChance } );
          // Two prerequisites are listed, and both must be at level 1 or more before this row
          // unlocks.
          dataList[16] = new Data( 10000, 1, 0, 1, new ArtifactType[] { ArtifactType.GoldFindRainbowBall, ArtifactType.RainbowConvertWhite } );

          // Geometric cost with the default multiplier of 5, giving costs of 1, 5 and 25 for
          // levels 0, 1 and 2.
          dataList[17] = new Data( 1, 10, 0, 10, new ArtifactType[] { } );
          dataList[23] = new Data( 3, 10, 1, 1, new ArtifactType[] { ArtifactType.DamageTargeted } );
          dataList[24] = new Data( 6, 10, 1, 1, new ArtifactType[] { ArtifactType.ClickDamageRed } );
          dataList[27] = new Data( 9, 5, 0, 1, new ArtifactType[] { ArtifactType.ClickDamageWhite } );
          dataList[28] = new Data( 12, 5, 0, 1, new ArtifactType[] { ArtifactType.CriticalStrikeChance } );
          dataList[25] = new Data( 15, 10, 1, 1, new ArtifactType[] { ArtifactType.CriticalStrikeMultiplier } );
          dataList[21] = new Data( 2, 10, 1, 1, new ArtifactType[] { ArtifactType.DamageTargeted } );
          dataList[18] = new Data( 4, 10, 1, 1, new ArtifactType[] { ArtifactType.DamageTargetedFlakCannon } );
          dataList[19] = new Data( 6, 10, 1, 1, new ArtifactType[] { ArtifactType.DamageTargetedParticleBall } );
          dataList[20] = new Data( 8, 10, 1, 1, new ArtifactType[] { ArtifactType.DamageTargetedRocketLauncher } );
          dataList[22] = new Data( 10, 10, 1, 1, new ArtifactType[] { ArtifactType.DamageTargetedSpreadRifle } );
          dataList[26] = new Data( 10000, 1, 1, 1, new ArtifactType[] { ArtifactType.ClickDamageYellow, ArtifactType.DamageTargetedPulsePistol } );

          // The cost is ceil(((level + 1) / 10)^3), so level 9 costs 1 and level 19 costs 8. The
          // value is 1 + 0.2 * level.
          dataList[41] = new Data( 1, 500, 1, 0.2, new ArtifactType[] { } );
          dataList[41].upgradeExponent = 3;
          dataList[41].upgradeExponentScale = 10;
          dataList[41].upgradeMultiplier = 1;
          dataList[46] = new Data( 1, 500, 1, 1, new ArtifactType[] { ArtifactType.TeamDPS } );
          dataList[46].upgradeExponent = 3;
          dataList[46].upgradeExponentScale = 10;
          dataList[46].upgradeMultiplier = 1;
          dataList[45] = new Data( 1, 500, 1, 1, new ArtifactType[] { ArtifactType.ParticleBallDPS } );
          dataList[45].upgradeExponent = 3;
          dataList[45].upgradeExponentScale = 10;
          dataList[45].upgradeMultiplier = 1;
          dataList[44] = new Data( 1, 500, 1, 1, new ArtifactType[] { ArtifactType.RocketLauncherDPS } );
          dataList[44].upgradeExponent = 3;
          dataList[44].upgradeExponentScale = 10;
          dataList[44].upgradeMultiplier = 1;
          dataList[43] = new Data( 1, 500, 1, 1, new ArtifactType[] { ArtifactType.SpreadRifleDPS } );
          dataList[43].upgradeExponent = 3;
          dataList[43].upgradeExponentScale = 10;
          dataList[43].upgradeMultiplier = 1;
          dataList[42] = new Data( 1, 500, 1, 1, new ArtifactType[] { ArtifactType.FlakCannonDPS } );
          dataList[42].upgradeExponent = 3;
          dataList[42].upgradeExponentScale = 10;
          dataList[42].upgradeMultiplier = 1;

          dataList[47] = new Data( 5, 1, 0, 1, new ArtifactType[] { ArtifactType.TeamDPS } );
          dataList[48] = new Data( 10, 1, 0, 1, new ArtifactType[] { ArtifactType.RocketSplashDiagonal } );
          dataList[50] = new Data( 15, 5, 0, 1, new ArtifactType[] { ArtifactType.NeverMissFlak } );
          dataList[52] = new Data( 20, 1, 1, 1, new ArtifactType[] { ArtifactType.ConvertWhiteToRed } );
          dataList[49] = new Data( 25, 1, 0, 1, new ArtifactType[] { ArtifactType.ParticleCollider } );
          dataList[51] = new Data( 10000, 1, 0, 1, new ArtifactType[] { ArtifactType.ParticleBallDPS, ArtifactType.NeverMissSpread } );

          dataList[29] = new Data( 1, 15, 0, 1, new ArtifactType[] { } );
          dataList[33] = new Data( 2, 2, 3, 1, new ArtifactType[] { ArtifactType.AbilityDuration_1 } );
          dataList[31] = new Data( 4, 25, 0, 1, new ArtifactType[] { ArtifactType.SpreadShots } );
          dataList[36] = new Data( 6, 5, 5, 1, new ArtifactType[] { ArtifactType.AbilityCooldown_1 } );
          dataList[38] = new Data( 8, 5, 3, 1, new ArtifactType[] { ArtifactType.Overcharge } );
          dataList[30] = new Data( 10, 15, 0, 1, new ArtifactType[] { ArtifactType.ExplosiveShot } );
          dataList[34] = new Data( 2, 10, 10, 1, new ArtifactType[] { ArtifactType.AbilityDuration_1 } );
          dataList[40] = new Data( 4, 2, 2, 1, new ArtifactType[] { ArtifactType.RapidFire } );
          // The value is 1.5 + 0.1 * level, shown with one decimal by the delegate set at the end;
          // level 3 gives 1.8.
          dataList[37] = new Data( 6, 5, 1.5, 0.1, new ArtifactType[] { ArtifactType.GoldRush } );
          dataList[32] = new Data( 8, 25, 0, 1, new ArtifactType[] { ArtifactType.AugmentedAim } );
          dataList[35] = new Data( 10, 4, 2, 1, new ArtifactType[] { ArtifactType.AbilityCooldown_2 } );
          dataList[39] = new Data( 1000, 5, 5, 1, new ArtifactType[] { ArtifactType.TeamWork, ArtifactType.AbilityDuration_2 } );

          // Level 0 yields 0. Otherwise the delegate reads arena HP at level * 10 + 1, so level 1
          // reads 11, and returns that HP divided by 15 and multiplied by 10.
          dataList[53].customModValue = delegate( Data data, uint level ) {
               if ( level == 0 ) {
                    return 0;
               }

               ulong baseLevel = ( level * 10 ) + 1;
               double hp = Arena.GetArenaHP( (int)baseLevel );
               return ( hp / 15 ) * 10;
          };

          // A single shared delegate formats large numbers through ClickerUtils for the DPS rows
          // 42 to 46 and for StartingGold.
          Data.CustomEffectString shortenerFormatString = delegate( double value ) {
               return ClickerUtils.FormatValue( value );
          };
          dataList[42].customEffectString = shortenerFormatString;
          dataList[43].customEffectString = shortenerFormatString;
          dataList[44].customEffectString = shortenerFormatString;
          dataList[45].customEffectString = shortenerFormatString;
          dataList[46].customEffectString = shortenerFormatString;
          dataList[53].customEffectString = shortenerFormatString;

          // TeamDPS values under 100 keep one decimal, so level 10 shows as 3.0. From 100 upward
          // the shared shortener takes over.
          dataList[41].customEffectString = delegate( double value ) {
               if ( value < 100 ) {
                    return value.ToString( "0.0" );
               }

               return ClickerUtils.FormatValue( value );
          };
          dataList[37].customEffectString = ( double value ) => {
               return value.ToString( "0.0" );
          };
     }

     public Artifact( ArtifactType artifactType ) {
          this.artifactType = artifactType;
     }

     /// <summary>
     /// Both fields use the anti-cheat library's obscured types and are cast to uint or bool when
     /// read. Instance field initializers run before the constructor body, so every artifact starts
     /// at level 0 and locked.
     /// </summary>
     private ObscuredUInt level = (uint)0;
     private ObscuredBool isLocked = true;

     /// <summary>
     /// Checks the current lock, then subscribes to each prerequisite's change event so that a
     /// later purchase of a prerequisite triggers a recheck here.
     /// </summary>
     public void Start() {
          RecalculateIsLocked();
          for ( int i = 0; i < dataList[(int)artifactType].requires.Length; ++i ) {
               ArtifactType targetType = dataList[(int)artifactType].requires[i];
               Artifacts.GetArtifact( targetType ).onArtifactChanged.AddListener( OnRequiredArtifactChanged );
          }
     }

     private void OnRequiredArtifactChanged() {
          RecalculateIsLocked();
     }

     /// <summary>
     /// Returns the price of moving from the current level to the next. A nonzero exponent selects
     /// the polynomial curve floor(ceil(((level + baseCost) / scale)^exponent) * multiplier);
     /// otherwise the geometric curve ceil(multiplier^level * baseCost) applies. Either result is
     /// truncated to ulong.
     /// </summary>
     public ulong GetUpgradeCost() {
          Data data = dataList[(int)artifactType];
          if ( data.upgradeExponent != 0 ) {
               return (ulong)( System.Math.Floor( System.Math.Ceiling( System.Math.Pow( ( (uint)level + data.baseCost ) / data.upgradeExponentScale, data.upgradeExponent ) ) * data.upgradeMultiplier ) );
          }

          return (ulong)System.Math.Ceiling( System.Math.Pow( data.upgradeMultiplier, (uint)level ) * data.baseCost );
     }

     public double GetModValue() {
          return GetModValue( (uint)level );
     }
     /// <summary>
     /// Computes the effect at any level, so it also serves previews of other levels. It uses the
     /// row's delegate when one is set, and otherwise baseValue + incValue * checkLevel; for
     /// example, base 10 and increment -1 give 7 at level 3.
     /// </summary>
     public double GetModValue( uint checkLevel ) {
          if ( dataList[(int)artifactType].customModValue != null ) {
               return dataList[(int)artifactType].customModValue( dataList[(int)artifactType], checkLevel );
          }

          return dataList[(int)artifactType].baseValue + ( dataList[(int)artifactType].incValue * checkLevel );
     }
     public uint GetLevel() {
          return (uint)level;
     }
     public uint GetMaxLevel() {
          return dataList[(int)artifactType].maxLevel;
     }
     public bool IsLocked() {
          return isLocked;
     }

     /// <summary>
     /// Unlocking is one-way: once isLocked is false this returns at once, so a prerequisite that
     /// later drops back to level 0 does not relock it. A row with no prerequisites unlocks on the
     /// first call. Otherwise every listed kind must be above level 0, and on unlocking the event
     /// fires so that this artifact's own dependents recheck as well.
     /// </summary>
     private void RecalculateIsLocked() {
          if ( !isLocked ) {
               return;
          }

          if ( dataList[(int)artifactType].requires.Length == 0 ) {
               isLocked = false;
               onArtifactChanged.Invoke();
               return;
          }

          int metRequirements = 0;
          for ( int i = 0; i < dataList[(int)artifactType].requires.Length; ++i ) {
               ArtifactType targetType = dataList[(int)artifactType].requires[i];
               if ( Artifacts.GetArtifact( targetType ).GetLevel() > 0 ) {
                    ++metRequirements;
               }
          }
          isLocked = ( metRequirements < dataList[(int)artifactType].requires.Length );
          if ( !isLocked ) {
               onArtifactChanged.Invoke();
          }
     }

     /// <summary>
     /// A maxLevel of 0 is treated as having no cap.
     /// </summary>
     public bool IsMaxUpgraded() {
          if ( GetMaxLevel() == 0 ) {
               return false;
          }
          return level == GetMaxLevel();
     }

     /// <summary>
     /// Does nothing, without any signal, when the artifact is locked, at its cap or unaffordable.
     /// The cost is read before the level rises, so the player pays the price for the current
     /// level, and the event is raised last, after the cubes are removed.
     /// </summary>
     public void BuyUpgrade() {
          if ( isLocked ) {
               return;
          }
          if ( IsMaxUpgraded() ) {
               return;
          }
          ulong upgradeCost = GetUpgradeCost();
          if ( !NewGamePlus.CanAfford( upgradeCost ) ) {
               return;
          }
          ++level;
          NewGamePlus.RemoveTimeCubes( upgradeCost );
          VirtualPS.ArtifactBuy();
          onArtifactChanged.Invoke();
     }

     /// <summary>
     /// Only the level is zeroed; the lock flag stays as it is and no change event is raised.
     /// </summary>
     public void Respec() {
          level = (uint)0;
     }

     public string GetEffectString() {
          return GetEffectString( (uint)level );
     }

     /// <summary>
     /// The parameter hides the level field. Without a custom formatter, the value is rounded to a
     /// whole number with group separators, so 1234.6 shows as 1,235 in an English culture.
     /// </summary>
     public string GetEffectString( uint level ) {
          if ( dataList[(int)artifactType].customEffectString != null ) {
               return dataList[(int)artifactType].customEffectString( GetModValue( level ) );
          }

          return GetModValue( level ).ToString( "#,##0" );
     }

     /// <summary>
     /// Writes the kind as its integer value and the level as a float.
     /// </summary>
     public JSONObject ToJson() {
          JSONObject obj = new JSONObject();
          obj.AddField( "artifactType", (int)artifactType );
          obj.AddField( "level", (float)(uint)level );
          return obj;
     }

     /// <summary>
     /// Overwrites both the kind and the level from the stored numbers, truncating the level back
     /// to uint. It then raises the change event so that dependents recheck their locks, but this
     /// artifact's own lock flag is not recomputed here.
     /// </summary>
     public void FromJson( JSONObject json ) {
          artifactType = (Artifact.ArtifactType)(int)json["artifactType"].n;
          level = (uint)json["level"].n;
          onArtifactChanged.Invoke();
     }

     /// <summary>
     /// A parameterless UnityEvent, so listeners receive no data and must query the artifact
     /// themselves.
     /// </summary>
     public class ArtifactEvent : UnityEngine.Events.UnityEvent {

     }
     public ArtifactEvent onArtifactChanged = new ArtifactEvent();

}
