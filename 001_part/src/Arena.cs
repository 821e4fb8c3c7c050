/*
 * Runs the wave-based arena: it builds each enemy group from a voxel shape sized to the wave's HP,
 * tracks kills and boss timers, and moves between waves. Control runs in a loop: StartArena
 * launches a coroutine that calls SpawnEnemy; each death goes through OnEnemyDeath; once the group
 * is cleared, a finish coroutine calls StartArena again or NextArena. Static accessors read one
 * shared instance, which Awake assigns, so other components can query wave state and subscribe to
 * the ArenaEvents. These events are created in Awake, so listeners must subscribe later, for
 * example in their own Start. Wave progress and collected time cubes round-trip through ToJson and
 * FromJson.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using JSON_Library;
using UnityEngine;
using UnityEngine.Events;
using Random = UnityEngine.Random;

public class Arena : MonoBehaviour
{
    /// <summary>
    /// Enemy type codes. The first three also index the per-type arrays, such as enemiesRequired,
    /// rainbowsRequired and voxelModel.blocks. TIME_CUBE is only passed to SpawnBlock.
    /// </summary>
    private const int RED = 0;
    private const int WHITE = 1;
    private const int YELLOW = 2;
    private const int RAINBOW = 3;
    private const int TIME_CUBE = 4;
    
    public GameObject boxEnemyPrefab;
    public Stats stats;
    public UIAlerts uiAlerts;
    
    private Stats.Stat totalKills;
    private Stats.Stat totalRedKills;
    private Stats.Stat totalWhiteKills;
    private Stats.Stat totalGoldKills;
    private Stats.Stat totalRainbowKills;
    private Stats.Stat statMaxArena;
    private Stats.Stat statTimelineMaxWave;
    /// <summary>
    /// maxBlocks counts the blocks spawned for the current group and destroyedBlocks counts those
    /// killed; the group is cleared when destroyedBlocks reaches maxBlocks.
    /// </summary>
    private int maxBlocks;
    private int destroyedBlocks;
    private double totalArenaHP;
    
    /// <summary>
    /// bossStopTimer is the Time.time deadline for the running boss. bossTimerStoppedAt is what
    /// GetBossTimeRemaining reports when no boss fight is active.
    /// </summary>
    private float bossStopTimer;
    private bool fightingBoss;
    private float bossTimerStoppedAt;
    /// <summary>
    /// Counts cleared groups on the current wave. It is reset to 0 on every wave change and
    /// compared against EnemyKillsNeededToAdvance.
    /// </summary>
    private int arenaEnemyKills;

    public class ArenaEvent : UnityEvent
    {
    }

    private static Arena instance;
    public static ArenaEvent onNextArena = null;
    public static ArenaEvent onPrevArena = null;
    public static ArenaEvent onMajorBossDestroyed = null;
    public static ArenaEvent onMiniBossDestroyed = null;
    public static ArenaEvent onMajorBossSpawned = null;
    public static ArenaEvent onMiniBossSpawned = null;
    public static ArenaEvent onEnemySpawned = null;

    public static int availableEnemies = 0;

    private ObscuredInt arenaIndex = 1;
    private ObscuredInt maxArenaIndex = 1;

    private List<BoxEnemy> boxEnemies = new List<BoxEnemy>();
    /// <summary>
    /// Wave numbers whose time cube was destroyed, so ShouldSpawnTimeCube does not offer that
    /// wave's cube again until DoTimeWarp clears the list.
    /// </summary>
    private List<int> timeCubesCollectedOnArenas = new List<int>();
    private bool firstPlay = true;
    private IEnumerator startArenaCoroutine;
    /// <summary>
    /// Counts down once per SpawnEnemy; Resources.UnloadUnusedAssets runs on every tenth spawn.
    /// </summary>
    private int garbageCollectionCountdown = 10;
    private bool runningFinishAnimation;

    public static List<BoxEnemy> GetBoxEnemies()
    {
        return instance.boxEnemies;
    }

    
    /// <summary>
    /// Parallel to TIME_CUBE_BOSS_COUNTS by index: reaching wave 250 gives 40 cubes.
    /// GetTimeCubeBossWave only walks the length of the first array.
    /// </summary>
    private static int[] TIME_CUBE_BOSS_WAVES = new[] {100, 250, 500, 1000, 2000, 4000, 8000};
    private static int[] TIME_CUBE_BOSS_COUNTS = new[] {10, 40, 100, 250, 600, 1500, 3000, 4000};
    
    
    
    /// <summary>
    /// Every fifth wave is a boss wave and every tenth is a major boss, so wave 10 passes both
    /// checks and wave 15 passes only this one.
    /// </summary>
    public static bool IsBossArena()
    {
        return (int) instance.arenaIndex % 5 == 0;
    }
    
    public static bool IsMajorBossArena()
    {
        return (int) instance.arenaIndex % 10 == 0;
    }

    public static bool IsFirstArenaAfterMajorBoss()
    {
        return (int) instance.arenaIndex % 10 == 1;
    }

    private static bool IsFirstEnemy()
    {
        return instance.arenaEnemyKills == 0;
    }

    public static int GetCurArenaIndex()
    {
        return instance.arenaIndex;
    }

    public static int GetMaxArenaIndex()
    {
        return instance.maxArenaIndex;
    }

    /// <summary>
    /// While a boss is being fought, this counts down to the deadline and is clamped at 0.
    /// Otherwise it returns the time saved by FinishBossArena (what was left on the kill) or 0
    /// after FailBossArena.
    /// </summary>
    public static float GetBossTimeRemaining()
    {
        if (instance.fightingBoss == false)
        {
            return instance.bossTimerStoppedAt;
        }

        return Mathf.Max(0f, instance.bossStopTimer - Time.time);
    }

    public static float GetBossTimeTotal()
    {
        return Artifacts.GetBossTime();
    }

    /// <summary>
    /// Kills still needed before the wave advances, never below 0.
    /// </summary>
    public static int GetEnemiesRemaining()
    {
        return Mathf.Max(0, EnemyKillsNeededToAdvance() - instance.arenaEnemyKills);
    }

    private void Awake()
    {
        instance = this;
        onNextArena = new ArenaEvent();
        onPrevArena = new ArenaEvent();
        onMajorBossDestroyed = new ArenaEvent();
        onMajorBossSpawned = new ArenaEvent();
        onMiniBossSpawned = new ArenaEvent();
        onMiniBossDestroyed = new ArenaEvent();
        onEnemySpawned = new ArenaEvent();
    }

    private void Start()
    {
        totalKills = stats.GetStat("Total Kills");
        totalRedKills = stats.GetStat("Total Red Kills");
        totalWhiteKills = stats.GetStat("Total White Kills");
        totalGoldKills = stats.GetStat("Total Gold Kills");
        totalRainbowKills = stats.GetStat("Total Rainbow Kills");
        statMaxArena = stats.GetStat("Max Arena");
        statTimelineMaxWave = stats.GetStat("Timeline Max Wave");
        StartArena();
    }

    public static double GetArenaHP()
    {
        return GetArenaHP(instance.arenaIndex);
    }
    
    /// <summary>
    /// HP grows by a factor of 1.6 per wave up to wave 130. Boss waves are ten times stronger and a
    /// linear 10 per wave is added. Example: wave 2 gives ceil(10·1.6 + 10) = 26, which is then
    /// bumped to 30. Wave 5 (boss) gives ceil(100·1.6⁴ + 40) = ceil(695.36) = 696.
    /// </summary>
    public static double GetArenaHP(int level)
    {
        var isBossLevel = level % 5 == 0;
        
        double totalHp = 10;
        
        int previousLevel = Mathf.Min(130, level);
        
        double hp = Math.Ceiling((isBossLevel ? 10 : 1) * totalHp * Math.Pow(1.6, previousLevel - 1) + (level - 1) * 10);
        
        int previousLevelFounder = Mathf.Min(500, level);
        
        // Past wave 130 the exponent is frozen and each extra wave multiplies by 1.25, up to wave
        // 500. After that each wave multiplies by 1.125. These factors are applied after the
        // rounding above, so the result may not be a whole number.
        if (level > 130)
        {
            hp *= Math.Pow(1.25, previousLevelFounder - 130);
            if (level > 500)
            {
                hp *= Math.Pow(1.125, level - 500);
            }
        }

        // Only waves 2 and 3 produce exactly 26 and 46 (wave 3 gives ceil(25.6 + 20) = 46), so
        // this rounds those two early values up to 30 and 50.
        if (hp == 26)
        {
            hp = 30;
        }
        else if (hp == 46)
        {
            hp = 50;
        }
        
        return hp;
    }
    
    private void Update()
    {
        // FailBossArena clears fightingBoss before its first yield, so this starts at most one
        // failure coroutine per timeout.
        if (fightingBoss && Time.time >= bossStopTimer)
        {
            StartCoroutine(FailBossArena());
        }
    }
    
    private void StartArena()
    {
        // Stops a spawn coroutine still waiting in its delay, so two overlapping calls cannot
        // spawn two enemy groups.
        if (startArenaCoroutine != null)
        {
            StopCoroutine(startArenaCoroutine);
            startArenaCoroutine = null;
        }
        
        startArenaCoroutine = StartArenaCoroutine();
        StartCoroutine(startArenaCoroutine);
    }
    
    private IEnumerator StartArenaCoroutine()
    {
        // Records the highest wave reached and the current wave in stats each time a group starts,
        // including respawns on the same wave.
        statMaxArena.value = Mathf.Max((int) statMaxArena.value, arenaIndex);
        statTimelineMaxWave.value = (int) arenaIndex;
        
        // Pauses 2 seconds on the very first start and when entering the wave after a major boss.
        // The IsFirstEnemy check skips the pause on respawns within that wave.
        if (firstPlay || (IsFirstArenaAfterMajorBoss() && IsFirstEnemy()))
        {
            firstPlay = false;
            yield return new WaitForSeconds(2);
        }
        
        if (IsBossArena())
        {
            if (IsMajorBossArena())
            {
                onMajorBossSpawned.Invoke();
            }
            else
            {
                onMiniBossSpawned.Invoke();
            }
            
            // The boss deadline starts after the optional pause, so the delay does not eat into
            // the boss time.
            bossStopTimer = Time.time + GetBossTimeTotal();
            fightingBoss = true;
        }

        SpawnEnemy();

        destroyedBlocks = 0;
    }

    /// <summary>
    /// Rainbow groups never appear on boss waves or as the first group of a wave; otherwise they
    /// appear with the chance from Artifacts.
    /// </summary>
    private bool ShouldSpawnRainbowEnemy()
    {
        // no rainbow enemies on boss stages.
        if (arenaIndex % 5 == 0)
        {
            return false;
        }
        
        // never spawn a rainbow enemy on first enemy
        if (arenaEnemyKills == 0)
        {
            return false;
        }

        var spawn = Random.value < Artifacts.GetRainbowEnemyChance();
        
        return spawn;
    }
    
    private bool IsVeryFirstEnemy()
    {
        return arenaIndex == 1 && IsFirstEnemy();
    }

    /// <summary>
    /// Builds one enemy group. It asks VoxelLibrary for a shape whose HP fits the wave, which fills
    /// enemiesRequired per type and minExtraHP. It then places blocks in one of four ways: a single
    /// fixed block for the very first enemy of the game, an all-rainbow group, a normal group laid
    /// out on the shape, or random positions when no shape is returned. Finally it sorts boxEnemies
    /// and raises onEnemySpawned.
    /// </summary>
    private void SpawnEnemy()
    {
        if (--garbageCollectionCountdown <= 0)
        {
            Resources.UnloadUnusedAssets();
            garbageCollectionCountdown = 10;
        }
        
        double hp = GetArenaHP();
        totalArenaHP = 0;
        maxBlocks = 0;
        // Major boss waves ask for a larger shape: a size range of 100 to 120 instead of 40 to 60.
        int shapeSize = (int) arenaIndex % 10 == 0 ? 100 : 40;
        
        if ((int) arenaIndex % 10 == 0)
        {
            // Seeds Unity's global random generator from the time-warp count, the save's unique id
            // and the wave. Random draws that follow in this spawn then repeat for the same
            // inputs.
            Random.seed = (int) (stats.GetStat("Total Time Warps").value * 867) + SaveLoad.uniqueId + (int) arenaIndex / 5;
        }

        var enemiesRequired = new int[3];
        var rainbowsRequired = GetRainbowsRequired();
        double minExtraHP = 0;
        VoxelLibrary.VoxelModel voxelModel = VoxelLibrary.GetVoxelModelForHP(hp, enemiesRequired, ref minExtraHP,
            shapeSize, shapeSize + 20, (int) arenaIndex);

        TransformEnemies(enemiesRequired);

        if (IsVeryFirstEnemy())
        {
            // The very first enemy of wave 1 is a single block at a fixed position with
            // minExtraHP. It is rainbow only if an artifact converts red blocks to rainbow.
            var pos = new Vector3(-3.8f, 2.84f, 0.05f);
            if (rainbowsRequired[0] > 0)
            {
                SpawnBlock(pos, minExtraHP, RAINBOW);
            }
            else
            {
                // always preset a red first enemy, otherwise it's impossible to bigtap
                SpawnBlock(pos, minExtraHP, RED);
            }
        }
        else if (voxelModel != null && ShouldSpawnRainbowEnemy())
        {
            // Centres the shape on x and z, keeps its base at y = 0, and shifts by half a block.
            // Positions are mirrored on z after the offset.
            var halfSize = voxelModel.size / 2;
            halfSize.y = 0;
            halfSize.x -= 0.5f;
            halfSize.z -= 0.5f;

            // Every block of the three typed sets becomes a rainbow enemy, each with the base
            // minExtraHP.
            for (int type = 0; type < 3; type++)
            {
                foreach (Vector3 b in voxelModel.blocks[type])
                {
                    Vector3 pos = b - halfSize;
                    pos.z *= -1;
                    SpawnBlock(pos, minExtraHP, RAINBOW);
                }
            }
        }
        else if (voxelModel != null)
        {
            var halfSize = voxelModel.size / 2;
            halfSize.y = 0;
            halfSize.x -= 0.5f;
            halfSize.z -= 0.5f;
            
            // Per-type cursors into voxelModel.blocks. Index 3 is the set used once the typed sets
            // run out.
            int[] spawnedBlocks = new int[4];
            
            // spawn a time cube.
            int timeCubeCount = ShouldSpawnTimeCube();
            if (timeCubeCount > 0)
            {
                // The time cube takes the first yellow slot and one yellow requirement. Its HP
                // matches a yellow block, minExtraHP·100, and it also reports to
                // OnTimeCubeDestroyed.
                Vector3 pos = voxelModel.blocks[YELLOW][spawnedBlocks[YELLOW]] - halfSize;
                pos.z *= -1;
                
                enemiesRequired[YELLOW]--;
                spawnedBlocks[YELLOW]++;

                double goldHp = minExtraHP * Math.Pow(10, YELLOW);
                
                var boxEnemy = SpawnBlock(pos, goldHp, TIME_CUBE);
                boxEnemy.timeCubeCount = timeCubeCount;
                boxEnemy.OnDeath += OnTimeCubeDestroyed;
            }

            for (int i = 0; i < 3; i++)
            {
                // Each type's HP is ten times the one below: red gets minExtraHP, white
                // minExtraHP·10, yellow minExtraHP·100.
                double extraHP = minExtraHP * Math.Pow(10, i);

                // spawn required enemies of each type starting from the same enemy type as the block set
                while (enemiesRequired[i] > 0 && spawnedBlocks[i] < voxelModel.blocks[i].Length)
                {
                    Vector3 pos = Vector3.zero;

                    pos = voxelModel.blocks[i][spawnedBlocks[i]] - halfSize;
                    pos.z *= -1;

                    spawnedBlocks[i]++;

                    if (rainbowsRequired[i] > 0)
                    {
                        rainbowsRequired[i]--;
                        SpawnBlock(pos, minExtraHP, RAINBOW);
                    }
                    else
                    {
                        SpawnBlock(pos, extraHP, i);
                    }

                    enemiesRequired[i]--;
                }
            }

            // spawn extra enemies starting from a higher level
            for (int i = 2; i >= 0; i--)
            {
                // spawn extra enemies starting from a higher level. 
                int otherType1 = (i + 1) % 3;
                int otherType2 = (i + 2) % 3;
                
                double extraHP = minExtraHP * Math.Pow(10, i);
                while (enemiesRequired[i] > 0)
                {
                    Vector3 pos = Vector3.zero;

                    // try to spawn hp blocks.
                    if (spawnedBlocks[otherType1] < voxelModel.blocks[otherType1].Length)
                    {
                        pos = voxelModel.blocks[otherType1][spawnedBlocks[otherType1]] - halfSize;
                        spawnedBlocks[otherType1]++;
                    }
                    else if (spawnedBlocks[otherType2] < voxelModel.blocks[otherType2].Length)
                    {
                        pos = voxelModel.blocks[otherType2][spawnedBlocks[otherType2]] - halfSize;
                        spawnedBlocks[otherType2]++;
                    } 
                    // if out of hp blocks, spawn any random block
                    else if (spawnedBlocks[3] < voxelModel.blocks[3].Length)
                    {
                        pos = voxelModel.blocks[3][spawnedBlocks[3]] - halfSize;
                        spawnedBlocks[3]++;
                    }

                    pos.z *= -1;

                    // A zero position means every slot set was exhausted. No block spawns, but the
                    // requirement is still consumed, so this loop always ends.
                    if (pos != Vector3.zero)
                    {
                        if (rainbowsRequired[i] > 0)
                        {
                            rainbowsRequired[i]--;
                            SpawnBlock(pos, minExtraHP, RAINBOW);
                        }
                        else
                        {
                            SpawnBlock(pos, extraHP, i);
                        }
                    }

                    enemiesRequired[i]--;
                }
            }
        }
        else
        {
            // fall back to random block spawns
            SpawnRandomBlocks(minExtraHP, enemiesRequired, rainbowsRequired);
        }

        // make sure the enemies are sorted 
        boxEnemies.Sort((a, b) =>
        {
            // first, sort by x position
            int result = a.transform.localPosition.x.CompareTo(b.transform.localPosition.x);

            if (result == 0)
            {
                // on same horizontal location. pick the enemy of lower type so that the highest HP one shows up
                result = a.GetHP().CompareTo(b.GetHP());

                if (result == 0)
                {
                    // if same type, sort bottom to top
                    result = -a.transform.localPosition.y.CompareTo(b.transform.localPosition.y);
                }
            }

            return result;
        });

        onEnemySpawned.Invoke();
    }

    /// <summary>
    /// Artifact conversions move requirements down one tier, yellow to white first and then white
    /// to red, so converted yellows can become red. Each loop stops early when the source count
    /// hits 0. Example: counts {2,1,1}, one yellow and two white conversions give {2,2,0} and then
    /// {4,0,0}.
    /// </summary>
    void TransformEnemies(int[] enemiesRequired)
    {
        for (int i = 0; i < Artifacts.GetConvertYellowToWhite(); i++)
        {
            if (enemiesRequired[2] > 0)
            {
                enemiesRequired[2]--;
                enemiesRequired[1]++;
            }
            else
            {
                break;
            }
        }
        
        for (int i = 0; i < Artifacts.GetConvertWhiteToRed(); i++)
        {
            if (enemiesRequired[1] > 0)
            {
                enemiesRequired[1]--;
                enemiesRequired[0]++;
            }
            else
            {
                break;
            }
        }
    }

    /// <summary>
    /// Per-type counts of blocks to turn rainbow, indexed like enemiesRequired and consumed as
    /// blocks are placed.
    /// </summary>
    private int[] GetRainbowsRequired()
    {
        var rainbowsRequired = new int[3];
        rainbowsRequired[0] = Artifacts.GetCovertRedToRainbow();
        rainbowsRequired[1] = Artifacts.GetCovertWhiteToRainbow();
        rainbowsRequired[2] = Artifacts.GetCovertYellowToRainbow();
        return rainbowsRequired;
    }

    /// <summary>
    /// Returns the fixed cube count for the listed waves, or 0 for any other wave.
    /// </summary>
    public static int GetTimeCubeBossWave(int wave)
    {
        for (int i = 0; i < TIME_CUBE_BOSS_WAVES.Length; i++)
        {
            if (wave == TIME_CUBE_BOSS_WAVES[i])
            {
                return TIME_CUBE_BOSS_COUNTS[i];
            }
        }

        return 0;
    }

    /// <summary>
    /// Returns how many time cubes this group's cube carries, or 0 for none. Waves below 100 and
    /// waves whose cube was already collected get none, and listed waves always get their fixed
    /// count. Other waves need to be boss waves: every hundredth wave always gets one, and the rest
    /// pass a roll seeded by save, warp count and wave, so the outcome repeats for the same wave.
    /// </summary>
    private int ShouldSpawnTimeCube()
    {
        if (timeCubesCollectedOnArenas.Contains(arenaIndex))
        {
            return 0;
        }
        
        if (arenaIndex < 100)
        {
            return 0;
        }

        var bossWave = GetTimeCubeBossWave(arenaIndex);

        if (bossWave > 0)
        {
            return bossWave;
        }
        
        if (arenaIndex % 5 != 0)
        {
            return 0;
        }
        
        Random.seed = SaveLoad.uniqueId + (int) stats.GetStat("Total Time Warps").value * 1265 + (int) arenaIndex / 5;
        
        if (arenaIndex % 100 == 0 || Random.value <= Artifacts.GetTimeCubeChance())
        {
            return GetTimeCubesForWave(arenaIndex);
        }

        return 0;
    }

    /// <summary>
    /// Example: wave 105 with a multiplier of 1 gives floor((65/25)^1.3) = floor(3.46) = 3 cubes.
    /// </summary>
    public static int GetTimeCubesForWave(int wave)
    {
        return Mathf.FloorToInt(Mathf.Pow((wave - 40) / 25f, 1.3f) * Artifacts.GetTimeCubeMultiplier());
    }

    private void OnTimeCubeDestroyed(BoxEnemy target)
    {
        timeCubesCollectedOnArenas.Add(arenaIndex);
        uiAlerts.ShowMessage("Time Cubes Collected", $"{target.timeCubeCount} Time Cubes");
    }

    /// <summary>
    /// Each spawned block adds its HP to totalArenaHP and one to maxBlocks. It is parented to the
    /// arena, so positions are local to it, and it is registered for OnEnemyDeath.
    /// </summary>
    private BoxEnemy SpawnBlock(Vector3 pos, double hp, int enemyType)
    {
        totalArenaHP += hp;
        
        maxBlocks++;
        
        GameObject newBlock = Instantiate(boxEnemyPrefab);
        newBlock.transform.parent = transform;
        newBlock.transform.localPosition = pos;
        newBlock.transform.localRotation = Quaternion.identity;

        var boxEnemy = newBlock.GetComponent<BoxEnemy>();
        
        boxEnemy.SetMaxHP(hp, enemyType);
        boxEnemy.OnDeath += OnEnemyDeath;
        
        boxEnemies.Add(boxEnemy);

        return boxEnemy;
    }

    private void SpawnRandomBlocks(double minHP, int[] enemiesRequired, int[] rainbowsRequired)
    {
        List<Vector3> spawnedLocations = new List<Vector3>();

        for (int enemyType = RED; enemyType <= YELLOW; enemyType++)
        {
            double extraHP = minHP * Math.Pow(10, enemyType);
            
            while (enemiesRequired[enemyType] > 0)
            {
                // Random.Range with ints excludes the upper bound, so x and z span -3 to 2 and y
                // spans 0 to 6. The inner loop retries until it finds an unused cell, which means
                // it needs fewer required blocks than the 252 cells.
                Vector3 pos = new Vector3(Random.Range(-3, 3), Random.Range(0, 7), Random.Range(-3, 3));

                while (spawnedLocations.Contains(pos))
                {
                    pos = new Vector3(Random.Range(-3, 3), Random.Range(0, 7), Random.Range(-3, 3));
                }

                spawnedLocations.Add(pos);

                if (rainbowsRequired[enemyType] > 0)
                {
                    rainbowsRequired[enemyType]--;
                    // Rainbow blocks here keep the type's scaled HP, unlike the other paths, which
                    // give them minExtraHP.
                    SpawnBlock(pos, extraHP, RAINBOW);
                }
                else
                {
                    SpawnBlock(pos, extraHP, enemyType);
                }
                
                enemiesRequired[enemyType]--;
            }
        }
    }
    
    /// <summary>
    /// Destroys every remaining block and empties the list. Later OnEnemyDeath calls from those
    /// blocks are ignored because they are no longer listed.
    /// </summary>
    private void ClearEnemy()
    {
        foreach (BoxEnemy box in boxEnemies)
        {
            if (box != null && box.gameObject != null)
            {
                Destroy(box.gameObject);
            }
        }

        boxEnemies.Clear();
        
        destroyedBlocks = 0;
    }
    
    private void OnEnemyDeath(BoxEnemy target)
    {
        // Ignores deaths of blocks that were already cleared or removed, so one block cannot count
        // twice.
        if (!boxEnemies.Contains(target))
        {
            return;
        }
        
        totalKills.value++;
        // The time cube type has no case here, so it adds only to the total kill count.
        switch (target.enemyType)
        {
            case RED:
                totalRedKills.value++;
                break;
            case WHITE:
                totalWhiteKills.value++;
                break;
            case YELLOW:
                totalGoldKills.value++;
                break;
            case RAINBOW:
                totalRainbowKills.value++;
                break;
        }
        destroyedBlocks++;
        
        boxEnemies.Remove(target);

        // A group counts as cleared once kills reach the number of blocks spawned.
        if (destroyedBlocks >= maxBlocks)
        {
            // makes sure that the player also has to kill at least "availableEnemies" enemies to advance
            // this intentionally happens before we check if it's boss arena yet so that boss arenas count towards that requirement as well.
            // only increment the kills when opening the newest un-visited wave.
            if (IsOnHighestWave() || arenaEnemyKills == 0)
            {
                arenaEnemyKills++;
            }
            
            if (IsBossArena())
            {
                ClearEnemy();
                StartCoroutine(FinishBossArena());
            }
            else
            {
                // On a non-boss wave, the wave advances only after enough cleared groups;
                // otherwise the same wave respawns. On a lower wave, arenaEnemyKills stops at 1,
                // so these waves keep respawning unless one kill is enough.
                if (arenaEnemyKills >= EnemyKillsNeededToAdvance())
                {
                    ClearEnemy();
                    StartCoroutine(FinishRegularArena());
                }
                else
                {
                    ClearEnemy();
                    StartCoroutine(FinishRegularEnemy());
                }
            }
        }
    }

    private static int EnemyKillsNeededToAdvance()
    {
        return Artifacts.GetEnemyKillsNeededToAdvance();
    }
    
    /// <summary>
    /// Each finish coroutine sets runningFinishAnimation, so RequestNextArena and RequestPrevArena
    /// are refused until the pause ends and the next group starts.
    /// </summary>
    private IEnumerator FinishRegularEnemy()
    {
        runningFinishAnimation = true;
        yield return new WaitForSeconds(0.5f);
        StartArena();
        runningFinishAnimation = false;
    }
    
    private IEnumerator FinishRegularArena()
    {
        runningFinishAnimation = true;
        AwardFireworks.FireworkBronze();
        yield return new WaitForSeconds(0.5f);
        NextArena();
        runningFinishAnimation = false;
    }

    /// <summary>
    /// A failed boss keeps the same wave and its kill count, clears the board and restarts the wave
    /// after half a second.
    /// </summary>
    private IEnumerator FailBossArena()
    {
        runningFinishAnimation = true;
        bossTimerStoppedAt = 0;
        fightingBoss = false;

        ClearEnemy();

        yield return new WaitForSeconds(0.5f);

        StartArena();
        runningFinishAnimation = false;
    }
    
    private IEnumerator FinishBossArena()
    {
        runningFinishAnimation = true;
        // Must be read while fightingBoss is still true, so it captures the live countdown before
        // the timer stops.
        bossTimerStoppedAt = GetBossTimeRemaining();
        fightingBoss = false;
        AwardFireworks.FireworkGold();

        if (arenaIndex % 10 == 0)
        {
            onMajorBossDestroyed.Invoke();
        }
        else if (arenaIndex % 5 == 0)
        {
            onMiniBossDestroyed.Invoke();
        }

        yield return new WaitForSeconds(3.5f);

        NextArena();
        runningFinishAnimation = false;
    }

    /// <summary>
    /// Lets the player step forward only to waves already reached, not during a finish animation,
    /// and not past 3001.
    /// </summary>
    public static void RequestNextArena()
    {
        if (instance.arenaIndex >= instance.maxArenaIndex)
        {
            return;
        }
        if (instance.runningFinishAnimation)
        {
            return;
        }
        if (instance.arenaIndex >= 3001)
        {
            return;
        }
        instance.NextArena();
    }
    
    private void NextArena()
    {
        arenaIndex++;
        // Advancing from the highest wave raises maxArenaIndex; when replaying lower waves it
        // stays unchanged.
        maxArenaIndex = Mathf.Max(arenaIndex, maxArenaIndex);
        arenaEnemyKills = 0;
        fightingBoss = false;

        ClearEnemy();
        onNextArena.Invoke();

        StartArena();
    }
    
    public static void RequestPrevArena()
    {
        if (instance.arenaIndex <= 1)
        {
            return;
        }
        if (instance.runningFinishAnimation)
        {
            return;
        }
        instance.PrevArena();
    }
    
    private void PrevArena()
    {
        // Goes back at most to wave 1 and leaves maxArenaIndex as it is, so RequestNextArena can
        // step forward again.
        arenaIndex = Mathf.Max(arenaIndex - 1, 1);
        arenaEnemyKills = 0;
        fightingBoss = false;

        ClearEnemy();
        onPrevArena.Invoke();

        StartArena();
    }

    public static double RemainingArenaHP()
    {
        double hp = 0;

        foreach (BoxEnemy box in instance.boxEnemies)
        {
            hp += box.GetHP();
        }

        return hp;
    }

    public static double TotalArenaHP()
    {
        return instance.totalArenaHP;
    }

    /// <summary>
    /// Resets the current and highest wave to the artifact start wave and forgets collected time
    /// cubes, so their waves can offer cubes again. It does not respawn the arena itself.
    /// </summary>
    public static void DoTimeWarp()
    {
        instance.arenaIndex = Artifacts.GetStartWave();
        instance.maxArenaIndex = instance.arenaIndex;
        instance.timeCubesCollectedOnArenas.Clear();
    }

    public JSONObject ToJson()
    {
        JSONObject json = new JSONObject();
        
        json.AddField("arenaIndex", (int) arenaIndex);
        json.AddField("maxArenaIndex", (int) maxArenaIndex);

        JSONObject timeCubes = new JSONObject(JSONObject.Type.ARRAY);
        json.AddField("timeCubesCollectedOnArenas", timeCubes);
        foreach (int level in timeCubesCollectedOnArenas)
        {
            timeCubes.Add(level);
        }

        return json;
    }

    /// <summary>
    /// Restores the state written by ToJson. If maxArenaIndex is absent, it defaults to the loaded
    /// wave, and a missing cube list leaves the collected list empty.
    /// </summary>
    public void FromJson(JSONObject json)
    {
        arenaIndex = (int) json["arenaIndex"].n;
        if (json.HasField("maxArenaIndex"))
        {
            maxArenaIndex = (int) json["maxArenaIndex"].n;
        }
        else
        {
            maxArenaIndex = arenaIndex;
        }
        
        timeCubesCollectedOnArenas.Clear();
        if (json.HasField("timeCubesCollectedOnArenas"))
        {
            foreach (JSONObject level in json["timeCubesCollectedOnArenas"])
            {
                timeCubesCollectedOnArenas.Add((int)level.n);
            }
        }
    }

    /// <summary>
    /// Reward is the current wave's HP divided by 1.5. The 26 and 46 checks repeat the bump already
    /// done in GetArenaHP.
    /// </summary>
    public static double GetRainbowBallGold()
    {
        double gold = GetArenaHP();
        
        if (gold == 26)
        {
            gold = 30;
        }
        else if (gold == 46)
        {
            gold = 50;
        }
        
        return gold / 1.5;
    }

    /// <summary>
    /// True when playing the furthest wave reached. Kills only accumulate past the first group on
    /// this wave.
    /// </summary>
    public static bool IsOnHighestWave()
    {
        return instance.arenaIndex >= instance.maxArenaIndex;
    }
}
