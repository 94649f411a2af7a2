/*
 * Builds the two scenes that Program registers with Engine: each builder creates its objects, adds
 * components, then fills their fields by plain assignment. Both run inside Engine.LoadScene, whose
 * building flag holds back Awake until the builder returns, so every field set after AddComponent
 * is already in place when Awake runs. Prefab templates are taken out of the scene's object list,
 * UI objects get RectTransforms so Program.OnScreen can hide what sits off screen, and objects
 * left inactive stay out of Program.Screen's output. Creation order here is also the order in
 * which Program.Screen lists texts, bars and buttons.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The two scenes of the build, made in code as the editor's scene files would hold them: the
/// objects, their components, the inspector values and the buttons' listeners.
/// </summary>
public static class Scenes
{
    /// <summary>Scene 0: the logo fades out, then scene 1 loads.</summary>
    public static void Splash()
    {
        GameObject canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
        // The fields are set after AddComponent, which works only because Engine holds back Awake
        // while a scene builder runs, so AlnoLiaFadeOut sees all four values when it wakes.
        AlnoLiaFadeOut fadeOut = canvas.AddComponent<AlnoLiaFadeOut>();
        fadeOut.fadingImage = UI("Logo", canvas).AddComponent<Image>();
        fadeOut.maxALpha = 1f;
        fadeOut.minAlpha = 0f;
        fadeOut.transitionTime = 2f;
    }

    /// <summary>Scene 1: the game.</summary>
    public static void Game()
    {
        // Prefab templates: the traps are hidden until TrapViewer shows them.
        Material floorMaterial = new Material("Floor");
        // Floor uses the same Material object that ThemeManager receives below, so the colour
        // ThemeManager puts on floorMaterial reaches the floor template; the other templates get
        // their own materials.
        GameObject floor = Prefab("Floor", floorMaterial);
        GameObject finishFloor = Prefab("Finish Floor", new Material("Finish Floor"));
        GameObject trap = Prefab("Trap", new Material("Trap"));
        // Program.Screen lists objects tagged Obstacle whose Renderer is enabled, so a trap shows
        // in the output only while TrapViewer has it visible.
        trap.tag = "Obstacle";
        // With this Collider a trap clone can overlap the ball's Collider in Engine's trigger
        // check, which sends OnTriggerEnter to the MonoBehaviours of both objects,
        // ColliderController on the ball among them.
        trap.AddComponent<Collider>();
        // Disabled on the template so that clones, which copy component field values, start
        // hidden.
        trap.GetComponent<Renderer>().enabled = false;

        GameObject game = new GameObject("Game");
        // These managers share one object, so within a frame Engine sends them Start, Update and
        // LateUpdate in this AddComponent order.
        GlobalVariables globals = game.AddComponent<GlobalVariables>();
        ThemeManager themeManager = game.AddComponent<ThemeManager>();
        CreateBlocks createBlocks = game.AddComponent<CreateBlocks>();
        TrapViewer trapViewer = game.AddComponent<TrapViewer>();
        AdManager adManager = game.AddComponent<AdManager>();
        GameServices gameServices = game.AddComponent<GameServices>();
        PlayerGameUse playerGameUse = game.AddComponent<PlayerGameUse>();
        RateUsPrompter rateUsPrompter = game.AddComponent<RateUsPrompter>();
        ParticleController particleController = game.AddComponent<ParticleController>();

        Material[] skins = { new Material("Skin 0"), new Material("Skin 1"), new Material("Skin 2"), new Material("Skin 3") };
        GameObject ball = new GameObject("Ball");
        // The ball starts at (0, 7.75, 2); the camera below sits at (0, 12, -8), 4.25 units higher
        // and 10 units behind, tilted 20 degrees about x.
        ball.transform.position = new Vector3(0, 7.75f, 2);
        ball.AddComponent<Renderer>().sharedMaterial = skins[0];
        ball.AddComponent<Collider>();
        ball.AddComponent<ColliderController>().globalVariables = globals;
        BallParent ballParent = ball.AddComponent<BallParent>();
        BallController ballController = ball.AddComponent<BallController>();
        GameObject fragments = new GameObject("Ball Fragments");
        // Eight small fragments start inactive, so FindObjectsOfType skips them until activated;
        // their renderers go to canvasManager.ballFragmentsRenderer in this index order.
        Renderer[] fragmentRenderers = new Renderer[8];
        for (int i = 0; i < fragmentRenderers.Length; i++)
        {
            GameObject fragment = Child("Fragment " + i, fragments);
            fragment.transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
            fragmentRenderers[i] = fragment.AddComponent<Renderer>();
            fragment.AddComponent<Rigidbody>();
            fragment.SetActive(false);
        }

        GameObject camera = new GameObject("Camera");
        camera.transform.position = new Vector3(0, 12, -8);
        camera.transform.rotation = Quaternion.Euler(20, 0, 0);
        CameraMovement cameraMovement = camera.AddComponent<CameraMovement>();

        GameObject ballParticles = new GameObject("Ball Particles");
        ParticleSystem ballParticleSystem = ballParticles.AddComponent<ParticleSystem>();
        BallParticle ballParticle = ballParticles.AddComponent<BallParticle>();
        BallParticlesParent ballParticlesParent = ballParticles.AddComponent<BallParticlesParent>();
        for (int i = 0; i < 6; i++)
        {
            GameObject particle = Child("Particle " + i, ballParticles);
            particle.AddComponent<ParticleSystem>();
            particle.SetActive(false);
        }

        GameObject fireworks = new GameObject("Fireworks");
        FireworksParent fireworksParent = fireworks.AddComponent<FireworksParent>();
        for (int i = 0; i < 5; i++)
            Child("Firework " + i, fireworks).AddComponent<ParticleSystem>();
        GameObject finishParticles = new GameObject("Finish Particles");

        GameObject skinsParent = new GameObject("Skins");
        // Read by index with skins: skin i gets conditions[i], so this array needs at least as
        // many entries as skins.
        string[] conditions = { "s0", "l3", "s200", "l10" };
        for (int i = 0; i < skins.Length; i++)
        {
            // The colour steps per skin: skin 0 is (1, 0.3, 0.5), skin 1 (0.75, 0.5, 0.5), skin 3
            // (0.25, 0.9, 0.5). The ball's renderer starts with the same skins[0] Material object.
            skins[i].color = new Color(1f - i * 0.25f, 0.3f + i * 0.2f, 0.5f);
            BallType ballType = Child("Skin " + i, skinsParent).AddComponent<BallType>();
            ballType.material = skins[i];
            ballType.availableCondition = conditions[i];
            ballType.overviewSprite = new Sprite();
        }

        // Program.Click selects a button through EventSystem.current before running its listeners,
        // so this object must exist before any button here can be clicked; Splash creates none but
        // also has no buttons.
        EventSystem.current = new GameObject("EventSystem").AddComponent<EventSystem>();

        // The canvas, drawn in this order.
        GameObject canvas = new GameObject("Canvas", typeof(RectTransform));
        // Program.Screen follows creation order, so moving a line below changes the order of the
        // printed screen.
        Canvas mainCanvas = canvas.AddComponent<Canvas>();
        CanvasManager canvasManager = canvas.AddComponent<CanvasManager>();
        GameObject screenButton = Button("Screen", canvas, ballController.XMoveStart);
        GameObject runBar = UI("Run Bar", canvas);
        // Labels created with empty text are left out of Program.Screen until a script fills them.
        Text barCurrentLevel = Label("Current Level", runBar, string.Empty);
        Text barNextLevel = Label("Next Level", runBar, string.Empty);
        Image runFill = UI("Run Fill", runBar).AddComponent<Image>();
        // Program.Screen prints filled images as a truncated percentage: a fillAmount of 0.375
        // shows as 37%.
        runFill.type = Image.Type.Filled;
        runFill.fillAmount = 0f;
        Text scoreText = Label("Score", canvas, string.Empty);
        Text speedText = Label("Speed", canvas, string.Empty);
        Button("Refresh", canvas, globals.Refresh);
        GameObject currentScore = Label("Current Score", canvas, string.Empty).gameObject;
        GameObject bestScore = Label("Best Score", canvas, string.Empty).gameObject;
        GameObject completed = Label("Completed", canvas, string.Empty).gameObject;
        // Starts inactive, so Program.Screen skips it until a script activates it.
        completed.SetActive(false);
        GameObject tapToPlay = Label("Tap To Play", canvas, "TAP TO PLAY").gameObject;
        // A label that also carries a Button, so Click finds it by name and Screen lists it among
        // the buttons; unlike those made by Button(), it has no Image.
        tapToPlay.AddComponent<Button>().onClick.AddListener(canvasManager.RunStart);
        TapToPlayAnimate tapToPlayAnimate = tapToPlay.AddComponent<TapToPlayAnimate>();
        GameObject retry = Label("Retry", canvas, "TAP TO RETRY").gameObject;
        // A clickable label like Tap To Play; since it starts inactive, clicking it answers that
        // it is hidden.
        retry.AddComponent<Button>().onClick.AddListener(globals.TriggerRestartLevelInstantly);
        retry.SetActive(false);
        // Indices 0 and 1 follow the order of canvasManager.panels and panelRects set below:
        // levels panel first, balls panel second.
        GameObject levelsButton = Button("Levels", canvas, () => canvasManager.PanelButtonClick(0));
        GameObject mainButtons = UI("Main Buttons", canvas);
        Button("Balls", mainButtons, () => canvasManager.PanelButtonClick(1));
        Button("Leaderboard", mainButtons, gameServices.LeaderboardClicked);
        Button("Rate", mainButtons, canvasManager.MainButtonsRateClicked);
        Button("Share", mainButtons, canvasManager.ShareButtonClick);

        // The two panels wait off screen, one screen width to the right, and slide in.
        Vector2 offScreen = new Vector2(Screen.width, 0);
        // Both panels start with offsetMin.x equal to Screen.width, which Program.OnScreen counts
        // as off screen, so everything inside stays hidden until offsetMin.x is moved below
        // Screen.width.
        GameObject levelsPanel = Panel("Levels Panel", canvas, offScreen);
        GameObject levelGrid = UI("Level Grid", levelsPanel);
        for (int i = 0; i < 25; i++)
        {
            // Cells are named from 1 while i starts at 0, and every cell gets the same listener
            // with no argument.
            GameObject cell = Button("Cell " + (i + 1), levelGrid, canvasManager.LevelGridElementClick);
            ((RectTransform)cell.transform).anchoredPosition = new Vector2(i % 5 * 60, -(i / 5) * 60);
            Label("Cell " + (i + 1) + " Number", cell, string.Empty);
        }
        GameObject selectedLevel = UI("Selected Level", levelGrid);
        selectedLevel.tag = "Selected Level";
        selectedLevel.AddComponent<Image>();
        Button("Left", levelsPanel, canvasManager.LevelsLeftButtonClick);
        Button("Right", levelsPanel, canvasManager.LevelsRightButtonClick);
        Button("Levels Back", levelsPanel, canvasManager.LevelsBackClicked);

        GameObject ballsPanel = Panel("Balls Panel", canvas, offScreen);
        GameObject ballGrid = UI("Ball Grid", ballsPanel);
        for (int i = 0; i < skins.Length; i++)
        {
            // A copy per pass: a for loop shares one i, so lambdas capturing i would all see its
            // final value, 4.
            int index = i;
            GameObject element = Button("Ball " + i, ballGrid, () => canvasManager.BallGridElementClick(index));
            GameObject overview = UI("Ball " + i + " Overview", element);
            UI("Ball " + i + " Image", overview).AddComponent<Image>();
            Label("Ball " + i + " Condition", overview, string.Empty);
            // The fill sits two levels under the element, Bar then Progress, and is a Filled
            // image, so Screen prints it as a percentage once the balls panel is on screen.
            Image fill = UI("Ball " + i + " Progress", UI("Ball " + i + " Bar", element)).AddComponent<Image>();
            fill.type = Image.Type.Filled;
        }
        GameObject ballsBack = Button("Balls Back", ballsPanel, canvasManager.BallGridBackButton);
        ballsBack.SetActive(false);

        // The panel and its three buttons start inactive; rateUsPrompter receives it below
        // together with the two objects in objectsWillBeTurnedOnOff.
        GameObject rateUsPanel = UI("Rate Us", canvas);
        Label("Rate Us Question", rateUsPanel, "ENJOYING THE GAME? RATE US!");
        Button("Rate Now", rateUsPanel, rateUsPrompter.RateNowClicked);
        Button("Not Now", rateUsPanel, rateUsPrompter.NotNowClicked);
        Button("Never", rateUsPanel, rateUsPrompter.DoNotShowAgainClicked);
        rateUsPanel.SetActive(false);

        // Inspector values.
        globals.gameServices = gameServices;
        globals.themeManager = themeManager;
        globals.rateUsPrompter = rateUsPrompter;
        globals.cameraMovement = cameraMovement;
        globals.ballTransform = ball.transform;
        globals.ballParent = ballParent;
        globals.createBlocks = createBlocks;
        globals.ballController = ballController;
        globals.canvasManager = canvasManager;
        globals.ballParticlesParent = ballParticlesParent;
        globals.fireworksParent = fireworksParent;
        globals.level1Speed = 10f;
        globals.increaseRateByLevel = 0.5f;
        globals.GameSpeedIncreaseRate = 0.2f;
        globals.blockUnitDividedNormalUnit = 2;
        globals.JumpMinSpeedRate = 0.6f;
        globals.jumpSmoothPower = 2f;
        globals.runFinished = true;
        globals.nextLevelDelay = 2f;
        globals.failedLevelDelay = 1f;
        globals.GameSpeedText = speedText;

        // ThemeManager.Start colours floorMaterial with entry 0, (0.2, 0.6, 1); each ChangeTheme
        // steps on and wraps, 0, 1, 2, 0, so the array must not be empty.
        themeManager.floorColor = new[] { new Color(0.2f, 0.6f, 1f), new Color(1f, 0.5f, 0.2f), new Color(0.4f, 0.9f, 0.4f) };
        themeManager.floorMaterial = floorMaterial;

        createBlocks.ballTransform = ball.transform;
        createBlocks.themeManager = themeManager;
        createBlocks.globalVariables = globals;
        createBlocks.ballController = ballController;
        createBlocks.minObstacleCountLevel = 2;
        createBlocks.blockGroupsWidthInterval = 8f;
        createBlocks.blockGroupsHeightInterval = 2f;
        createBlocks.obstacleWidth = 2f;
        createBlocks.obstacleHeight = 1f;
        createBlocks.blockHeight = 1f;
        createBlocks.blockWidth = 4f;
        createBlocks.blockFirstSpaceProbability = 0.5f;
        createBlocks.obstacleChances = new[] { 0, 0, 2, 3, 1 };
        createBlocks.obstacleSpaceChances = new[] { 0, 0, 0, 2, 2, 1 };
        createBlocks.floorGO = floor;
        createBlocks.finishFloorGO = finishFloor;
        createBlocks.trapGO = trap;
        createBlocks.finishParticleTransform = finishParticles.transform;
        createBlocks.finishParticleSystem = finishParticles.AddComponent<ParticleSystem>();
        createBlocks.fireworksParent = fireworksParent;
        createBlocks.finishFlagLength = 4f;

        trapViewer.globalVariables = globals;
        trapViewer.createBlocks = createBlocks;
        // TrapViewer hides the shown traps after WaitForSeconds(1.5); in Engine's loop a wait
        // resumes on the first later frame whose Time.time reaches the due time, about 90 frames
        // at 60 a second.
        trapViewer.trapShowTime = 1.5f;
        // AdManager shows an interstitial on the 3rd, 6th, 9th crash and so on; the value must not
        // be 0, since the crash count is taken modulo it.
        adManager.crashesPerInterstitial = 3;
        adManager.interstitialPlacementId = "video";
        playerGameUse.maxNotUpdateTime = 5f;
        rateUsPrompter.playerGameUse = playerGameUse;
        rateUsPrompter.minSecondsInGameToPrompt = 120f;
        rateUsPrompter.objectsWillBeTurnedOnOff = new[] { screenButton, runBar };
        rateUsPrompter.rateUsPanel = rateUsPanel;
        particleController.particleSystem = ballParticleSystem;
        particleController.globalVariables = globals;
        particleController.particleMaterial = new Material("Ball Particle");

        ballParent.ballTransform = ball.transform;
        ballController.ballParent = ballParent;
        ballController.ballTransform = ball.transform;
        ballController.ballFragmentsParentTransform = fragments.transform;
        ballController.ballTrailRenderer = ball.AddComponent<TrailRenderer>();
        ballController.globalVariables = globals;
        ballController.createBlocks = createBlocks;
        ballController.trapViewer = trapViewer;
        ballController.cameraMovement = cameraMovement;
        ballController.roll = true;
        ballController.rotateSpeed = 30f;
        ballController.jumpingChamberRadius = 16f;
        ballController.ballMaxPosX = 1.25f;
        ballController.ballMoveSpeedX = 0.5f;

        cameraMovement.globalVariables = globals;
        cameraMovement.ballTransform = ball.transform;
        cameraMovement.totalDestroyedMoveTime = 1f;
        ballParticle.globalVariables = globals;
        ballParticle.ballTransform = ball.transform;
        ballParticlesParent.globalVariables = globals;
        fireworksParent.fireorkActivationInterval = 0.2f;

        canvasManager.adManager = adManager;
        canvasManager.cameraMovement = cameraMovement;
        canvasManager.themeManager = themeManager;
        canvasManager.createBlocks = createBlocks;
        canvasManager.globalVariables = globals;
        canvasManager.ballTransform = ball.transform;
        canvasManager.ballsParentTransform = skinsParent.transform;
        canvasManager.ballFragmentsRenderer = fragmentRenderers;
        canvasManager.mainCanvas = mainCanvas;
        canvasManager.levelsButtonGO = levelsButton;
        // panels and panelRects list the same two objects in the same order; each target offset
        // array holds one zero vector per panel.
        canvasManager.panels = new[] { levelsPanel, ballsPanel };
        canvasManager.panelRects = new[] { (RectTransform)levelsPanel.transform, (RectTransform)ballsPanel.transform };
        canvasManager.animatingTimeInSec = 0.3f;
        canvasManager.panelsTargetOffsetMins = new Vector2[2];
        canvasManager.panelsTargetOffsetMaxs = new Vector2[2];
        canvasManager.ballTypesGridParent = (RectTransform)ballGrid.transform;
        canvasManager.ballGridClickedElementColor = new Color(1f, 0.8f, 0.2f);
        canvasManager.ballGridNoClickedElementColor = new Color(1f, 1f, 1f);
        canvasManager.mainButtons = mainButtons;
        canvasManager.retryTextGO = retry;
        canvasManager.tapToPlayGO = tapToPlay;
        canvasManager.bestScoreTextGO = bestScore;
        canvasManager.currentScoreTextGO = currentScore;
        canvasManager.completedPercentageGO = completed;
        canvasManager.ballsBackButton = ballsBack;
        canvasManager.barCurrentLevelText = barCurrentLevel;
        canvasManager.barNextLevelText = barNextLevel;
        canvasManager.runFilledImages = new[] { runFill };
        canvasManager.scoreText = scoreText;
        canvasManager.scoreTextRect = (RectTransform)scoreText.transform;
        canvasManager.scoreTextAnimSpeed = 0.1f;
        canvasManager.scoreTextAnimTotalProcess = 0.3f;
        canvasManager.scoreTextAnimScale = new Vector3(1.2f, 1.2f, 1f);
        canvasManager.gridParentGO = levelGrid;
        canvasManager.unlockedLevelSprite = new Sprite();
        canvasManager.lockedLevelSprite = new Sprite();
        canvasManager.lockedLevelSpriteColor = new Color(0.5f, 0.5f, 0.5f);

        tapToPlayAnimate.maxScale = new Vector3(1.2f, 1.2f, 1f);
        tapToPlayAnimate.transitionTime = 1f;
        tapToPlayAnimate.minAlpha = 0.4f;
    }

    /// <summary>
    /// Built while the scene builder runs, the template gets no Awake; Engine.Prefab then removes
    /// it from the object list, so Find and FindObjectsOfType never return it and it gets no
    /// messages.
    /// </summary>
    static GameObject Prefab(string name, Material material)
    {
        GameObject template = new GameObject(name);
        template.AddComponent<Renderer>().sharedMaterial = material;
        return Engine.Prefab(template);
    }

    /// <summary>
    /// The parent is set while the child is still at the world origin; as the parent setter keeps
    /// world position, the local position becomes minus the parent's position, which is zero for
    /// every parent used here.
    /// </summary>
    static GameObject Child(string name, GameObject parent)
    {
        GameObject child = new GameObject(name);
        child.transform.parent = parent.transform;
        return child;
    }

    /// <summary>
    /// Offsets start at zero, so Program.OnScreen hides the object only through inactivity or an
    /// offsetMin.x of at least Screen.width here or on an ancestor.
    /// </summary>
    static GameObject UI(string name, GameObject parent)
    {
        GameObject ui = new GameObject(name, typeof(RectTransform));
        ui.transform.parent = parent.transform;
        return ui;
    }

    static Text Label(string name, GameObject parent, string text)
    {
        Text label = UI(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    static GameObject Button(string name, GameObject parent, Action onClick)
    {
        // Program.Click matches this GameObject name and takes the first match, so button names
        // need to stay distinct.
        GameObject button = UI(name, parent);
        button.AddComponent<Image>();
        button.AddComponent<Button>().onClick.AddListener(onClick);
        return button;
    }

    static GameObject Panel(string name, GameObject parent, Vector2 offset)
    {
        GameObject panel = UI(name, parent);
        RectTransform rect = (RectTransform)panel.transform;
        // Program.OnScreen reads only offsetMin, so a panel slid back in needs offsetMin.x below
        // Screen.width to count as on screen.
        rect.offsetMin = rect.offsetMax = offset;
        return panel;
    }
}
