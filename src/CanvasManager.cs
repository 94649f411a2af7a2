/*
 * Drives the game's UI canvas: Awake caches the level grid, ball skin grid and score label
 * components, Start fills them from globalVariables.playerData, and Update animates the score text
 * and the sliding panels every frame. A panel button opens a panel by setting its flag in
 * panelsWillBeActivated. AnimatePanels reads that flag to slide the panel's offsets toward their
 * targets, and the back handlers clear it so the same shared timer slides the panel back. Level
 * and skin choices are written into playerData and saved through DataConnection.SetPlayerData.
 * Mode methods switch which HUD objects are visible for the ready, running and hit states, and the
 * hit state checks for an interstitial ad after a short random delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.IO;

public class CanvasManager : MonoBehaviour
{
    public AdManager adManager;
    public CameraMovement cameraMovement;
    public ThemeManager themeManager;
    public CreateBlocks createBlocks;
    public GlobalVariables globalVariables;
    public Transform ballTransform;
    public Transform ballsParentTransform;
    public Renderer[] ballFragmentsRenderer;
    public Canvas mainCanvas;
    public GameObject levelsButtonGO;
    /// <summary>
    /// Set when a grid click picks a level other than the current one. LevelsBackClicked reads it
    /// to reset the run scores and speed, then clears it.
    /// </summary>
    bool levelChanged;
    /// <summary>
    /// Makes sure AnimatePanels turns levelsButtonGO back on only once after a panel has fully
    /// closed. PanelButtonClick resets it to false.
    /// </summary>
    bool activatedLevelButtonGO;

    public GameObject[] panels;
    /// <summary>
    /// Index 0 is the levels panel and index 1 is the ball panel, matching PanelButtonClick,
    /// LevelsBackClicked and BallGridBackButton.
    /// </summary>
    public RectTransform[] panelRects;
    public float animatingTimeInSec;
    /// <summary>
    /// One timer shared by every panel. It counts up while any panel is flagged and down otherwise,
    /// clamped to the range 0 to animatingTimeInSec, and its ratio to animatingTimeInSec is the
    /// Lerp fraction.
    /// </summary>
    float currentAnimatingTimeInSec;
    /// <summary>
    /// Resting offsets captured once in InitializePanelAnimVariables; every slide lerps from these
    /// values toward the target arrays.
    /// </summary>
    Vector2[] panelsOffsetMins;
    Vector2[] panelsOffsetMaxs;
    public Vector2[] panelsTargetOffsetMins;
    public Vector2[] panelsTargetOffsetMaxs;
    /// <summary>
    /// At most one entry is true at a time, because PanelButtonClick sets a flag only when none is
    /// already set.
    /// </summary>
    bool[] panelsWillBeActivated;
    /// <summary>
    /// Index of the panel opened most recently, or -1 before any panel has opened. While no flag is
    /// set, this panel slides back.
    /// </summary>
    int lastActivatedPanel;

    BallType[] ballTypes;
    Transform[] ballTypesTransform;
    GameObject[] ballTypesGO;
    public RectTransform ballTypesGridParent;
    public Color ballGridClickedElementColor;
    public Color ballGridNoClickedElementColor;
    /// <summary>
    /// These four arrays are indexed by child order under ballTypesGridParent and are filled in
    /// GetBallPanelVariables.
    /// </summary>
    Image[] ballImages;
    Text[] conditionTexts;
    Image[] fillImages;
    Image[] ballTypesBG;
    /// <summary>
    /// Filled by InitializeBallsPanel. BallGridElementClick ignores taps on entries that are false.
    /// </summary>
    bool[] ballsAvailable;
    /// <summary>
    /// Skin currently highlighted in the grid. It is written to playerData only when the ball
    /// panel's back button is pressed.
    /// </summary>
    int clickedBallIndex;
    int animatingPanelIndex;
    float animatingProcessInSec;

    public GameObject mainButtons;
    public GameObject retryTextGO;
    public GameObject tapToPlayGO;
    public GameObject bestScoreTextGO;
    public GameObject currentScoreTextGO;
    public GameObject completedPercentageGO;
    public GameObject ballsBackButton;
    Text bestScoreText;
    Text currentScoreText;
    Text completedPercentageText;

    public Text barCurrentLevelText;
    public Text barNextLevelText;
    public Image[] runFilledImages;
    public Text scoreText;

    public RectTransform scoreTextRect;
    public float scoreTextAnimSpeed;
    public float scoreTextAnimTotalProcess;
    float scoreTextAnimCurrentProcess;
    bool scoreTextAnimate;
    public Vector3 scoreTextAnimScale;

    // Others
    public GameObject gridParentGO;
    /// <summary>
    /// The three lists are parallel, with one entry per level cell in child order. The child tagged
    /// "Selected Level" is left out of them.
    /// </summary>
    [HideInInspector] public List<RectTransform> gridElementImageRects;
    [HideInInspector] public List<Image> gridElementImages;
    [HideInInspector] public List<Text> gridElementTexts;
    [HideInInspector] public RectTransform selectedImageRect;
    public Sprite unlockedLevelSprite;
    public Sprite lockedLevelSprite;
    public Color lockedLevelSpriteColor;
    /// <summary>
    /// 1-based page of the level grid that is currently shown.
    /// </summary>
    [HideInInspector] public int currentPage;
    int selectedLevel;

    private void Awake()
    {
        // Must run before Start, which divides by gridElementImageRects.Count.
        GetPanelVariables();
        GetBallPanelVariables();
        // Captures the panels' resting offsets before any animation can move them.
        InitializePanelAnimVariables();

        bestScoreText = bestScoreTextGO.GetComponent<Text>();
        currentScoreText = currentScoreTextGO.GetComponent<Text>();
        completedPercentageText = completedPercentageGO.GetComponent<Text>();

        levelChanged = false;
    }

    private void Start()
    {
        // Finds the 1-based page that holds the current level. With 25 cells, level 25 gives
        // 24/25+1 = 1 and level 26 gives 25/25+1 = 2.
        currentPage = (globalVariables.playerData.currentLevel - 1) / gridElementImageRects.Count + 1;
        InitializeLevelsPanel(globalVariables.playerData.currentLevel, currentPage);
        InitializeRunLevelBar();
        InitializeBallsPanel();
        UpdateMiddleScores(globalVariables.playerData.currentScore, globalVariables.playerData.bestScore);
        UpdateBallInScene(globalVariables.playerData.selectedBallIndex);
    }

    private void Update()
    {
        AnimateScoreText();
        AnimatePanels();
    }

    /// <summary>
    /// Splits the level grid's children. The child tagged "Selected Level" becomes the highlight
    /// marker. Every other child becomes a cell, and its RectTransform, Image and first child's
    /// Text are stored at the same index in the three lists.
    /// </summary>
    private void GetPanelVariables()
    {
        RectTransform gridParentRect = gridParentGO.GetComponent<RectTransform>();
        gridElementImageRects = new List<RectTransform>();
        gridElementImages = new List<Image>();
        gridElementTexts = new List<Text>();

        for (int i = 0; i < gridParentRect.childCount; i++)
        {
            RectTransform child = gridParentRect.GetChild(i).GetComponent<RectTransform>();

            if (child.CompareTag("Selected Level"))
                selectedImageRect = child;
            else
            {
                gridElementImageRects.Add(child);
                gridElementImages.Add(child.GetComponent<Image>());
                gridElementTexts.Add(child.GetChild(0).GetComponent<Text>());
            }
        }
    }

    /// <summary>
    /// Ball arrays are sized by the children of ballsParentTransform and UI arrays by the children
    /// of the grid. Entries are matched only by child order, so both hierarchies must list the
    /// skins in the same order.
    /// </summary>
    private void GetBallPanelVariables()
    {
        ballTypesTransform = new Transform[ballsParentTransform.childCount];
        ballTypesGO = new GameObject[ballsParentTransform.childCount];
        ballTypes = new BallType[ballsParentTransform.childCount];
        conditionTexts = new Text[ballTypesGridParent.childCount];
        ballImages = new Image[ballTypesGridParent.childCount];
        fillImages = new Image[ballTypesGridParent.childCount];
        ballTypesBG = new Image[ballTypesGridParent.childCount];

        for (int i = 0; i < ballsParentTransform.childCount; i++)
        {
            ballTypesTransform[i] = ballsParentTransform.GetChild(i);
            ballTypesGO[i] = ballTypesTransform[i].gameObject;
            ballTypes[i] = ballTypesGO[i].GetComponent<BallType>();
        }

        for (int i = 0; i < ballTypesGridParent.childCount; i++)        // Assigns Components from Grid Elements
        {
            // Each grid element's child 0 holds the ball image (its child 0) and the condition
            // text (its child 1). Its child 1 holds the fill bar image as its first child.
            RectTransform gridElementTransform = (RectTransform)ballTypesGridParent.GetChild(i);
            RectTransform firstChildTransform = (RectTransform)gridElementTransform.GetChild(0);
            RectTransform secondChildTransform = (RectTransform)gridElementTransform.GetChild(1);
            conditionTexts[i] = firstChildTransform.GetChild(1).GetComponent<Text>();
            ballImages[i] = firstChildTransform.GetChild(0).GetComponent<Image>();
            fillImages[i] = secondChildTransform.GetChild(0).GetComponent<Image>();
            ballTypesBG[i] = gridElementTransform.GetComponent<Image>();
        }
    }

    /// <summary>
    /// Unlocked cells show their level number with the unlocked sprite and the theme's floor color.
    /// Locked cells get the locked sprite and empty text, and that empty text is what makes
    /// LevelGridElementClick ignore them. The highlight marker is shown only if selectedLevel falls
    /// on this page.
    /// </summary>
    public void InitializeLevelsPanel(int selectedLevel, int page)
    {
        for (int i = 0; i < gridElementImageRects.Count; i++)
        {
            // Cell i maps to level i+1+(currentPage-1)*count. With 25 cells on page 2, cell 0 is
            // level 26 and is unlocked only when lastUnlockedLevel > 25.
            if (globalVariables.playerData.lastUnlockedLevel > i + (currentPage - 1) * gridElementTexts.Count)
            {
                gridElementImages[i].type = Image.Type.Sliced;
                gridElementTexts[i].text = "" + (i + 1 + (page - 1) * gridElementTexts.Count);
                gridElementImages[i].sprite = unlockedLevelSprite;
                gridElementImages[i].color = themeManager.floorColor[themeManager.selectedColorIndex];
            }
            else
            {
                gridElementImages[i].type = Image.Type.Simple;
                gridElementImages[i].sprite = lockedLevelSprite;
                gridElementImages[i].color = lockedLevelSpriteColor;
                gridElementTexts[i].text = string.Empty;
            }
        }
        // With 25 cells, page 2 spans levels 26 to 50.
        int pageMax = page * gridElementTexts.Count;
        int pageMin = 1 + (page - 1) * gridElementTexts.Count;

        if (selectedLevel <= pageMax && selectedLevel >= pageMin)
        {
            // Level 27 with 25 cells gives index 1, the second cell.
            int textIndex = (selectedLevel - 1) % gridElementTexts.Count;
            selectedImageRect.anchoredPosition = gridElementImageRects[textIndex].anchoredPosition;
            selectedImageRect.gameObject.SetActive(true);
        }
        else
            selectedImageRect.gameObject.SetActive(false);
    }

    /// <summary>
    /// Must run before AnimatePanels uses the offset arrays. It also resets every open flag and the
    /// last opened panel.
    /// </summary>
    public void InitializePanelAnimVariables()
    {
        lastActivatedPanel = -1;
        panelsOffsetMins = new Vector2[panelRects.Length];
        panelsOffsetMaxs = new Vector2[panelRects.Length];

        for (int i = 0; i < panelRects.Length; i++)
        {
            panelsOffsetMins[i] = panelRects[i].offsetMin;
            panelsOffsetMaxs[i] = panelRects[i].offsetMax;
        }

        panelsWillBeActivated = new bool[panelRects.Length];

        for (int i = 0; i < panelsWillBeActivated.Length; i++)
            panelsWillBeActivated[i] = false;
    }

    /// <summary>
    /// scoreText shows "LEVEL n" until UpdateRunScore replaces it with the score.
    /// </summary>
    public void InitializeRunLevelBar()
    {
        scoreText.text = "LEVEL " + globalVariables.playerData.currentLevel;
        barCurrentLevelText.text = string.Empty + globalVariables.playerData.currentLevel;
        barNextLevelText.text = string.Empty + (globalVariables.playerData.currentLevel + 1);
    }

    /// <summary>
    /// Each skin's availableCondition is one prefix letter followed by a number. "s" compares
    /// against bestScore and "l" compares against lastUnlockedLevel. For example, "s500" with a
    /// best score of 200 stays locked, shows "Score 500" and fills its bar to 0.4. Any other prefix
    /// only logs, and its ballsAvailable entry keeps the default false.
    /// </summary>
    public void InitializeBallsPanel()
    {
        int playerBestScore = globalVariables.playerData.bestScore;
        int playerLastUnlockedLevel = globalVariables.playerData.lastUnlockedLevel;
        ballsAvailable = new bool[ballTypesGO.Length];

        for (int i = 0; i < ballTypesGO.Length; i++)
        {
            string conditionType = ballTypes[i].availableCondition.Substring(0, 1);
            // int.Parse throws if the text after the prefix is not an integer.
            int conditionNum = int.Parse(ballTypes[i].availableCondition.Substring(1));

            if (conditionType.Equals("s"))
            {
                if (globalVariables.playerData.bestScore >= conditionNum)
                {
                    BallElementUnlocked(i);
                    ballsAvailable[i] = true;
                }
                else
                {
                    // The float cast keeps the fraction from truncating to 0. For example, 200/500
                    // gives 0.4.
                    BallElementLocked(i, (float)globalVariables.playerData.bestScore / conditionNum, "Score " + conditionNum);
                    ballsAvailable[i] = false;
                }
            }
            else if (conditionType.Equals("l"))
            {
                if (globalVariables.playerData.lastUnlockedLevel >= conditionNum)
                {
                    BallElementUnlocked(i);
                    ballsAvailable[i] = true;
                }
                else
                {
                    BallElementLocked(i, (float)globalVariables.playerData.lastUnlockedLevel / conditionNum, "Reach Lvl " + conditionNum);
                    ballsAvailable[i] = false;
                }
            }
            else
                Debug.Log("Not Implemented Yet");
        }

        // Highlights the saved skin and starts the choice from it. This assumes the grid children
        // and ball children share the same order.
        clickedBallIndex = globalVariables.playerData.selectedBallIndex;
        ballTypesGridParent.GetChild(globalVariables.playerData.selectedBallIndex).GetComponent<Image>().color = ballGridClickedElementColor;
    }

    public void UpdateMiddleScores(int currentScore, int bestScore)
    {
        currentScoreText.text = string.Empty + currentScore;
        bestScoreText.text = "BEST: " + bestScore;
    }

    /// <summary>
    /// An unlocked element shows the skin's sprite, clears its condition text and hides the fill
    /// bar's parent object.
    /// </summary>
    void BallElementUnlocked(int index)
    {
        conditionTexts[index].text = string.Empty;
        ballImages[index].sprite = ballTypes[index].overviewSprite;
        fillImages[index].fillAmount = 1f;
        fillImages[index].GetComponent<RectTransform>().parent.gameObject.SetActive(false);
    }

    /// <summary>
    /// A locked element keeps its current ball image. Only the condition text and the bar fill
    /// change.
    /// </summary>
    void BallElementLocked(int index, float barFillAmount, string text)
    {
        conditionTexts[index].text = string.Empty + text;
        fillImages[index].fillAmount = barFillAmount;
    }

    /// <summary>
    /// Stops at page 1 and otherwise redraws the grid for the previous page.
    /// </summary>
    public void LevelsLeftButtonClick()
    {
        Debug.Log("Left Button Clicked");
        Debug.Log("The page No was: " + currentPage);

        if (currentPage <= 1)
            return;

        currentPage--;
        InitializeLevelsPanel(globalVariables.playerData.currentLevel, currentPage);
    }

    public void LevelsRightButtonClick()
    {
        // The last page is derived from lastUnlockedLevel. For example, lastUnlockedLevel 30 gives
        // 30/25+1 = 2.
        int maxPageNum = globalVariables.playerData.lastUnlockedLevel / 25 + 1;

        if (currentPage >= maxPageNum)
            return;

        currentPage++;
        InitializeLevelsPanel(globalVariables.playerData.currentLevel, currentPage);
    }

    /// <summary>
    /// Reads the level number from the Text of the cell selected by the EventSystem, so a locked
    /// cell, whose text is empty, does nothing.
    /// </summary>
    public void LevelGridElementClick()
    {

        string textString = EventSystem.current.currentSelectedGameObject.GetComponent<Transform>().GetChild(0).GetComponent<Text>().text;

        if (textString == null || textString == string.Empty)
            return;

        int selectedLevel = int.Parse(textString);

        if (globalVariables.playerData.currentLevel != selectedLevel)
            levelChanged = true;

        // Changes only the in-memory playerData. LevelsBackClicked is where it gets saved.
        globalVariables.playerData.currentLevel = selectedLevel;
        InitializeRunLevelBar();

        // Moves the marker to the clicked cell. Level 27 with 25 cells gives index 1.
        selectedImageRect.anchoredPosition = gridElementImageRects[(selectedLevel - 1) % gridElementImageRects.Count].anchoredPosition;
        selectedImageRect.gameObject.SetActive(true);
    }

    /// <summary>
    /// Restores the HUD hidden by PanelButtonClick. If the level changed, it zeroes the run scores,
    /// sets the default speed for the new level and sets lastSpeed to -1. It then saves playerData,
    /// starts the panel's closing slide and asks createBlocks to build the level.
    /// </summary>
    public void LevelsBackClicked()
    {
        currentScoreTextGO.SetActive(true);
        bestScoreTextGO.SetActive(true);
        mainButtons.SetActive(true);
        tapToPlayGO.SetActive(true);

        if (levelChanged)
        {
            globalVariables.runScore = 0f;
            globalVariables.runScoreAtLAstUpdate = 0f;
            globalVariables.playerData.currentScore = 0;
            UpdateMiddleScores(0, globalVariables.playerData.bestScore);
            globalVariables.GameSpeedDefault = globalVariables.CalcLevelSpeed(globalVariables.playerData.currentLevel);
            globalVariables.playerData.lastSpeed = -1f;
        }

        DataConnection.SetPlayerData(globalVariables.playerData);
        // Clearing the flag makes AnimatePanels count the timer down and slide panel 0 back.
        panelsWillBeActivated[0] = false;

        createBlocks.RunFinishedNewLevel();

        levelChanged = false;
    }

    /// <summary>
    /// Fill equals (ball z - runStartZ) / (runFinishZ - runStartZ). With start 0, finish 200 and
    /// the ball at 50, that is 0.25. It then shows the score and starts the score pop.
    /// </summary>
    public void UpdateRunScore(int score)
    {
        for (int i = 0; i < runFilledImages.Length; i++)
        {
            runFilledImages[i].fillAmount = (ballTransform.position.z - globalVariables.runStartZ) /
                (globalVariables.runFinishZ - globalVariables.runStartZ);
        }

        scoreText.text = score.ToString();

        StartScoreTextAnimation();
    }

    public void SetRunFilledImagesAmt(float amount)
    {
        for (int i = 0; i < runFilledImages.Length; i++)
            runFilledImages[i].fillAmount = amount;
    }

    /// <summary>
    /// Only raises the flag, so a pop that is already running continues without restarting.
    /// </summary>
    public void StartScoreTextAnimation()
    {
        if (!scoreTextAnimate)
            scoreTextAnimate = true;
    }

    /// <summary>
    /// Progress advances by deltaTime scaled by GameSpeed and scoreTextAnimSpeed. The fraction
    /// rises from 0 to 1 over the first half and falls back to 0 over the second half, so the scale
    /// goes 1, then scoreTextAnimScale, then 1. With a total of 1 and progress 0.75, the fraction
    /// is 2*(1-0.75) = 0.5.
    /// </summary>
    public void AnimateScoreText()
    {
        if (scoreTextAnimate)
        {
            scoreTextAnimCurrentProcess += Time.deltaTime * globalVariables.GameSpeed * scoreTextAnimSpeed;

            if (scoreTextAnimCurrentProcess > scoreTextAnimTotalProcess)
            {
                scoreTextAnimate = false;
                scoreTextAnimCurrentProcess = 0f;
                // At the end, the scale is snapped back to exactly 1 and progress is reset so the
                // next pop starts from 0.
                scoreTextRect.localScale = new Vector3(1, 1, 1);
            }
            else
            {
                float fraction = (scoreTextAnimCurrentProcess > scoreTextAnimTotalProcess / 2f) ?
                                2f * (1 - (scoreTextAnimCurrentProcess / scoreTextAnimTotalProcess)) :
                                2f * (scoreTextAnimCurrentProcess / scoreTextAnimTotalProcess);

                scoreTextRect.localScale = Vector3.Lerp(new Vector3(1, 1, 1), scoreTextAnimScale, fraction);
            }
        }
    }

    /// <summary>
    /// Taps on unavailable skins do nothing. An available tap resets every background to the
    /// unselected color and then highlights the tapped one.
    /// </summary>
    public void BallGridElementClick(int index)
    {
        if (ballsAvailable[index])
        {
            for (int i = 0; i < ballTypesBG.Length; i++)
                ballTypesBG[i].color = ballGridNoClickedElementColor;

            clickedBallIndex = index;
            ballTypesBG[index].color = ballGridClickedElementColor;
        }
    }

    /// <summary>
    /// Restores the HUD and writes clickedBallIndex to playerData and storage only when it differs
    /// from the saved skin. It then applies the skin and clears the panel 1 flag so the panel
    /// slides back.
    /// </summary>
    public void BallGridBackButton()
    {
        currentScoreTextGO.SetActive(true);
        bestScoreTextGO.SetActive(true);
        mainButtons.SetActive(true);
        tapToPlayGO.SetActive(true);
        ballsBackButton.SetActive(false);

        if (globalVariables.playerData.selectedBallIndex != clickedBallIndex)
        {
            globalVariables.playerData.selectedBallIndex = clickedBallIndex;
            DataConnection.SetPlayerData(globalVariables.playerData);
            UpdateBallInScene(clickedBallIndex);
        }

        UpdateBallInScene(clickedBallIndex);
        panelsWillBeActivated[1] = false;
    }

    /// <summary>
    /// Puts the skin's material on the ball and on every fragment renderer. The rotation choice
    /// reads the saved selectedBallIndex.
    /// </summary>
    public void UpdateBallInScene(int index)
    {
        ballTransform.GetComponent<Renderer>().material = ballTypes[index].material;

        for (int i = 0; i < ballFragmentsRenderer.Length; i++)
        {
            ballFragmentsRenderer[i].material = ballTypes[index].material;
        }

        if (globalVariables.playerData.selectedBallIndex == 2)
            ballTransform.rotation = Quaternion.Euler(0, 0, 90);
        else
            ballTransform.rotation = Quaternion.Euler(0, 0, 0);
    }

    public void MainButtonsRateClicked()
    {
        // Opens the store listing for this app, built from Application.identifier.
        Application.OpenURL("http://play.google.com/store/apps/details?id=" + Application.identifier);
    }

    // UI Function
    public void PanelButtonClick(int index)
    {
        // A panel is flagged only if no panel is already flagged. The HUD hiding below still runs
        // either way.
        bool willStart = true;

        for (int i = 0; i < panelsWillBeActivated.Length; i++)
        {
            if (panelsWillBeActivated[i])
            {
                willStart = false;
                break;
            }
        }

        if (willStart)
        {
            panelsWillBeActivated[index] = true;
            lastActivatedPanel = index;
        }

        if (index == 0)
        {
            activatedLevelButtonGO = false;
            currentScoreTextGO.SetActive(false);
            bestScoreTextGO.SetActive(false);
            mainButtons.SetActive(false);
            tapToPlayGO.SetActive(false);

            // Same page range check as in InitializeLevelsPanel: the marker is shown only if the
            // current level is on the page being displayed.
            int pageMax = currentPage * gridElementTexts.Count;
            int pageMin = 1 + (currentPage - 1) * gridElementTexts.Count;

            if (globalVariables.playerData.currentLevel <= pageMax && globalVariables.playerData.currentLevel >= pageMin)
            {
                int textIndex = (globalVariables.playerData.currentLevel - 1) % gridElementTexts.Count;
                selectedImageRect.anchoredPosition = gridElementImageRects[textIndex].anchoredPosition;
                selectedImageRect.gameObject.SetActive(true);
            }
            else
                selectedImageRect.gameObject.SetActive(false);
        }
        else if (index == 1)
        {
            activatedLevelButtonGO = false;
            currentScoreTextGO.SetActive(false);
            bestScoreTextGO.SetActive(false);
            mainButtons.SetActive(false);
            tapToPlayGO.SetActive(false);
            ballsBackButton.SetActive(true);
        }
    }

    /// <summary>
    /// While a flag is set, the timer counts up and that panel lerps from its resting offsets to
    /// its targets. With animatingTimeInSec 0.5, after 0.25 s the fraction is 0.5. With no flag
    /// set, the timer counts down and lastActivatedPanel lerps back. The levels button stays hidden
    /// until the timer reaches 0.
    /// </summary>
    public void AnimatePanels()
    {
        bool isAnyActivated = false;

        for (int i = 0; i < panelsWillBeActivated.Length; i++)
        {
            if (panelsWillBeActivated[i])
            {
                isAnyActivated = true;
                currentAnimatingTimeInSec += Time.deltaTime;

                // The clamp keeps the Lerp fraction at or below 1.
                if (currentAnimatingTimeInSec > animatingTimeInSec)
                    currentAnimatingTimeInSec = animatingTimeInSec;

                levelsButtonGO.SetActive(false);

                panelRects[i].offsetMin = Vector2.Lerp(panelsOffsetMins[i], panelsTargetOffsetMins[i], currentAnimatingTimeInSec / animatingTimeInSec);
                panelRects[i].offsetMax = Vector2.Lerp(panelsOffsetMaxs[i], panelsTargetOffsetMaxs[i], currentAnimatingTimeInSec / animatingTimeInSec);
            }
        }

        if (!isAnyActivated)
        {
            // Counts down every frame while closed, and the clamp below keeps it from dropping
            // under 0.
            currentAnimatingTimeInSec -= Time.deltaTime;

            if (currentAnimatingTimeInSec < 0f)
            {
                currentAnimatingTimeInSec = 0f;

                // Shows the levels button once after the panel closes, instead of on every frame.
                if (!activatedLevelButtonGO)
                {
                    activatedLevelButtonGO = true;
                    levelsButtonGO.SetActive(true);
                }
            }

            // Before any panel has opened there is nothing to slide back, and -1 would be an
            // invalid index.
            if (lastActivatedPanel != -1)
            {
                panelRects[lastActivatedPanel].offsetMin = Vector2.Lerp(panelsOffsetMins[lastActivatedPanel], panelsTargetOffsetMins[lastActivatedPanel], currentAnimatingTimeInSec / animatingTimeInSec);
                panelRects[lastActivatedPanel].offsetMax = Vector2.Lerp(panelsOffsetMaxs[lastActivatedPanel], panelsTargetOffsetMaxs[lastActivatedPanel], currentAnimatingTimeInSec / animatingTimeInSec);
            }
        }
    }

    public void PrepareCanvasForNextLevel()
    {
        // Refreshes the level labels and sets the bar fill from the ball's current z using the
        // same formula as UpdateRunScore.
        InitializeRunLevelBar();

        for (int i = 0; i < runFilledImages.Length; i++)
        {
            runFilledImages[i].fillAmount = (ballTransform.position.z - globalVariables.runStartZ) /
                (globalVariables.runFinishZ - globalVariables.runStartZ);
        }
    }


    // Canvas Modes
    public void RunStart()
    {
        // Clears the finished flag before hiding the HUD and notifying the camera.
        globalVariables.runFinished = false;
        RunMode();
        cameraMovement.RunStarted();
    }

    public void RunReadyMode()
    {
        mainButtons.SetActive(true);
        tapToPlayGO.SetActive(true);
        bestScoreTextGO.SetActive(true);
        currentScoreTextGO.SetActive(true);
        retryTextGO.SetActive(false);
        completedPercentageGO.SetActive(false);
        levelsButtonGO.SetActive(true);

        bestScoreText.text = "BEST: " + globalVariables.playerData.bestScore;
        // The cast truncates the float score. For example, 12.9 shows as 12.
        currentScoreText.text = "" + (int)globalVariables.runScoreAtLAstUpdate;
    }

    public void RunMode()
    {
        mainButtons.SetActive(false);
        tapToPlayGO.SetActive(false);
        bestScoreTextGO.SetActive(false);
        currentScoreTextGO.SetActive(false);
        levelsButtonGO.SetActive(false);
    }

    public void BallHitMode()
    {
        completedPercentageGO.SetActive(true);
        // The percentage comes from the first run bar's fill and is truncated. For example, 0.437
        // shows "43% COMPLETED".
        completedPercentageGO.GetComponent<Text>().text = string.Empty + (int)(runFilledImages[0].fillAmount * 100f) + "% COMPLETED";
        retryTextGO.SetActive(true);
        StartCoroutine(DelayInterstitialAd());
    }

    IEnumerator DelayInterstitialAd()
    {
        // Waits a random 0.4 to 0.6 seconds before asking adManager whether to show an
        // interstitial.
        yield return new WaitForSeconds(Random.Range(0.4f, 0.6f));
        adManager.CheckIfInterstitialWillBeShown();
    }


    public void ShareButtonClick()
    {
        StartCoroutine(TakeSSAndShare());
    }

    /// <summary>
    /// Waits for the end of the frame so the screen is fully rendered, then reads the whole screen
    /// into an RGB24 texture. It writes the PNG to the temporary cache and shares that file with a
    /// subject line and a store link.
    /// </summary>
    public IEnumerator TakeSSAndShare()
    {
        yield return new WaitForEndOfFrame();

        Texture2D ss = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        ss.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        ss.Apply();

        string filePath = Path.Combine(Application.temporaryCachePath, "shared img.png");
        File.WriteAllBytes(filePath, ss.EncodeToPNG());

        // The texture is no longer needed once its PNG bytes are on disk. Only the file path is
        // shared.
        Destroy(ss);

        new NativeShare()
            .AddFile(filePath)
            .SetSubject("Play Hidden Traps Now!").SetText("https://play.google.com/store/apps/details?id=" + "com.garmelor.hiddentraps" + System.Environment.NewLine + "Hidden Traps is now available on Play Store.")
            .Share();
    }
}
