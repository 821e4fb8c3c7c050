/*
 * Builds the whole arena scene in code, one GameObject at a time, when Build is called. Build runs
 * six stages in a fixed order: systems, prefabs, world, pop-ups, HUD, then panels. The static
 * fields carry components from one stage to a later one, so the stages cannot be reordered freely.
 * For example, BuildPrefabs hands the box enemy to the Arena made in BuildSystems, and
 * BuildArtifacts fills a slot on the VirtualPS made in BuildWorld. The small helpers at the end
 * (Obj, UI, Place, Label, Btn, Clickable) create, parent and activate each object, and the UI
 * variants add a RectTransform.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// The "Arena" scene as Unity would have loaded it: every object, its references, its own texts
/// and its button wiring. Objects are created in the order their Awake needs (systems first,
/// SaveLoad after everything it loads). Prefabs sit active under the inactive "Prefabs" object,
/// so they never wake and their clones start active.
/// </summary>
public static class ArenaScene
{
    /// <summary>
    /// Each field below is set in one stage and read by a later one. For example, popUpYesNo is
    /// made in BuildPopUps and later handed to the ability unlocks in BuildPanels.
    /// </summary>
    private static Stats stats;
    private static Achievements achievements;
    private static Arena arena;
    private static Heroes heroes;
    private static Skills skills;
    private static ActiveAbilities activeAbilities;
    private static NewGamePlus newGamePlus;
    private static SaveLoad saveLoad;
    private static AudioMixer audioMixer;
    private static GameObject goldPrefab;
    private static GameObject timeCubePrefab;
    private static UIAlerts uiAlerts;
    private static UIPopUpYesNo popUpYesNo;
    private static UIPopUpSettings popUpSettings;
    private static ArenaBackground arenaBackground;
    private static RainbowBall rainbowBall;
    private static UIButtonBuyMultiple buyMultiple;
    private static Tracer tracerPrefab;
    private static VirtualPS virtualPS;

    /// <summary>
    /// Call once. Each call makes a second full set of root objects, and the static fields then
    /// point at the newest set.
    /// </summary>
    public static void Build()
    {
        // Systems come first because every later stage wires its widgets to these components.
        // BuildPrefabs needs arena, BuildWorld needs stats, and the HUD and panels need saveLoad,
        // heroes and the rest.
        BuildSystems();
        BuildPrefabs();
        BuildWorld();
        BuildPopUps();
        BuildHud();
        BuildPanels();
    }

    /// <summary>
    /// Awake order: Heroes after every system whose events Hero.SetUpgrades listens to (and after
    /// UIButtonBuyMultiple, which is moved into the HUD later), Skills after Heroes, SaveLoad last.
    /// </summary>
    private static void BuildSystems()
    {
        // The root of the system objects. Arena is the one system created outside it, as a scene
        // root.
        Transform root = Obj("Systems", null).transform;
        stats = Obj("Stats", root).AddComponent<Stats>();
        achievements = Obj("Achievements", root).AddComponent<Achievements>();
        // Each reference is assigned right after its AddComponent, before the next system is
        // created.
        achievements.stats = stats;
        var artifacts = Obj("Artifacts", root).AddComponent<Artifacts>();
        arena = Obj("Arena", null).AddComponent<Arena>();
        arena.stats = stats;
        activeAbilities = Obj("ActiveAbilities", root).AddComponent<ActiveAbilities>();
        activeAbilities.stats = stats;
        var goldBank = Obj("GoldBank", root).AddComponent<GoldBank>();
        goldBank.stats = stats;
        newGamePlus = Obj("NewGamePlus", root).AddComponent<NewGamePlus>();
        newGamePlus.stats = stats;
        Obj("Settings", root).AddComponent<Settings>();
        // A root-level UI object for now. BuildHud later moves it under the shaking HUD with
        // SetParent(t, false), so it keeps its local layout.
        buyMultiple = UI("BuyMultiple", null).AddComponent<UIButtonBuyMultiple>();

        GameObject heroesGO = Obj("Heroes", root);
        var heroWeapons = heroesGO.AddComponent<HeroWeapons>();
        // The array index becomes the WeaponType value, so this list must follow the enum's order.
        // For example, i = 3 makes "Rocket launcher" WeaponType 3. All five weapons get a white
        // colour.
        string[] weapons = { "Pulse pistol", "Flak cannon", "Spread rifle", "Rocket launcher", "Particle ball" };
        heroWeapons.weapons = new HeroWeapons.Weapon[weapons.Length];
        for (int i = 0; i < weapons.Length; i++)
        {
            heroWeapons.weapons[i] = new HeroWeapons.Weapon { weaponType = (HeroWeapons.WeaponType)i, color = Color.white, description = weapons[i] };
        }
        heroes = heroesGO.AddComponent<Heroes>();
        heroes.stats = stats;
        heroes.heroWeapons = heroWeapons;
        // Assigned here, once Heroes exists, because the buy-multiple widget was created earlier
        // than Heroes.
        buyMultiple.heroes = heroes;
        skills = Obj("Skills", root).AddComponent<Skills>();

        // SaveLoad is created after every component it references. The references are then filled
        // in one by one below it.
        saveLoad = Obj("SaveLoad", root).AddComponent<SaveLoad>();
        // NewGamePlus and SaveLoad refer to each other. NewGamePlus was created first, so its
        // back-reference is set only now.
        newGamePlus.saveLoad = saveLoad;
        saveLoad.arena = arena;
        saveLoad.heroes = heroes;
        saveLoad.goldBank = goldBank;
        saveLoad.skills = skills;
        saveLoad.activeAbilities = activeAbilities;
        saveLoad.stats = stats;
        saveLoad.newGamePlus = newGamePlus;
        saveLoad.artifacts = artifacts;
        // One mixer object is shared by the two volume sliders in BuildSettings and the mute
        // button in BuildHud.
        audioMixer = new AudioMixer { name = "AudioMixer" };
    }

    private static void BuildPrefabs()
    {
        // Everything created under this root is a template. Arena, RainbowBall, BoxEnemy and
        // ClickerPistol receive these templates as fields.
        Transform prefabs = Obj("Prefabs", null, false).transform;

        // The coin template is shared by BoxEnemy and RainbowBall, which both drop gold.
        goldPrefab = Obj("Gold", prefabs);
        goldPrefab.tag = "Gold";
        // Small pickups: Gold and TimeCube scale their colliders up tenfold once dropped.
        goldPrefab.transform.localScale = Vector3.one * 0.2f;
        goldPrefab.AddComponent<Renderer>();
        goldPrefab.AddComponent<TweenPosition>();
        goldPrefab.AddComponent<Gold>();

        timeCubePrefab = Obj("TimeCube", prefabs);
        timeCubePrefab.tag = "TimeCube";
        timeCubePrefab.transform.localScale = Vector3.one * 0.2f;
        timeCubePrefab.AddComponent<Renderer>();
        timeCubePrefab.AddComponent<TimeCube>();

        GameObject box = Obj("BoxEnemy", prefabs);
        // The box enemy's mesh is a fresh Mesh with a sixteen-entry vertex array.
        box.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new Vector3[16] };
        box.AddComponent<Renderer>();
        var boxEnemy = box.AddComponent<BoxEnemy>();
        // Five enemy colours: red, white, yellow (1,1,0), magenta (1,0,1) and cyan (0,1,1).
        boxEnemy.enemyColors = new[] { Color.red, Color.white, new Color(1, 1, 0), new Color(1, 0, 1), new Color(0, 1, 1) };
        boxEnemy.goldPrefab = goldPrefab;
        boxEnemy.timeCubePrefab = timeCubePrefab;
        // The health indicator colour is black.
        box.AddComponent<GeometryHealth>().healthIndicatorColor = new Color(0, 0, 0);
        box.AddComponent<TweenColor>();
        box.AddComponent<BoxCollider>();
        // Arena was created in BuildSystems, which is why BuildPrefabs must run after it.
        arena.boxEnemyPrefab = box;

        // The tracer template is handed to the pistol in BuildWorld, through the field spelled
        // tracerPrafab.
        tracerPrefab = Obj("Tracer", prefabs).AddComponent<Tracer>();
        tracerPrefab.gameObject.AddComponent<Renderer>();
    }

    private static void BuildWorld()
    {
        GameObject cameraGO = Obj("Main Camera", null);
        // The MainCamera tag is what Camera.main looks up. WidgetGold.GetPosition casts its ray
        // from this camera.
        cameraGO.tag = "MainCamera";
        // The arena's blocks stand on y = 0 within a few units of the origin.
        cameraGO.transform.position = new Vector3(0, 3, -9);
        cameraGO.AddComponent<Camera>();
        cameraGO.AddComponent<MainCamera>();
        var postEffects = cameraGO.AddComponent<CameraPostEffects>();
        // The two image effects live on the camera object itself. CameraPostEffects gets a direct
        // reference to each one.
        postEffects.desaturateEffect = cameraGO.AddComponent<DesaturateEffect>();
        postEffects.bloomAndFlares = cameraGO.AddComponent<BloomAndFlares>();
        cameraGO.AddComponent<PlayerColorRoot>();

        // A canvas of its own for the crosshair, apart from the HUD, pop-up and panel canvases.
        GameObject crosshairCanvas = UI("CrosshairCanvas", null);
        crosshairCanvas.AddComponent<Canvas>();
        GameObject crosshair = UI("Crosshair", crosshairCanvas.transform);
        crosshair.AddComponent<Image>();
        // GraphicIgnoreRaycast sits on the crosshair image.
        crosshair.AddComponent<GraphicIgnoreRaycast>();
        var crosshairScale = crosshair.AddComponent<TweenScale>();
        // Each shot can pop the crosshair from 1.5 times its size back to 1 over 0.1 s. The pistol
        // receives this tween as crosshairTweenScale1.
        crosshairScale.duration = 0.1f;
        crosshairScale.start = new Vector3(1.5f, 1.5f, 1);
        crosshairScale.end = Vector3.one;

        GameObject pistolGO = Obj("Pistol", cameraGO.transform);
        // A child of the camera, so it moves with the view. It sits 0.6 units right, 0.5 down and
        // 1.2 forward of the lens.
        pistolGO.transform.localPosition = new Vector3(0.6f, -0.5f, 1.2f);
        pistolGO.AddComponent<AudioSource>();
        var pistol = pistolGO.AddComponent<ClickerPistol>();
        pistol.stats = stats;
        pistol.gunPivot = Obj("GunPivot", pistolGO.transform).transform;
        GameObject model = Obj("PistolModel", pistol.gunPivot);
        var pistolRenderer = model.AddComponent<Renderer>();
        pistol.pistolAnimator = model.AddComponent<Animator>();
        pistol.pistolCriticalTween = model.AddComponent<TweenColor>();
        // The critical flash goes from yellow (1,1,0) back to white in 0.2 s.
        pistol.pistolCriticalTween.duration = 0.2f;
        pistol.pistolCriticalTween.startColor = new Color(1, 1, 0);
        pistol.pistolCriticalTween.endColor = Color.white;
        model.AddComponent<PlayerColor>();
        pistol.firespot = Obj("Firespot", model.transform).transform;
        // Shots leave from a point 0.5 units along the pistol model's forward axis.
        pistol.firespot.localPosition = new Vector3(0, 0, 0.5f);
        pistol.crosshairT = (RectTransform)crosshair.transform;
        pistol.crosshairTweenScale1 = crosshairScale;
        pistol.tracerPrafab = tracerPrefab;

        GameObject backgroundGO = Obj("ArenaBackground", null);
        backgroundGO.AddComponent<Animator>();
        arenaBackground = backgroundGO.AddComponent<ArenaBackground>();
        // Four themes. Each theme's trigger name and display name are the same string, and the
        // array index gives the theme order.
        string[] themes = { "Grid", "Ice", "Lava", "Void" };
        arenaBackground.arenaInfos = new ArenaBackground.ArenaInfo[themes.Length];
        for (int i = 0; i < themes.Length; i++)
        {
            arenaBackground.arenaInfos[i] = new ArenaBackground.ArenaInfo { triggerName = themes[i], name = themes[i] };
        }
        // The pistol model's material is shared with the background. Whatever the background sets
        // on this material shows on the pistol.
        arenaBackground.pistolMaterial = pistolRenderer.material;

        GameObject ballRoot = Obj("RainbowBallRoot", null);
        // The ball's root sits at (6, 7, 0). Its Animator switches the child "RainbowBall" object,
        // not the root.
        ballRoot.transform.position = new Vector3(6, 7, 0);
        var ballAnimator = ballRoot.AddComponent<Animator>();
        rainbowBall = ballRoot.AddComponent<RainbowBall>();
        GameObject ball = Obj("RainbowBall", ballRoot.transform);
        ball.AddComponent<BoxCollider>();
        // The ball's controller: hidden and out of reach while Disabled, there for the 60 s visit while Active.
        ballAnimator.states.Add(new Animator.State { trigger = "Disabled", target = ball, active = false });
        // length = 60 is the length of the Active state.
        ballAnimator.states.Add(new Animator.State { trigger = "Active", target = ball, active = true, length = 60 });
        rainbowBall.ballT = ball.transform;
        rainbowBall.ps = Obj("RainbowBallParticles", ballRoot.transform).AddComponent<ParticleSystem>();
        // The ball can drop both gold and time cubes, using the same templates as BoxEnemy.
        rainbowBall.goldPrefab = goldPrefab;
        rainbowBall.timeCubePrefab = timeCubePrefab;
        rainbowBall.stats = stats;

        GameObject fireworksGO = Obj("AwardFireworks", null);
        var fireworks = fireworksGO.AddComponent<AwardFireworks>();
        fireworks.fireworksBronze = Obj("FireworksBronze", fireworksGO.transform).AddComponent<ParticleSystem>();
        fireworks.fireworksSilver = Obj("FireworksSilver", fireworksGO.transform).AddComponent<ParticleSystem>();
        fireworks.fireworksGold = Obj("FireworksGold", fireworksGO.transform).AddComponent<ParticleSystem>();
        fireworks.fireworksDiamond = Obj("FireworksDiamond", fireworksGO.transform).AddComponent<ParticleSystem>();
        fireworks.audioBronze = fireworks.fireworksBronze.gameObject.AddComponent<AudioSource>();
        fireworks.audioGold = fireworks.fireworksGold.gameObject.AddComponent<AudioSource>();
        Obj("OneShotAudio", null).AddComponent<OneShotAudio>();
        // BuildArtifacts later adds the artifactBuy particle system to this object. That addition
        // is one reason BuildWorld must come before BuildPopUps.
        virtualPS = Obj("VirtualPS", null).AddComponent<VirtualPS>();
        virtualPS.sparks = Obj("Sparks", virtualPS.transform).AddComponent<ParticleSystem>();
        virtualPS.targetedSparks = Obj("TargetedSparks", virtualPS.transform).AddComponent<ParticleSystem>();
        virtualPS.smallExplosion = Obj("SmallExplosion", virtualPS.transform).AddComponent<ParticleSystem>();
    }

    private static void BuildPopUps()
    {
        // The pop-ups get their own canvas, so they are kept apart from the HUD canvas.
        Transform root = UI("PopUps", null).transform;
        root.gameObject.AddComponent<Canvas>();

        // The pop-up component is active, but its panel starts inactive, so nothing shows until
        // the pop-up opens it.
        popUpYesNo = UI("PopUpYesNo", root).AddComponent<UIPopUpYesNo>();
        popUpYesNo.panel = UI("YesNoPanel", popUpYesNo.transform, false);
        popUpYesNo.textMessage = Label("YesNoMessage", popUpYesNo.panel.transform);
        popUpYesNo.buttonYes = Btn("YesButton", popUpYesNo.panel.transform, "Yes");
        popUpYesNo.buttonNo = Btn("NoButton", popUpYesNo.panel.transform, "No");

        // Unlike the yes/no pop-up, this whole object starts inactive.
        GameObject pairGO = UI("PopUpPairDevice", root, false);
        var popUpPairDevice = pairGO.AddComponent<UIPopUpPairDevice>();
        popUpPairDevice.textMessage = Label("PairMessage", pairGO.transform);
        popUpPairDevice.buttonConfirm = Btn("PairConfirmButton", pairGO.transform, "Confirm");
        popUpPairDevice.buttonClose = Btn("PairCloseButton", pairGO.transform, "Close");

        UI("PopUpImportExport", root, false).AddComponent<UIPopUpImportExport>();
        // BuildSettings needs popUpYesNo and the pair-device pop-up from above. BuildArtifacts
        // needs popUpYesNo and the VirtualPS from BuildWorld.
        BuildSettings(root, popUpPairDevice);
        BuildArtifacts(root);
    }

    private static void BuildSettings(Transform root, UIPopUpPairDevice popUpPairDevice)
    {
        // Every settings control below is parented to this object.
        GameObject settingsGO = UI("PopUpSettings", root);
        popUpSettings = settingsGO.AddComponent<UIPopUpSettings>();
        Transform t = settingsGO.transform;
        Label("SettingsTitle", t, "Settings");
        // Hide is wired directly to the close button's onClick. SettingsButton in BuildHud wires
        // Show the same way.
        Btn("CloseSettingsButton", t, "Close").onClick.AddListener(popUpSettings.Hide);

        // Each entry is a setting, its caption and its hint. The loop below builds one toggle row
        // per entry.
        var toggles = new (Settings.Setting_Toggle, string, string)[]
        {
            (Settings.Setting_Toggle.RainbowAdsEnabled, "Rainbow Ball Ads", "Offer an ad for a bigger rainbow ball reward"),
            (Settings.Setting_Toggle.CustomCrosshair, "Custom Crosshair", "Replace the cursor with a crosshair"),
            (Settings.Setting_Toggle.PostProcessing, "Post Processing", "Bloom and colour effects"),
            (Settings.Setting_Toggle.ReduceParticles, "Reduce Particles", "Fewer particles for slower machines"),
            (Settings.Setting_Toggle.ScreenShake, "Screen Shake", "Shake the screen on critical hits"),
            (Settings.Setting_Toggle.LeftHandedWeapon, "Left Handed", "Hold the pistol in the left hand"),
        };
        foreach (var (setting, caption, hint) in toggles)
        {
            // The enum name becomes part of every object name. For example, ScreenShake gives
            // "ScreenShakeToggle", "ScreenShakeCaption", "ScreenShakeHint" and "ScreenShakeCheck".
            GameObject go = UI(setting + "Toggle", t);
            var toggle = go.AddComponent<Toggle>();
            var settingsToggle = go.AddComponent<UISettingsToggle>();
            settingsToggle.setting = setting;
            settingsToggle.textCaption = Label(setting + "Caption", go.transform, caption);
            settingsToggle.textHint = Label(setting + "Hint", go.transform, hint);
            // The toggle's checkmark graphic.
            Text check = Label(setting + "Check", go.transform, "ON");
            // The checkmark starts hidden. The lambda shows it only once the toggle raises
            // onValueChanged with true, whatever value the toggle starts with.
            check.enabled = false;
            toggle.onValueChanged.AddListener(on => check.enabled = on);
        }

        GameObject notationGO = UI("NumberNotationToggle", t);
        notationGO.AddComponent<Button>();
        // Unlike the rows above, this control cycles through values on a Button rather than
        // flipping a Toggle.
        var notation = notationGO.AddComponent<UISettingsMultiToggle>();
        // ClickerUtils.FormatValue reads the ScientificNotation setting.
        notation.setting = Settings.Setting_Toggle.ScientificNotation;
        notation.textCaption = Label("NumberNotationCaption", notationGO.transform);
        notation.textHint = Label("NumberNotationHint", notationGO.transform);
        // values, captions and hints are parallel arrays read by index. Index 1 means value 1,
        // caption "Scientific" and hint "1.23e+3, 4.56e+6". All three arrays must stay the same
        // length.
        notation.values = new[] { 0, 1 };
        notation.captions = new[] { "Short Numbers", "Scientific" };
        notation.hints = new[] { "1.23K, 4.56M", "1.23e+3, 4.56e+6" };

        // Each volume name is used for the object names and as the volumeName handed to
        // UIVolumeSlider with the shared mixer.
        foreach (string volumeName in new[] { "SFXVolume", "MusicVolume" })
        {
            GameObject go = UI(volumeName + "Slider", t);
            var slider = go.AddComponent<Slider>();
            var volume = go.AddComponent<UIVolumeSlider>();
            volume.volumeName = volumeName;
            volume.audioMixer = audioMixer;
            // SetVolume is added first, so the mixer gets the new value before the value label
            // changes.
            slider.onValueChanged.AddListener(volume.SetVolume);
            // Any name other than "SFXVolume" is captioned "Music".
            Label(volumeName + "Caption", go.transform, volumeName == "SFXVolume" ? "Sound Effects" : "Music");
            // The slider's handle.
            Text handle = Label(volumeName + "Value", go.transform, "0");
            // The value label shows the raw slider value as text. A value of 0.5 shows "0.5", and
            // the label reads "0" until the first change.
            slider.onValueChanged.AddListener(value => handle.text = value.ToString());
        }

        GameObject fullscreenGO = Clickable("FullscreenButton", t, "Fullscreen");
        var fullscreen = fullscreenGO.AddComponent<UIButtonFullscreen>();
        // Clickable gives the object an Image and, for a non-null caption, a caption Text as child
        // 0. The next line relies on child 0 being that caption.
        fullscreen.imageSymbol = fullscreenGO.GetComponent<Image>();
        fullscreen.textHint = fullscreenGO.transform.GetChild(0).GetComponent<Text>();

        // Export, Import and Reset get the same three references: the save system, the shared
        // yes/no pop-up and the settings pop-up.
        var export = Clickable("ExportButton", t, "Export").AddComponent<UIButtonExport>();
        export.saveLoad = saveLoad;
        export.popUpYesNo = popUpYesNo;
        export.uiPopUpSettings = popUpSettings;
        var import = Clickable("ImportButton", t, "Import").AddComponent<UIButtonImport>();
        import.saveLoad = saveLoad;
        import.popUpYesNo = popUpYesNo;
        import.uiPopUpSettings = popUpSettings;
        var reset = Clickable("ResetAllProgressButton", t, "Reset All Progress").AddComponent<UIButtonResetAllProgress>();
        reset.saveLoad = saveLoad;
        reset.popUpYesNo = popUpYesNo;
        reset.uiPopUpSettings = popUpSettings;

        // The summary stays visible when the pair button hides itself.
        Text deviceSummary = Label("DeviceSummary", t);
        // string.Empty rather than null, so Clickable still creates the caption child that
        // GetChild(0) fetches below. With null, no child exists and that lookup fails.
        GameObject pairButton = Clickable("PairDeviceButton", t, string.Empty);
        var pair = pairButton.AddComponent<UIButtonPairDevice>();
        pair.textDeviceSummary = deviceSummary;
        pair.textButtonLabel = pairButton.transform.GetChild(0).GetComponent<Text>();
        pair.popUpPairDevice = popUpPairDevice;
        pair.uiPopUpSettings = popUpSettings;

        // Both link buttons get the yes/no pop-up and SaveLoad, along with the address they open
        // and the description they pass.
        var openURL = Clickable("OpenURLButton", t, "Website").AddComponent<UIButtonOpenURL>();
        openURL.popUpYesNo = popUpYesNo;
        openURL.saveLoad = saveLoad;
        openURL.url = "https://www.example.com/";
        openURL.description = "our website";
        var store = Clickable("SteamStoreButton", t, "Store Page").AddComponent<UIButtonOpenSteamStorePage>();
        store.popUpYesNo = popUpYesNo;
        store.saveLoad = saveLoad;
        store.uiPopUpSettings = popUpSettings;
        store.url = "https://store.example.com/";
        store.description = "the store page";

        GameObject googlePlayGO = Clickable("GooglePlayButton", t, "Google Play");
        // The image for this button is the one Clickable added. Its leaderboards and achievements
        // buttons are separate siblings in the settings pop-up.
        var googlePlay = googlePlayGO.AddComponent<UIButtonGooglePlay>();
        googlePlay.image = googlePlayGO.GetComponent<Image>();
        googlePlay.buttonLeaderboards = Btn("LeaderboardsButton", t, "Leaderboards");
        googlePlay.buttonAchievements = Btn("GooglePlayAchievementsButton", t, "Achievements");

        Clickable("LiveLeaderboardButton", t, "Live Leaderboard").AddComponent<UIButtonLiveLeaderboard>();
        // The note's visibility is left to ShowHideSiteLocked.
        Label("SiteLockedNote", t, "Play the full game on a partner site").gameObject.AddComponent<ShowHideSiteLocked>();
    }

    private static void BuildArtifacts(Transform root)
    {
        // This pop-up is active, but its panel starts inactive, like the yes/no pop-up.
        var popUpArtifacts = UI("PopUpArtifacts", root).AddComponent<UIPopUpArtifacts>();
        popUpArtifacts.popUpYesNo = popUpYesNo;
        popUpArtifacts.panel = UI("ArtifactsPanel", popUpArtifacts.transform, false);
        Transform panel = popUpArtifacts.panel.transform;
        Label("ArtifactsTitle", panel, "Artifacts");
        popUpArtifacts.buttonClose = Btn("CloseArtifactsButton", panel, "Close");
        popUpArtifacts.buttonRespec = Btn("RespecButton", panel, "Respec");
        // The particles live in the artifact panel. The VirtualPS made in BuildWorld holds the
        // reference.
        virtualPS.artifactBuy = UI("ArtifactBuyParticles", panel).AddComponent<ParticleSystem>();
        // Tiles are made for the enum values 1 up to Total - 1. Value 0 gets no tile, and Total
        // only marks the end.
        for (int i = 1; i < (int)Artifact.ArtifactType.Total; i++)
        {
            var type = (Artifact.ArtifactType)i;
            GameObject tile = UI("Artifact" + type, panel);
            tile.AddComponent<Image>();
            tile.AddComponent<Button>();
            tile.AddComponent<Animator>();
            var artifact = tile.AddComponent<UIArtifact>();
            artifact.artifactType = type;
            artifact.textUpgradeCost = Label("Cost", tile.transform);
            artifact.textLevel = Label("Level", tile.transform);
            artifact.hintGO = UI("Hint", tile.transform, false);
            // The name shown is the enum name split into words by Words. For example, a value
            // named BonusGold_Drop would show "Bonus Gold Drop".
            Label("Name", artifact.hintGO.transform, Words(type.ToString()));
            // This text is a format string with one {0} slot, not the final description.
            artifact.textDescription = Label("Description", artifact.hintGO.transform, "Now:\n{0}");
            artifact.textEffect = Label("Effect", artifact.hintGO.transform);
            artifact.mobileBuyButton = Btn("MobileBuyButton", tile.transform, "Buy");
        }
    }

    private static void BuildHud()
    {
        // The HUD gets its own canvas, with CanvasScaler and CanvasScalerHelper on it.
        GameObject hud = UI("HUD", null);
        hud.AddComponent<Canvas>();
        hud.AddComponent<CanvasScaler>();
        hud.AddComponent<CanvasScalerHelper>();
        // Every HUD widget below is parented to HudShake. The background shakes this one
        // transform, and all of them move with it.
        Transform t = UI("HudShake", hud.transform).transform;
        arenaBackground.shakeTransform = t;
        arenaBackground.textArenaName = Label("ArenaName", t);
        arenaBackground.blackOverlay = UI("BlackOverlay", t).AddComponent<Image>();
        // The overlay starts disabled.
        arenaBackground.blackOverlay.enabled = false;

        GameObject alertsGO = UI("Alerts", t);
        alertsGO.AddComponent<Animator>();
        uiAlerts = alertsGO.AddComponent<UIAlerts>();
        uiAlerts.textHeader = Label("AlertHeader", alertsGO.transform);
        uiAlerts.textShadow = Label("AlertShadow", alertsGO.transform);
        uiAlerts.textAlert = Label("AlertText", alertsGO.transform);
        uiAlerts.imageSymbol = UI("AlertSymbol", alertsGO.transform).AddComponent<Image>();
        // Arena and RainbowBall share one alert widget.
        arena.uiAlerts = uiAlerts;
        rainbowBall.uiAlerts = uiAlerts;

        var waveHP = UI("WaveHP", t).AddComponent<UIWaveHP>();
        // The wave display reuses the arena name label made above; it does not create a second
        // label.
        waveHP.textArenaName = arenaBackground.textArenaName;
        waveHP.textWaveHP = Label("WaveHPText", waveHP.transform);
        waveHP.rectTransformHP = (RectTransform)UI("WaveHPBar", waveHP.transform).transform;
        waveHP.textBossTime = Label("BossTimeText", waveHP.transform);
        waveHP.scrollbarBossTime = UI("BossTimeBar", waveHP.transform).AddComponent<Scrollbar>();

        var arenaDisplay = UI("ArenaDisplay", t).AddComponent<ArenaDisplay>();
        arenaDisplay.remainingGO = UI("EnemiesLeft", arenaDisplay.transform);
        Label("EnemiesLeftLabel", arenaDisplay.remainingGO.transform, "Enemies Left");
        arenaDisplay.textRemainingValue = Label("EnemiesLeftValue", arenaDisplay.remainingGO.transform);
        arenaDisplay.imageInfinity = UI("EnemiesLeftInfinity", arenaDisplay.remainingGO.transform).AddComponent<Image>();
        arenaDisplay.bossGO = UI("BossTimer", arenaDisplay.transform);
        Label("BossTimerLabel", arenaDisplay.bossGO.transform, "Boss Time");
        arenaDisplay.TextBossValue = Label("BossTimerValue", arenaDisplay.bossGO.transform);

        var previewList = UI("ArenaPreviews", t).AddComponent<UIArenaPreviewList>();
        previewList.arenaBackground = arenaBackground;
        Label("ArenaPreviewsLabel", previewList.transform, "Wave");
        // The preview is an inactive template that UIArenaPreviewList holds.
        GameObject preview = UI("ArenaPreview", previewList.transform, false);
        var previewBorder = preview.AddComponent<Image>();
        var previewButton = preview.AddComponent<Button>();
        preview.AddComponent<Animator>();
        var uiPreview = preview.AddComponent<UIArenaPreview>();
        uiPreview.imageBorder = previewBorder;
        uiPreview.button = previewButton;
        uiPreview.textArenaNumber = Label("ArenaPreviewNumber", preview.transform);
        uiPreview.imageThumbnail = UI("ArenaPreviewThumbnail", preview.transform).AddComponent<Image>();
        uiPreview.borderEnabledColor = Color.white;
        // Border colours: white when enabled, yellow (1,1,0) when current, mid-grey (0.5) when
        // disabled.
        uiPreview.borderCurrentColor = new Color(1, 1, 0);
        uiPreview.borderDisabledColor = new Color(0.5f, 0.5f, 0.5f);
        previewList.arenaPreviewTemplate = preview;

        // A screen-space widget: its position is its pixel on the screen.
        var widgetGold = UI("WidgetGold", t).AddComponent<WidgetGold>();
        // HUD and HudShake stay at the origin unless moved, so transform.position is (640, 680,
        // 0). GetPosition turns that pixel into a ray. If HudShake is offset while shaking, the
        // point the coins fly to shifts by the same amount.
        widgetGold.transform.localPosition = new Vector3(640, 680, 0);
        Label("GoldLabel", widgetGold.transform, "Gold");
        widgetGold.textGold = Label("GoldValue", widgetGold.transform);

        GameObject timeCubesGO = UI("TimeCubes", t);
        timeCubesGO.AddComponent<Image>();
        var timeCubes = timeCubesGO.AddComponent<UITimeCubes>();
        // The whole time cube widget is its Button, which UITimeCubes holds as buttonArtifacts.
        timeCubes.buttonArtifacts = timeCubesGO.AddComponent<Button>();
        timeCubes.newGamePlus = newGamePlus;
        timeCubes.textTimeCubeCount = Label("TimeCubeCount", timeCubesGO.transform);
        timeCubes.textHint = Label("TimeCubesHint", timeCubesGO.transform);

        // worldPositionStays is false, so the widget keeps its local layout under HudShake.
        buyMultiple.transform.SetParent(t, false);
        buyMultiple.gameObject.AddComponent<Image>();
        buyMultiple.textLabel = Label("BuyMultipleLabel", buyMultiple.transform);
        buyMultiple.textHint = Label("BuyMultipleHint", buyMultiple.transform);

        // popUpSettings already exists because BuildPopUps ran first.
        Btn("SettingsButton", t, "Settings").onClick.AddListener(popUpSettings.Show);
        // On the HUD, so the saved mute reaches the mixer and the music at start.
        GameObject muteGO = Clickable("MuteButton", t, "Mute");
        var mute = muteGO.AddComponent<UIButtonMute>();
        mute.imageSymbol = muteGO.GetComponent<Image>();
        mute.audioMixer = audioMixer;
        // The music source is a separate scene root, outside the HUD.
        mute.musicAudioSource = Obj("Music", null).AddComponent<AudioSource>();
        // BackToClose gets only the SaveLoad reference.
        UI("BackToClose", t).AddComponent<BackToClose>().saveLoad = saveLoad;
    }

    private static void BuildPanels()
    {
        GameObject panels = UI("Panels", null);
        panels.AddComponent<Canvas>();
        GameObject left = UI("LeftPanels", panels.transform);
        // The left-panel Animator is handed to SaveLoad.
        saveLoad.leftPanelsAnimator = left.AddComponent<Animator>();

        // The skill list's playerUpgrades field takes the Skills component.
        var skillList = UI("SkillPanel", left.transform).AddComponent<UISkillList>();
        skillList.playerUpgrades = skills;
        Label("ClickDamageLabel", skillList.transform, "Click Damage");
        skillList.textTotalPlayerDPS = Label("ClickDamage", skillList.transform);
        // The skill row template stays active, as does the hero row below. The achievement,
        // ability button and arena preview templates start inactive.
        GameObject row = UI("SkillRow", skillList.transform);
        row.AddComponent<AudioSource>();
        var skill = row.AddComponent<UISkill>();
        // Hovering the row calls UISkill's OnHoverStart and OnHoverStop, through the EventTrigger
        // that Hover adds.
        Hover(row, skill);
        skill.textName = Label("SkillName", row.transform);
        skill.textDPS = Label("SkillDamage", row.transform);
        skill.textLevel = Label("SkillLevel", row.transform);
        // A null caption gives no caption child. The button's two labels are added next as its
        // children.
        skill.buyButton = Btn("SkillBuyButton", row.transform, null);
        skill.buttonStateAnimator = skill.buyButton.gameObject.AddComponent<Animator>();
        skill.textBuyCaption = Label("SkillBuyCaption", skill.buyButton.transform);
        skill.textBuyValue = Label("SkillBuyValue", skill.buyButton.transform);
        skill.hintsGO = UI("SkillHints", row.transform, false);
        skill.textHintNextLevel = Label("SkillHintNextLevel", skill.hintsGO.transform);
        skill.textHintNextDPS = Label("SkillHintNextDamage", skill.hintsGO.transform);
        // The template icon inside this list is created inactive.
        skill.upgradeIconList = UpgradeIconList("SkillUpgrades", row.transform);
        skillList.skillTemplate = row;

        var heroList = UI("HeroPanel", left.transform).AddComponent<UIHeroList>();
        heroList.heroes = heroes;
        Label("TeamLabel", heroList.transform, "Heroes");
        GameObject heroRow = UI("HeroRow", heroList.transform);
        var hero = heroRow.AddComponent<UIHero>();
        hero.textName = Label("HeroName", heroRow.transform);
        hero.textDPS = Label("HeroDPS", heroRow.transform);
        hero.textLevel = Label("HeroLevel", heroRow.transform);
        hero.buyButton = Btn("HeroBuyButton", heroRow.transform, null);
        hero.textBuyCaption = Label("HeroBuyCaption", hero.buyButton.transform);
        hero.textBuyValue = Label("HeroBuyValue", hero.buyButton.transform);
        hero.textHintNextDPS = Label("HeroNextDPS", heroRow.transform);
        hero.rateOfFireBar = UI("HeroRateOfFire", heroRow.transform).AddComponent<Scrollbar>();
        hero.upgradeIconList = UpgradeIconList("HeroUpgrades", heroRow.transform);
        // Only the hero upgrade list gets HorizontalLayoutGroupReversed.
        hero.upgradeIconList.gameObject.AddComponent<HorizontalLayoutGroupReversed>();
        heroList.heroTemplate = heroRow;

        GameObject unlocksGO = UI("AbilityUnlocks", left.transform);
        unlocksGO.AddComponent<AudioSource>();
        var unlocks = unlocksGO.AddComponent<UIAbilityUnlocks>();
        unlocks.newGamePlus = newGamePlus;
        unlocks.popUpYesNo = popUpYesNo;
        unlocks.textHeader = Label("AbilityUnlocksHeader", unlocksGO.transform, "Unlock Ability");
        unlocks.upgradeSymbol = UI("NextAbilitySymbol", unlocksGO.transform).AddComponent<Image>();
        unlocks.unlockButton = Btn("UnlockButton", unlocksGO.transform, "Unlock");
        unlocks.textUnlockCost = Label("UnlockCost", unlocks.unlockButton.transform);
        unlocks.warpButton = Btn("WarpButton", unlocksGO.transform, "Time Warp");
        // The warp button starts hidden.
        unlocks.warpButton.gameObject.SetActive(false);
        unlocks.textDimensionWarpReward = Label("WarpReward", unlocksGO.transform);
        // The unlocked ability icons are placed across these two rows.
        unlocks.iconRows = new[] { UI("AbilityIconRow1", unlocksGO.transform).transform, UI("AbilityIconRow2", unlocksGO.transform).transform };
        // Cloned while active, then hidden by UIAbilityUnlocks.
        unlocks.abilityIconTemplate = UpgradeIcon("AbilityIcon", unlocksGO.transform, true);

        var abilityList = UI("AbilityBar", panels.transform).AddComponent<UIAbilityButtonList>();
        // The ability buttons are spread over two rows.
        abilityList.rows = new[] { UI("AbilityRow1", abilityList.transform).transform, UI("AbilityRow2", abilityList.transform).transform };
        GameObject abilityGO = UI("AbilityButton", abilityList.transform, false);
        abilityGO.AddComponent<Image>();
        var abilityButton = abilityGO.AddComponent<UIAbilityButton>();
        abilityButton.abilityButton = abilityGO.AddComponent<Button>();
        abilityButton.buttonAnimator = abilityGO.AddComponent<Animator>();
        abilityButton.symbol = UI("AbilitySymbol", abilityGO.transform).AddComponent<Image>();
        abilityButton.textName = Label("AbilityName", abilityGO.transform);
        abilityButton.textQuickKey = Label("AbilityQuickKey", abilityGO.transform);
        abilityButton.textCooldown = Label("AbilityCooldown", abilityGO.transform);
        abilityButton.abilityScrollbar = UI("AbilityTimeBar", abilityGO.transform).AddComponent<Scrollbar>();
        abilityButton.hintGO = UI("AbilityHint", abilityGO.transform, false);
        abilityButton.textDescription = Label("AbilityDescription", abilityButton.hintGO.transform);
        abilityButton.textCooldownHint = Label("AbilityCooldownHint", abilityButton.hintGO.transform);
        // The template is an inactive object. The list holds its UIAbilityButton component, not
        // the GameObject.
        abilityList.abilityButtonTemplate = abilityButton;
        // Btn with null caption, so the only text is the "Activate All" label added below.
        Button activateAll = Btn("ActivateAllButton", abilityList.transform, null);
        var uiActivateAll = activateAll.gameObject.AddComponent<UIButtonActivateAll>();
        uiActivateAll.activeAbilities = activeAbilities;
        uiActivateAll.textCaption = Label("ActivateAllCaption", activateAll.transform, "Activate All");

        var achievementsList = UI("AchievementsPanel", panels.transform).AddComponent<UIAchievementsList>();
        achievementsList.achievements = achievements;
        Label("AchievementsTitle", achievementsList.transform, "Achievements");
        achievementsList.textProgress = Label("AchievementsProgress", achievementsList.transform);
        achievementsList.progressScrollbar = UI("AchievementsProgressBar", achievementsList.transform).AddComponent<Scrollbar>();
        // An inactive template. Its hint child is also inactive until shown.
        GameObject achievementGO = UI("Achievement", achievementsList.transform, false);
        achievementGO.AddComponent<Animator>();
        var achievement = achievementGO.AddComponent<UIAchievement>();
        achievement.symbol = UI("AchievementSymbol", achievementGO.transform).AddComponent<Image>();
        achievement.textName = Label("AchievementName", achievementGO.transform);
        achievement.hintGO = UI("AchievementHint", achievementGO.transform, false);
        achievement.textDescription = Label("AchievementDescription", achievement.hintGO.transform);
        achievement.textProgress = Label("AchievementProgress", achievement.hintGO.transform);
        achievementsList.achievementTemplate = achievementGO;

        GameObject statsGO = UI("StatsPanel", panels.transform);
        var uiStats = statsGO.AddComponent<UIStats>();
        uiStats.stats = stats;
        Label("StatsTitle", statsGO.transform, "Stats");
        // All stats are shown in this one Text.
        uiStats.textStatsList = Label("StatsList", statsGO.transform);

        var tutorials = UI("Tutorials", panels.transform).AddComponent<Tutorials>();
        tutorials.activeAbilities = activeAbilities;
        tutorials.heroes = heroes;
        tutorials.stats = stats;
        // Every tutorial hint starts inactive, built by Hint.
        tutorials.tutorialUpgradeClickDamageGO = Hint("TutorialUpgradeClickDamage", tutorials.transform, "Upgrade your Click Pistol");
        tutorials.tutorialUnlockActiveAbilityGO = Hint("TutorialUnlockActiveAbility", tutorials.transform, "Unlock an Active Ability");
        tutorials.tutorialUseActiveAbilityGO = Hint("TutorialUseActiveAbility", tutorials.transform, "Use your Active Ability");
        tutorials.tutorialHireHeroGO = Hint("TutorialHireHero", tutorials.transform, "Hire a Hero");
        tutorials.tutorialDestroyBlockGO = Hint("TutorialDestroyBlock", tutorials.transform, "Click the blocks to destroy them");
        tutorials.tutorialBuyMultipleGO = Hint("TutorialBuyMultiple", tutorials.transform, "Change the buy mode to buy several levels at once");
    }

    /// <summary>
    /// Builds a hint that starts inactive. Its Animator's Disappear state targets the hint object
    /// itself and turns it off.
    /// </summary>
    private static GameObject Hint(string name, Transform parent, string text)
    {
        GameObject go = UI(name, parent, false);
        // The hint's controller: Disappear takes it off the screen.
        go.AddComponent<Animator>().states.Add(new Animator.State { trigger = "Disappear", target = go, active = false });
        Label(name + "Text", go.transform, text);
        return go;
    }

    /// <summary>
    /// An upgrade icon: its symbol and name, the level it needs, and a hover hint with its cost
    /// and description.
    /// </summary>
    private static UIUpgradeIcon UpgradeIcon(string name, Transform parent, bool active)
    {
        // Callers choose whether the icon starts active. Ability unlocks pass true, and icon lists
        // pass false.
        GameObject go = UI(name, parent, active);
        go.AddComponent<Animator>();
        var icon = go.AddComponent<UIUpgradeIcon>();
        // Hovering forwards to the icon's OnHoverStart and OnHoverStop, and the cost and
        // description hint starts hidden.
        Hover(go, icon);
        icon.imageSymbol = UI(name + "Symbol", go.transform).AddComponent<Image>();
        icon.textUpgradeName = Label(name + "Name", go.transform);
        icon.textLevelRequired = Label(name + "LevelRequired", go.transform);
        icon.hintGO = UI(name + "Hint", go.transform, false);
        icon.textUpgradeCost = Label(name + "Cost", icon.hintGO.transform);
        icon.textUpgradeDescription = Label(name + "Description", icon.hintGO.transform);
        return icon;
    }

    /// <summary>
    /// The inspector's EventTrigger: pointer enter and exit call the target's OnHoverStart and
    /// OnHoverStop.
    /// </summary>
    private static void Hover(GameObject go, MonoBehaviour target)
    {
        var trigger = go.AddComponent<EventTrigger>();
        // The entries name the handler methods by string, so renaming OnHoverStart or OnHoverStop
        // breaks them without a compile error.
        trigger.triggers.Add(new EventTrigger.Entry { eventID = EventTriggerType.PointerEnter, target = target, method = "OnHoverStart" });
        trigger.triggers.Add(new EventTrigger.Entry { eventID = EventTriggerType.PointerExit, target = target, method = "OnHoverStop" });
    }

    private static UIUpgradeIconList UpgradeIconList(string name, Transform parent)
    {
        var list = UI(name, parent).AddComponent<UIUpgradeIconList>();
        // The list keeps the GameObject of an inactive icon built by UpgradeIcon.
        list.upgradeIconTemplate = UpgradeIcon("UpgradeIcon", list.transform, false).gameObject;
        return list;
    }

    private static string Words(string name)
    {
        // Underscores become spaces first. The regex then adds a space wherever a lowercase letter
        // is followed by an uppercase one, so "NewGamePlus" becomes "New Game Plus". Runs of
        // capitals stay together.
        return System.Text.RegularExpressions.Regex.Replace(name.Replace("_", " "), "(?<=[a-z])(?=[A-Z])", " ");
    }

    /// <summary>
    /// A plain object with only a Transform.
    /// </summary>
    private static GameObject Obj(string name, Transform parent, bool active = true)
    {
        var go = new GameObject(name);
        return Place(go, parent, active);
    }

    /// <summary>
    /// The same as Obj, but the object is created with a RectTransform, as the canvas widgets here
    /// need.
    /// </summary>
    private static GameObject UI(string name, Transform parent, bool active = true)
    {
        var go = new GameObject(name, typeof(RectTransform));
        return Place(go, parent, active);
    }

    private static GameObject Place(GameObject go, Transform parent, bool active)
    {
        if (parent != null)
        {
            // worldPositionStays is false, so each child starts at its parent's origin. Positions
            // set afterwards, such as the pistol's offset, are local to the parent.
            go.transform.SetParent(parent, false);
        }
        // The active flag is applied after parenting. Under an inactive parent, such as the
        // "Prefabs" root, an object set active here still stays inactive in the hierarchy.
        go.SetActive(active);
        return go;
    }

    private static Text Label(string name, Transform parent, string text = "")
    {
        // A UI object with a Text. The text defaults to the empty string, and later code fills it
        // in.
        var label = UI(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    private static Button Btn(string name, Transform parent, string caption)
    {
        // Clickable's Image plus a Button. The Button is returned so callers can wire onClick or
        // store it.
        return Clickable(name, parent, caption).AddComponent<Button>();
    }

    /// <summary>
    /// An image with a caption, for components that take the pointer click themselves.
    /// </summary>
    private static GameObject Clickable(string name, Transform parent, string caption)
    {
        GameObject go = UI(name, parent);
        go.AddComponent<Image>();
        // A null caption gives no child at all. An empty string still creates a caption Text at
        // child 0.
        if (caption != null)
        {
            Label(name + "Caption", go.transform, caption);
        }
        return go;
    }
}
