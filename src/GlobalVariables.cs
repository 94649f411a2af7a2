/*
 * Central game state and coordinator. Awake loads PlayerData and Start picks the starting speed.
 * Each frame, speed ramps up, or eases down and back up across a jump between groups, and score
 * builds up. RunCompleted, BallHitTheTrap and the restart methods update and save PlayerData, then
 * drive CreateBlocks, CanvasManager, the ball, the camera, the fireworks and the theme in order.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GlobalVariables : MonoBehaviour
{
    public GameServices gameServices;
    public ThemeManager themeManager;
    public RateUsPrompter rateUsPrompter;
    public CameraMovement cameraMovement;
    public Transform ballTransform;
    public BallParent ballParent;
    public CreateBlocks createBlocks;
    public BallController ballController;
    public CanvasManager canvasManager;
    public BallParticlesParent ballParticlesParent;
    public FireworksParent fireworksParent;

    /// <summary>
    /// When ball speed is 40 it moves 40 meter a second. Mass of ball is 1kg so speed and force is equal
    /// </summary>
    public float level1Speed;
    public float increaseRateByLevel;
    [HideInInspector]
    public float GameSpeed;
    public float GameSpeedDefault;
    public float GameSpeedIncreaseRate;
    /// <summary>
    /// Multiplier from block units to world z length, used throughout CreateBlocks.
    /// </summary>
    public int blockUnitDividedNormalUnit;
    public bool JumpingOtherGroup = false;
    public float JumpMinSpeedRate;
    public float jumpSmoothPower;

    /// <summary>
    /// Index of the group the ball is on; the jump easing reads the group after it.
    /// </summary>
    public int currentBlockIndex;

    //Run
    [HideInInspector]
    public float runScore;
    [HideInInspector]
    public float runScoreAtLAstUpdate;
    public float runScoreUpdateFrequency = 10f; // hertz
    public bool runFinished;
    [HideInInspector]
    public float runFinishZ;
    [HideInInspector]
    public float runStartZ;

    //Data
    [HideInInspector]
    public PlayerData playerData;

    public float nextLevelDelay;
    public float failedLevelDelay;
    [HideInInspector]
    public bool newLevelReady;

    public Text GameSpeedText;

    void Awake()
    {
        // Loading in Awake makes playerData ready before any Start, including CreateBlocks
        // building the first level.
        playerData = DataConnection.GetPlayerData();
        runStartZ = ballTransform.position.z;
        newLevelReady = false;
    }
    void Start()
    {
        currentBlockIndex = 0;


        // -1 means no speed is carried over, so the speed comes from the level; otherwise the run
        // continues at the saved speed.
        if (playerData.lastSpeed == -1)
        {
            GameSpeedDefault = CalcLevelSpeed(playerData.currentLevel);
        } 
        else
        {
            GameSpeedDefault = playerData.lastSpeed;
        }
        // The score carries over between completed levels and is reset only after a trap hit.
        runScore = playerData.currentScore;
        
    }

    // Update is called once per frame
    void Update()
    {
        GameSpeedText.text = "" + GameSpeed;
        if (!runFinished)
        {
            if (!JumpingOtherGroup)
            {
                // Speed grows linearly with time; a rate of 0.5 adds 0.5 per second.
                GameSpeedDefault += Time.deltaTime * GameSpeedIncreaseRate;
                GameSpeed = GameSpeedDefault;
            } else
            {
                
                // Progress across the gap, from 0 one interval before the next group's startZ to 1
                // at it.
                float jumpingVar = 1f - (createBlocks.blockGroups[currentBlockIndex + 1].startZ - ballTransform.position.z) / createBlocks.blockGroupsWidthInterval;


                jumpingVar -= 0.5f;
                // Maps progress to -1..1. The factor min + (1 - min)·v² is 1 at both edges and
                // JumpMinSpeedRate at mid-gap. With min 0.6, a quarter of the way gives v = -0.5
                // and 0.7 × speed.
                jumpingVar *= 2;

                GameSpeed = (JumpMinSpeedRate + (1f-JumpMinSpeedRate) * Mathf.Pow(jumpingVar, 2)) * GameSpeedDefault;
            }

            
            // Score rises with speed and level; speed 20 at level 5 for one second adds 10.
            runScore += GameSpeed * Time.deltaTime * playerData.currentLevel/10;

            {
                runScoreAtLAstUpdate = runScore;
                canvasManager.UpdateRunScore((int)runScore);
            }

        } 
        else
        {
            GameSpeed = 0;
        }


        
    }

    public void RunFinished()
    {
        runFinished = true;
    }

    public void BallHitTheTrap()
    {
        // -1 holds until TriggerRestartLevelInstantly recalculates the speed. The saved -1 makes
        // the next launch derive the speed from the level.
        GameSpeedDefault = -1;
        playerData.lastSpeed = -1.0f;
        playerData.currentScore = 0;

        runFinished = true;
        createBlocks.finishParticleSystem.Stop();
        currentBlockIndex = 0;
        playerData.currentScore = 0;

        // Hightest score updated, save to the leaderboard
        if (playerData.bestScore < (int)runScoreAtLAstUpdate)
        {
            playerData.bestScore = (int)runScoreAtLAstUpdate;
            gameServices.SaveScoreToLeaderboard(playerData.bestScore);
        }
        else if(PlayerPrefs.GetInt(GameServices.hasScoreBeenSavedPSName, 1) == 0) // It was saved before but failed, try again
        {
            gameServices.SaveScoreToLeaderboard(playerData.bestScore);
        }

        DataConnection.SetPlayerData(playerData);
        ballController.DestroyBall();
        ballParticlesParent.BallHitTrap();
        canvasManager.BallHitMode();
        runScore = 0;
        runScoreAtLAstUpdate = 0;
    }

    public void RunCompleted()
    {
        fireworksParent.RunCompleted();
        canvasManager.SetRunFilledImagesAmt(1f);
        // Carries the speed into the next level, and Start reuses it after a relaunch.
        playerData.lastSpeed = GameSpeedDefault;
        playerData.currentScore = (int)runScoreAtLAstUpdate;
        runFinished = true;
        createBlocks.finishParticleSystem.Stop();
        currentBlockIndex = 0;
        // Hightest score updated
        if (playerData.bestScore < (int)runScoreAtLAstUpdate)
        {
            playerData.bestScore = (int)runScoreAtLAstUpdate;
        }

        // Unlocks a level only when the player finishes the highest unlocked one; replaying an
        // earlier level unlocks nothing.
        if(playerData.currentLevel == playerData.lastUnlockedLevel)
        {
            playerData.lastUnlockedLevel++;
        }

        playerData.currentLevel++;
        
        playerData.currentScore = (int)runScoreAtLAstUpdate;
        DataConnection.SetPlayerData(playerData);

        // 1-based page of the level grid; with 20 cells, level 20 is on page 1 and level 21 on
        // page 2.
        int page = (playerData.currentLevel - 1) / canvasManager.gridElementImageRects.Count + 1;
        canvasManager.currentPage = page;
        canvasManager.InitializeLevelsPanel(playerData.currentLevel, page);
        StartCoroutine(TriggerNextLevel());

        rateUsPrompter.CheckPrompt();
    }

    IEnumerator TriggerNextLevel()
    {
        yield return new WaitForSeconds(nextLevelDelay);
        ballParent.ActivateRenderers();
        createBlocks.RunFinishedNewLevel();
        newLevelReady = true;
        canvasManager.RunReadyMode();
        canvasManager.PrepareCanvasForNextLevel();
        cameraMovement.RunStarted();
        fireworksParent.SetUpAgain();
        themeManager.ChangeTheme();

    }

    IEnumerator TriggerRestartLevel()
    {
        yield return new WaitForSeconds(failedLevelDelay);
        ballController.DeactivateFragments();
        ballParent.ActivateRenderers();
        createBlocks.RunFinishedNewLevel();
        canvasManager.PrepareCanvasForNextLevel();
        newLevelReady = true;
        fireworksParent.SetUpAgain();
    }

    /// <summary>
    /// Rebuilds the current level without waiting, clears the jump state and resets the speed to
    /// the level's base speed.
    /// </summary>
    public void TriggerRestartLevelInstantly()
    {
        ballController.DeactivateFragments();
        ballParent.ActivateRenderers();
        createBlocks.RunFinishedNewLevel();
        canvasManager.PrepareCanvasForNextLevel();
        newLevelReady = true;
        JumpingOtherGroup = false;
        canvasManager.RunReadyMode();
        cameraMovement.RunStarted();
        GameSpeedDefault = CalcLevelSpeed(playerData.currentLevel);
        fireworksParent.SetUpAgain();
    }

    /// <summary>
    /// Piecewise linear, and continuous at each breakpoint: level 40 gives lerp(20, 28, 0.5) = 24.
    /// Above 400, speed grows by 0.05 per level, so level 500 gives 53.
    /// </summary>
    public float CalcLevelSpeed(int level)
    {
        if(level <= 20)
        {
            return Mathf.Lerp(level1Speed, 20, level / 20.0f);
        } 
        else if(level <= 60)
        {
            return Mathf.Lerp(20, 28, (level - 20) / 40.0f);
        } 
        else if(level <= 100)
        {
            return Mathf.Lerp(28, 36, (level - 60) / 40.0f);
        } 
        else if (level <= 200)
        {
            return Mathf.Lerp(36, 40 , (level - 100) / 100.0f);
        } 
        else if (level <= 400)
        {
            return Mathf.Lerp(40, 48, (level - 200) / 200.0f);
        } else
        {
            return (level-400) * 0.05f + 48;
        }
    }


    public void Refresh()
    {
        runFinished = !runFinished;
    }
}
