/*
 * Drives the settings popup and save handling through TestGame and checks what each choice does:
 * export and import of the save code, resetting progress, opening pages, the display, particle,
 * shake, sound and screen settings, and the idle reward and save encoding. Most actions open a
 * yes/no popup, and the tests confirm that No changes nothing before they press Yes. Saves are
 * read with ProfileManager.LoadGame and changed directly in PlayerPrefs under "SaveFile", so the
 * helpers can move the save time back or break the save before a Restart loads it.
 */
using System;
using System.Text.RegularExpressions;
using BelbeRia;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class SettingsTests
{
    // Job: export puts the save code on the clipboard on Yes, nothing on No.
    [Fact]
    public void ExportCopiesTheSaveCodeOnYesOnly()
    {
        using (var game = new TestGame())
        {
            // Buying a hero puts data into the save, so the export has something to compare
            // against.
            BuyFirstHero(game);
            game.Do("press SettingsButton");
            game.Do("press ExportButton");
            // The settings popup hides while the yes/no popup is up and comes back once either
            // answer is given.
            Assert.Null(GameHost.FindActive("PopUpSettings"));
            Assert.Contains("YesNoMessage: Create an export code?", game.Do("show PopUpYesNo"));
            game.Do("press NoButton");
            Assert.True(string.IsNullOrEmpty(game.Do("clipboard")));
            Assert.NotNull(GameHost.FindActive("PopUpSettings"));
            Assert.Null(GameHost.FindActive("YesNoPanel"));

            game.Do("press ExportButton");
            game.Do("press YesButton");
            string code = game.Do("clipboard");
            // The exported code is the same encrypted string that is stored as the save.
            Assert.Equal(ProfileManager.LoadGame(), code);
            Assert.Contains("\"Heroes\"", Encryption.DecryptString(code));
            Assert.NotNull(GameHost.FindActive("PopUpSettings"));
        }
    }

    // Job: import of a valid clipboard code reloads the game with it; an invalid one changes nothing.
    [Fact]
    public void ImportReloadsTheGameWithAValidCodeOnly()
    {
        string code;
        using (var game = new TestGame())
        {
            BuyFirstHero(game);
            // Pausing writes the save; the code is taken from it and then used in a fresh game.
            game.Do("pause");
            code = ProfileManager.LoadGame();
        }
        using (var game = new TestGame())
        {
            Heroes heroes = Object.FindObjectOfType<Heroes>();
            game.Do("press SettingsButton");
            // With an invalid code, Yes keeps the same Heroes instance, so the scene was not
            // reloaded, and no save is written.
            game.Do("clipboard not a save code");
            game.Do("press ImportButton");
            game.Do("press YesButton");
            Assert.Same(heroes, Object.FindObjectOfType<Heroes>());
            Assert.Equal(string.Empty, ProfileManager.LoadGame());

            // The valid code is padded with whitespace, so import must accept it with leading and
            // trailing spaces.
            Engine.Clipboard = " " + code + "\n";
            game.Do("press ImportButton");
            game.Do("press YesButton");
            game.Do("wait 0.2");
            // A different Heroes instance after the short wait shows that the scene was reloaded
            // from the imported save.
            Assert.NotSame(heroes, Object.FindObjectOfType<Heroes>());
            Assert.Contains("Pulse Pistol/HeroLevel: LVL 1", game.Do("show HeroPanel"));
            Assert.True(GoldBank.TotalGold() >= 955);
        }
    }

    // Job: reset all progress starts over but keeps the sound settings (and a device pairing).
    [Fact]
    public void ResetAllProgressStartsOverButKeepsSoundSettings()
    {
        using (var game = new TestGame())
        {
            BuyFirstHero(game);
            game.Do("press SettingsButton");
            game.Do("press MuteButton");
            game.Do("set SFXVolumeSlider -20");
            game.Do("press PostProcessingToggle");
            // The pairing keys are written straight to PlayerPrefs, so the reset can be seen to
            // leave them alone.
            PlayerPrefs.SetString("PairCode", "PAIR");
            PlayerPrefs.SetString("DeviceGuid", "GUID");
            game.Do("press ResetAllProgressButton");
            game.Do("press NoButton");
            Assert.Contains("HeroLevel: LVL 1", game.Do("show HeroPanel"));

            game.Do("press ResetAllProgressButton");
            game.Do("press YesButton");
            game.Do("wait 0.2");
            // Yes resets the hero to level 0 and gold to 0, while mute, the SFX volume and the
            // pairing keys carry over; post processing, switched off above, comes back on.
            Assert.Contains("Pulse Pistol/HeroLevel: LVL 0", game.Do("show HeroPanel"));
            Assert.Equal(0, GoldBank.TotalGold());
            Assert.Equal(1, PlayerPrefs.GetInt("MUTE"));
            Assert.Equal("PAIR", PlayerPrefs.GetString("PairCode"));
            Assert.Equal("GUID", PlayerPrefs.GetString("DeviceGuid"));
            Assert.True(Settings.GetToggleValue(Settings.Setting_Toggle.PostProcessing));
            game.Do("press SettingsButton");
            Assert.Contains("SFXVolumeValue: -20", game.Do("show PopUpSettings"));
        }
    }

    // Job: the URL and store page buttons save and then hand the page to the browser on Yes only.
    [Fact]
    public void OpenURLAndStorePageSaveThenOpenThePageOnYesOnly()
    {
        using (var game = new TestGame())
        {
            game.Do("press SettingsButton");
            game.Do("press OpenURLButton");
            Assert.Contains("Want to visit our website?", game.Do("show YesNoPanel"));
            // The press output carries the game's log; No must log no page opening and must not
            // save.
            Assert.DoesNotContain("top.location", game.Do("press NoButton"));
            Assert.Equal(string.Empty, ProfileManager.LoadGame());

            game.Do("press OpenURLButton");
            // Yes saves first and then hands the page to the browser.
            Assert.Contains("log: ExternalEval: top.location = 'https://www.example.com/'", game.Do("press YesButton"));
            string saved = ProfileManager.LoadGame();
            Assert.NotEqual(string.Empty, saved);

            game.Do("press SteamStoreButton");
            // The store button also hides the settings popup while it asks, and No leaves the save
            // unchanged.
            Assert.Null(GameHost.FindActive("PopUpSettings"));
            Assert.DoesNotContain("top.location", game.Do("press NoButton"));
            Assert.Equal(saved, ProfileManager.LoadGame());
            game.Do("press SteamStoreButton");
            Assert.Contains("log: ExternalEval: top.location = 'https://store.example.com/'", game.Do("press YesButton"));
            // Yes writes another save, so the stored save differs from the one before.
            Assert.NotEqual(saved, ProfileManager.LoadGame());
            Assert.NotNull(GameHost.FindActive("PopUpSettings"));
        }
    }

    // Job: the display toggles and number notation take effect and persist across a restart; a
    // value rounding up to the next suffix takes that suffix.
    [Fact]
    public void DisplayTogglesTakeEffectAndPersistAcrossARestart()
    {
        using (var game = new TestGame())
        {
            // The defaults are checked first: effects on, the custom crosshair off and the pistol
            // at positive x.
            CameraPostEffects effects = Camera.main.GetComponent<CameraPostEffects>();
            Assert.True(effects.desaturateEffect.enabled && effects.bloomAndFlares.enabled);
            Assert.False(Engine.Find("CrosshairCanvas").GetComponent<Canvas>().enabled);
            Assert.True(Engine.Find("Pistol").transform.localPosition.x > 0);

            game.Do("press SettingsButton");
            game.Do("press PostProcessingToggle");
            game.Do("press CustomCrosshairToggle");
            game.Do("press LeftHandedWeaponToggle");
            game.Do("press NumberNotationToggle");
            AssertDisplaySettingsChanged(game);

            // After the restart the four changed settings must still be in effect, and the popup
            // must show them.
            game.Restart();
            AssertDisplaySettingsChanged(game);
            game.Do("press SettingsButton");
            string shown = game.Do("show PopUpSettings");
            Assert.Contains("CustomCrosshairCheck: ON", shown);
            Assert.Contains("LeftHandedWeaponCheck: ON", shown);
            // With post processing off, no PostProcessingCheck line is shown at all.
            Assert.DoesNotContain("PostProcessingCheck", shown);
            Assert.Contains("NumberNotationCaption: Scientific", shown);
            game.Do("press NumberNotationToggle");
            Assert.Contains("NumberNotationCaption: Short Numbers", game.Do("show PopUpSettings"));
            // Adds exactly enough to bring the total to 999,999,999,999, which rounds to 1000B and
            // so must show as 1.00T.
            GoldBank.AddGold(999999999999 - GoldBank.TotalGold());
            game.Do("wait 0.3");
            Assert.Contains("GoldValue: 1.00T", game.Do("show WidgetGold"));
        }
    }

    // Job: the reduce-particles and screen-shake toggles take effect where the game reads them.
    [Fact]
    public void ParticleAndShakeTogglesTakeEffect()
    {
        using (var game = new TestGame())
        {
            game.Do("wait 2");
            // Takes the explosion system now, so its emitted count can be read across both kills.
            ParticleSystem explosions = Object.FindObjectOfType<VirtualPS>().smallExplosion;
            Transform shake = Engine.Find("HudShake").transform;
            KillAnEnemy(game);
            // One kill with full particles emits 24; after the reduce toggle the total reaches 30,
            // so a reduced kill adds only 6.
            Assert.Equal(24, explosions.emittedCount);
            ClickerPistol.onCriticalHit.Invoke();
            game.Do("wait 0.1");
            // The critical hit shakes the HUD within 0.1 s; the 1-second wait lets it settle
            // before the toggles change.
            Assert.NotEqual(Vector3.zero, shake.localPosition);
            game.Do("wait 1");

            game.Do("press SettingsButton");
            game.Do("press ReduceParticlesToggle");
            game.Do("press ScreenShakeToggle");
            game.Do("press CloseSettingsButton");
            KillAnEnemy(game);
            Assert.Equal(30, explosions.emittedCount);
            ClickerPistol.onCriticalHit.Invoke();
            game.Do("wait 0.1");
            // With screen shake off, the same hit leaves the HUD at zero offset.
            Assert.Equal(Vector3.zero, shake.localPosition);
        }
    }

    // Job: volume, mute and fullscreen take effect; the sound settings hold after a restart, before
    // the settings panel opens.
    [Fact]
    public void SoundAndScreenSettingsTakeEffect()
    {
        using (var game = new TestGame())
        {
            game.Do("press SettingsButton");
            game.Do("wait 0.1");
            // Music plays at the start, before mute is pressed.
            Assert.True(Music().isPlaying);
            game.Do("set SFXVolumeSlider -20");
            Assert.Equal(-20, Mixer("SFXVolume"));
            Assert.Contains("SFXVolumeValue: -20", game.Do("show PopUpSettings"));
            game.Do("press MuteButton");
            // Mute puts the master volume at −80 and stops the music.
            Assert.Equal(-80, Mixer("MasterVolume"));
            Assert.False(Music().isPlaying);

            game.Do("press FullscreenButton");
            Assert.True(Screen.fullScreen);
            Assert.Contains("FullscreenButtonCaption: Windowed", game.Do("show PopUpSettings"));
            game.Do("press FullscreenButton");
            Assert.False(Screen.fullScreen);
            // Going back to windowed mode gives a width of 1000.
            Assert.Equal(1000, Screen.width);
            Assert.Contains("FullscreenButtonCaption: Fullscreen", game.Do("show PopUpSettings"));

            game.Restart();
            // The settings popup is not open after the restart, yet the stored volumes and mute
            // are already applied.
            Assert.Null(GameHost.FindActive("PopUpSettings"));
            Assert.Equal(-20, Mixer("SFXVolume"));
            Assert.Equal(-80, Mixer("MasterVolume"));
            Assert.False(Music().isPlaying);
        }
    }

    // Job: pausing saves; a new start loads the save and pays idle gold for the time away, from
    // the DPS shown after the load (4 x 1.2 for achievements x 2 for 10 time cubes, floored).
    [Fact]
    public void PauseSavesAndStartLoadsWithIdleGold()
    {
        using (var game = new TestGame())
        {
            BuyFirstHero(game);
            Stats stats = Object.FindObjectOfType<Stats>();
            stats.GetStat("Total Kills").value = 100;
            stats.GetStat("Total Time Cubes").value = 10;
            game.Do("pause");
            // Gold is read after the pause, so the only change on restart is the idle reward.
            double gold = GoldBank.TotalGold();
            // Moves the saved time one hour back, as if the player had been away that long.
            SetTimeAway(TimeSpan.FromHours(1));

            game.Restart();
            Assert.Contains("Pulse Pistol/HeroDPS: DPS 9", game.Do("show HeroPanel"));
            // 1080 is 9 DPS × 3600 s ÷ 30, and the capped two-day test's 23040 is 4 × 172800 ÷ 30,
            // so the reward follows the floored DPS shown times the seconds away; the range allows
            // for time passing during the test.
            Assert.InRange(SaveLoad.GetIdleGoldEarned(), 1080, 1081);
            Assert.Equal(gold + SaveLoad.GetIdleGoldEarned(), GoldBank.TotalGold(), 6);
        }
    }

    // Guards the idle reward's limits: time away is capped at two days, a clock set back pays nothing.
    [Fact]
    public void IdleGoldIsCappedAtTwoDaysAndNothingForAClockSetBack()
    {
        using (var game = new TestGame())
        {
            BuyFirstHero(game);
            // SetTimeAway edits the save, so a pause must come before it to write one.
            game.Do("pause");
            SetTimeAway(TimeSpan.FromDays(5));
            game.Restart();
            // Five days away pays only for two days: 4 DPS × 172800 s ÷ 30 = 23040.
            Assert.InRange(SaveLoad.GetIdleGoldEarned(), 23040, 23041);

            game.Do("pause");
            double gold = GoldBank.TotalGold();
            // A save time one hour in the future must pay no idle gold at all.
            SetTimeAway(TimeSpan.FromHours(-1));
            game.Restart();
            Assert.Equal(gold, GoldBank.TotalGold());
        }
    }

    // Guards the resume branch: resuming soon after a pause reloads the save made on pause; the
    // gold counter follows the reload and the number notation at once.
    [Fact]
    public void ResumeReloadsTheSaveMadeOnPause()
    {
        using (var game = new TestGame())
        {
            GoldBank.AddGold(12000);
            game.Do("pause");
            // These two purchases come after the pause save, so the resume must undo them.
            game.Do("press SkillBuyButton");
            game.Do("press SkillBuyButton");
            Assert.Equal(2, Skills.GetClickPistolSkill().curLevel);
            game.Do("resume");
            Assert.Equal(0, Skills.GetClickPistolSkill().curLevel);
            Assert.Equal(12000, GoldBank.TotalGold());
            // The gold widget shows the reloaded 12000 at once, first as 12.00K and, after the
            // notation is switched, as 1.20e+4.
            Assert.Contains("GoldValue: 12.00K", game.Do("show WidgetGold"));
            game.Do("press SettingsButton");
            game.Do("press NumberNotationToggle");
            Assert.Contains("GoldValue: 1.20e+4", game.Do("show WidgetGold"));
        }
    }

    // Guards the save's encoding: gold written under one locale loads the same under another, and
    // text outside ASCII comes back as it went in.
    [Fact]
    public void SaveReadsTheSameUnderAnotherLocaleAndKeepsNonAsciiText()
    {
        // The current culture is kept so the finally block can put it back even if an assert
        // fails.
        var culture = System.Globalization.CultureInfo.CurrentCulture;
        using (var game = new TestGame())
        {
            try
            {
                // The gold is saved under a culture whose decimal separator is a comma and loaded
                // under the invariant one; the same value must come back.
                System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
                GoldBank.AddGold(1234.5);
                game.Do("quit");
                System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
                game.Restart();
                Assert.Equal(1234.5, GoldBank.TotalGold());
                Assert.Equal(1234.5, Object.FindObjectOfType<Stats>().GetStat("Total Gold").value);
                // Text with characters outside ASCII must come back unchanged from an encrypt and
                // decrypt round trip.
                Assert.Equal("Zoë's café", Encryption.DecryptString(Encryption.EncryptString("Zoë's café")));
            }
            finally
            {
                System.Globalization.CultureInfo.CurrentCulture = culture;
            }
        }
    }

    // Guards a save that cannot be decrypted: the game runs, but its pause save does not replace it.
    [Fact]
    public void UnreadableSaveIsNotOverwritten()
    {
        using (var game = new TestGame())
        {
            // A save that cannot be decrypted is loaded on restart; the game must still run, and
            // the pause must leave the stored string as it was.
            PlayerPrefs.SetString("SaveFile", "not a save");
            game.Restart();
            GoldBank.AddGold(100);
            game.Do("pause");
            Assert.Equal("not a save", PlayerPrefs.GetString("SaveFile"));
        }
    }

    /// <summary>
    /// The asserted DPS of 4 is the base that the idle-gold numbers in this class rest on.
    /// </summary>
    private static void BuyFirstHero(TestGame game)
    {
        GoldBank.AddGold(1000);
        game.Do("press HeroBuyButton");
        Assert.Equal(4, Heroes.GetDPS());
    }

    /// <summary>
    /// Checks what the toggled settings change: effects off, the custom crosshair canvas on with
    /// the system cursor hidden, and the pistol moved to negative x for the left hand.
    /// </summary>
    private static void AssertDisplaySettingsChanged(TestGame game)
    {
        CameraPostEffects effects = Camera.main.GetComponent<CameraPostEffects>();
        Assert.False(effects.desaturateEffect.enabled || effects.bloomAndFlares.enabled);
        Assert.True(Engine.Find("CrosshairCanvas").GetComponent<Canvas>().enabled);
        Assert.False(Cursor.visible);
        Assert.True(Engine.Find("Pistol").transform.localPosition.x < 0);
    }

    /// <summary>
    /// Decrypts the current save, sets SaveTicks to now minus the given span and stores it again
    /// encrypted; a negative span puts the save time in the future.
    /// </summary>
    private static void SetTimeAway(TimeSpan away)
    {
        JSONObject json = new JSONObject(Encryption.DecryptString(ProfileManager.LoadGame()));
        json["SaveTicks"].str = (DateTime.Now - away).Ticks.ToString();
        PlayerPrefs.SetString("SaveFile", Encryption.EncryptString(json.ToString()));
    }

    /// <summary>
    /// Sets the first box enemy to 1 HP and red, finds it in the scene dump by its HP and clicks
    /// its coordinates; the \b keeps an HP of 10 or more from matching.
    /// </summary>
    private static void KillAnEnemy(TestGame game)
    {
        Arena.GetBoxEnemies()[0].SetMaxHP(1, BoxEnemy.RED);
        Match enemy = Regex.Match(game.Do("show"), @"enemy \S+ at (\S+) (\S+) HP 1\b");
        game.Do("click " + enemy.Groups[1].Value + " " + enemy.Groups[2].Value);
    }

    /// <summary>
    /// GetFloat returns false for a parameter the mixer does not expose, so the assert fails on a
    /// wrong name instead of returning 0.
    /// </summary>
    private static float Mixer(string name)
    {
        float value;
        Assert.True(Engine.Find("MuteButton").GetComponent<UIButtonMute>().audioMixer.GetFloat(name, out value));
        return value;
    }

    private static AudioSource Music()
    {
        return Engine.Find("Music").GetComponent<AudioSource>();
    }
}
