/*
 * Drives the whole game through the Play helper, one job per test. Play.Start begins a run,
 * optionally over given PlayerData, and Play.Run takes "wait" and "click" commands and returns the
 * screen as text. The tests assert on that text, on live components from Play.Get and Play.Game,
 * and on what DataConnection and PlayerPrefs saved. Play.Output captures the console, where the
 * share sheet, the URL opener and Play Games print. Start(fresh: false) starts again over the
 * files the earlier start left, which the persistence tests depend on.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>One test a job, through the start's scenes, frames and clicks.</summary>
public class JobTests
{
    /// <summary>
    /// Traps show or hide through the Renderer on their own GameObject, so its enabled flag tells
    /// which traps are visible.
    /// </summary>
    static Renderer TrapRenderer(Obstacle obstacle) => obstacle.gameObject.GetComponent<Renderer>();

    [Fact]
    public void SplashFadesThenLoadsTheGame()
    {
        Play.Start(splash: 1);
        Assert.Equal(0, Engine.loadedScene);
        // Right after the start the splash image must be part-way through its fade, so the check
        // is a range and not one value.
        Assert.InRange(Play.Get<Image>().color.a, 0.4f, 0.6f);
        // 1.1 seconds is just past the one-second splash, after which scene 1 must be loaded.
        Play.Run("wait 1.1");
        Assert.Equal(1, Engine.loadedScene);
    }

    [Fact]
    public void ReadyScreenShowsTheSavedState()
    {
        // The asserts below read this data as best score 50, current score 12 and level 3, so the
        // next level shown is 4.
        Play.Start(data: new PlayerData(5, 50, 12, 3, 1, -1));
        string screen = Play.Run("wait 0.25");
        Assert.Contains("Score: LEVEL 3", screen);
        Assert.Contains("Next Level: 4", screen);
        Assert.Contains("Current Score: 12", screen);
        Assert.Contains("Best Score: BEST: 50", screen);
        Assert.True(Play.Game.createBlocks.blockGroups.Count >= 2);
        // Assert.Same needs the very instance, so sharedMaterial is read: reading material would
        // make the renderer's own copy first.
        Assert.Same(Play.Get<CanvasManager>().ballsParentTransform.GetChild(1).GetComponent<BallType>().material,
            Play.Game.ballTransform.GetComponent<Renderer>().sharedMaterial);
        Text tapToPlay = Play.Get<TapToPlayAnimate>().GetComponent<Text>();
        float alpha = tapToPlay.color.a;
        Play.Run("wait 0.25");
        // The tap-to-play text pulses, so its alpha must differ a quarter second later.
        Assert.NotEqual(alpha, tapToPlay.color.a);
    }

    [Fact]
    public void RunRollsSpeedsUpAndPauses()
    {
        Play.Start();
        Transform camera = Play.Get<CameraMovement>().transform;
        // The gap is taken before play, and the camera must keep it to three decimals once the
        // ball moves.
        float cameraBehind = Play.Ball.z - camera.position.z;
        Play.Run("click Tap To Play");
        Play.Run("wait 1");
        Image bar = Play.Game.canvasManager.runFilledImages[0];
        float speed = Play.Game.GameSpeed, z = Play.Ball.z, filled = bar.fillAmount;
        string screen = Play.Run("wait 1");
        // In one second the ball must cover at least 90% of the earlier speed, e.g. at speed 10 it
        // must pass z + 9.
        Assert.True(Play.Game.GameSpeed > speed && Play.Ball.z > z + speed * 0.9f);
        Assert.Contains("Score: 2", screen);
        Assert.True(bar.fillAmount > filled && filled > 0);
        Assert.Equal(cameraBehind, Play.Ball.z - camera.position.z, 3);
        // The particle emission rate follows the game speed.
        Assert.Equal(Play.Game.GameSpeed, Play.Get<ParticleSystem>().emission.rateOverTime);
        // Refresh toggles pause: the first press freezes z for a second, the second press lets the
        // ball move again.
        Play.Run("click Refresh");
        z = Play.Ball.z;
        Play.Run("wait 1");
        Assert.Equal(z, Play.Ball.z);
        Play.Run("click Refresh");
        Play.Run("wait 0.1");
        Assert.True(Play.Ball.z > z);
    }

    [Fact]
    public void EachTapFlipsTheSidewaysDirectionUpToTheEdge()
    {
        Play.Start();
        Play.Run("click Tap To Play");
        Play.Run("click Screen");
        Play.Run("wait 0.1");
        // After the first tap the ball heads left, so within 0.1 s x is somewhere between -1.2 and
        // -0.1.
        Assert.InRange(Play.Ball.x, -1.2f, -0.1f);
        Play.Run("wait 1");
        // A full second later x sits exactly at -1.25, so the sideways move stops at the edge; the
        // next tap sends it to 1.25.
        Assert.Equal(-1.25f, Play.Ball.x);
        Play.Run("click Screen");
        Play.Run("wait 1");
        Assert.Equal(1.25f, Play.Ball.x);
    }

    [Fact]
    public void JumpFollowsTheArcAndShowsTheNextTraps()
    {
        Play.Start();
        GlobalVariables game = Play.Game;
        float startY = Play.Ball.y;
        Play.Run("click Tap To Play");
        Play.Drive(() => game.JumpingOtherGroup);
        // While jumping, only the next group's traps (group 1) are shown and all groups after it
        // stay hidden.
        Assert.All(game.createBlocks.blockGroups[1].obstacles, o => Assert.True(TrapRenderer(o).enabled));
        Assert.All(game.createBlocks.blockGroups.Skip(2).SelectMany(g => g.obstacles), o => Assert.False(TrapRenderer(o).enabled));
        // Halfway, that is past half the group interval before group 1 starts, the ball must be
        // 0.1 to 1.5 below its start and slowed below 70% of the default speed.
        Play.Drive(() => Play.Ball.z > game.createBlocks.blockGroups[1].startZ - game.createBlocks.blockGroupsWidthInterval / 2);
        Assert.InRange(Play.Ball.y, startY - 1.5f, startY - 0.1f);
        Assert.True(game.GameSpeed < game.GameSpeedDefault * 0.7f);
        Play.Drive(() => !game.JumpingOtherGroup);
        // The landing is exactly two units lower, on group 1.
        Assert.Equal(startY - 2, Play.Ball.y);
        Assert.Equal(1, game.currentBlockIndex);
        // The shown traps hide again within 1.5 seconds of landing.
        Play.Drive(() => !TrapRenderer(game.createBlocks.blockGroups[1].obstacles[0]).enabled, maxSeconds: 1.5f);
    }

    [Fact]
    public void CrashSavesTheBestAndShowsEveryTrap()
    {
        Play.Start();
        Play.Crash();
        GlobalVariables game = Play.Game;
        // 1.6 seconds after the crash the ball is hidden, its first fragment is active and every
        // trap is shown.
        string screen = Play.Run("wait 1.6");
        Assert.False(game.ballTransform.GetComponent<Renderer>().enabled);
        Assert.True(game.ballController.ballFragmentsParentTransform.GetChild(0).gameObject.activeSelf);
        Assert.All(game.createBlocks.blockGroups.SelectMany(g => g.obstacles), o => Assert.True(TrapRenderer(o).enabled));
        // The pattern asks for a two-digit percentage from 10 to 99.
        Assert.Matches("Completed: [1-9][0-9]% COMPLETED", screen);
        Assert.Contains("Retry", screen.Split('\n').Last(l => l.StartsWith("buttons")));
        Assert.True(DataConnection.GetPlayerData().bestScore > 0);
        // A lastSpeed of -1 is what a crash saves.
        Assert.Equal(-1, DataConnection.GetPlayerData().lastSpeed);
    }

    [Fact]
    public void RetryBuildsANewLevelWithTheLevelSpeed()
    {
        Play.Start();
        Play.Crash();
        GlobalVariables game = Play.Game;
        // The old group is kept so NotSame can prove that Retry built new groups.
        BlockGroup firstGroup = game.createBlocks.blockGroups[1];
        string screen = Play.Run("click Retry");
        Assert.NotSame(firstGroup, game.createBlocks.blockGroups[1]);
        // Positions are compared through ToString, which rounds each axis to two decimals, so tiny
        // float differences pass.
        Assert.Equal(game.ballController.ballInitialPos.ToString(), Play.Ball.ToString());
        Assert.True(game.ballTransform.GetComponent<Renderer>().enabled);
        Assert.Contains("Tap To Play: TAP TO PLAY", screen);
        Assert.DoesNotContain("COMPLETED", screen);
        Assert.Equal(game.CalcLevelSpeed(1), game.GameSpeedDefault);
    }

    [Fact]
    public void LevelCompleteUnlocksTheNextAndChangesTheTheme()
    {
        Play.Start();
        ThemeManager theme = Play.Get<ThemeManager>();
        Play.CompleteLevel();
        Play.Run("wait 1");
        // At least one of the first five fireworks must be active.
        Assert.Contains(Enumerable.Range(0, 5), i => Play.Get<FireworksParent>().transform.GetChild(i).gameObject.activeSelf);
        PlayerData saved = DataConnection.GetPlayerData();
        Assert.Equal(2, saved.currentLevel);
        Assert.Equal(2, saved.lastUnlockedLevel);
        // Another 1.1 seconds brings back the ready screen for level 2 in the second theme colour,
        // applied to the floor and to the last block group.
        string screen = Play.Run("wait 1.1");
        Assert.Contains("Score: LEVEL 2", screen);
        Assert.Contains("Tap To Play", screen);
        Assert.Equal(theme.floorColor[1], theme.floorMaterial.color);
        Assert.Equal(theme.floorColor[1], Play.Game.createBlocks.blockGroups.Last().blockGO.GetComponent<Renderer>().material.color);
    }

    [Fact]
    public void LevelsPanelPagesPicksAndSaves()
    {
        // With thirty levels unlocked and level 3 current, page one shows cells up to 25 and page
        // two holds levels 26 to 30 in cells 1 to 5.
        Play.Start(data: new PlayerData(30, 0, 5, 3, 0, 14));
        Play.Run("click Levels");
        string screen = Play.Run("wait 0.5");
        Assert.Contains("Cell 25 Number: 25", screen);
        Play.Run("click Right");
        // A second Right stays on the last page, which has no cell 6.
        screen = Play.Run("click Right");
        Assert.Contains("Cell 5 Number: 30", screen);
        Assert.DoesNotContain("Cell 6 Number", screen);
        Assert.Contains("Cell 1 Number: 1\n", Play.Run("click Left"));
        Play.Run("click Right");
        // Cell 6 holds no level here, so the click leaves the current level at 3.
        Play.Run("click Cell 6");
        Assert.Equal(3, Play.Game.playerData.currentLevel);
        // Cell 2 on page two is level 27 (25 + 2).
        screen = Play.Run("click Cell 2");
        Assert.Contains("Score: LEVEL 27", screen);
        BlockGroup firstGroup = Play.Game.createBlocks.blockGroups[1];
        // Leaving the panel saves level 27 with score 0 and lastSpeed -1 and builds new groups at
        // that level's speed.
        Play.Run("click Levels Back");
        PlayerData saved = DataConnection.GetPlayerData();
        Assert.Equal(27, saved.currentLevel);
        Assert.Equal(0, saved.currentScore);
        Assert.Equal(-1, saved.lastSpeed);
        Assert.NotSame(firstGroup, Play.Game.createBlocks.blockGroups[1]);
        Assert.Equal(Play.Game.CalcLevelSpeed(27), Play.Game.GameSpeedDefault);
        Play.Run("wait 0.5");
        // Once the panel has closed, its cells no longer take clicks.
        Assert.Contains("Cell 1 is hidden", Play.Run("click Cell 1"));
    }

    [Fact]
    public void BallsPanelPicksAnUnlockedSkin()
    {
        Play.Start(data: new PlayerData(2, 250, 0, 1, 0, -1));
        Play.Run("click Balls");
        string screen = Play.Run("wait 0.5");
        Assert.Contains("Ball 1 Condition: Reach Lvl 3", screen);
        // 66% agrees with 2 of the 3 levels the condition asks for, 0.666 truncated.
        Assert.Contains("Ball 1 Progress: 66%", screen);
        Assert.DoesNotContain("Ball 2 Progress", screen);
        Play.Run("click Ball 2");
        // Ball 1 is still locked, so clicking it leaves ball 2 selected and saved.
        Play.Run("click Ball 1");
        Play.Run("click Balls Back");
        Assert.Equal(2, DataConnection.GetPlayerData().selectedBallIndex);
        Material skin = Play.Get<CanvasManager>().ballsParentTransform.GetChild(2).GetComponent<BallType>().material;
        Assert.Same(skin, Play.Game.ballTransform.GetComponent<Renderer>().sharedMaterial);
        // The fragment renderers must share the same skin instance as the ball.
        Assert.All(Play.Get<CanvasManager>().ballFragmentsRenderer, r => Assert.Same(skin, r.sharedMaterial));
    }

    [Fact]
    public void LeaderboardSignsInThenShowsTheBoard()
    {
        Play.Start();
        // The first Leaderboard click only signs in; after a crash and Retry the second click
        // lists the board with the saved best score.
        Assert.Contains("signed in", Play.Output(() => Play.Run("click Leaderboard")));
        Play.Crash();
        Play.Run("click Retry");
        string board = Play.Output(() => Play.Run("click Leaderboard"));
        Assert.Contains("YOUR_LEADERBOARD_ID: " + DataConnection.GetPlayerData().bestScore, board);
    }

    [Fact]
    public void RateOpensTheStoreAddress()
    {
        Play.Start();
        // The store address is built from the application identifier.
        Assert.Contains("Open URL: http://play.google.com/store/apps/details?id=com.example.game",
            Play.Output(() => Play.Run("click Rate")));
    }

    [Fact]
    public void ShareHandsOverAScreenshot()
    {
        Play.Start();
        string output = Play.Output(() => Play.Run("click Share"));
        // The click prints nothing at once; the share is handed over a frame later, within 0.02 s.
        Assert.DoesNotContain("Share:", output);
        output = Play.Output(() => Play.Run("wait 0.02"));
        string file = Path.Combine(Application.temporaryCachePath, "shared img.png");
        Assert.Contains("Share: files " + file, output);
        Assert.Matches("Share: subject .+", output);
        Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47 }, File.ReadAllBytes(file).Take(4));
    }

    [Fact]
    public void RateUsPromptAfterEnoughPlayTime()
    {
        Play.Start();
        // 121 seconds of play plus a completed level bring the rate prompt, which covers the
        // screen tap area.
        Play.Run("wait 121");
        Play.CompleteLevel();
        string screen = Play.Run("wait 0.1");
        Assert.Contains("Rate Now, Not Now, Never", screen);
        Assert.DoesNotContain("Screen", screen);
        Assert.Contains("Open URL: https://play.google.com/store", Play.Output(() => Play.Run("click Rate Now")));
        Assert.Equal(1, PlayerPrefs.GetInt(RateUsPrompter.hasPropmtShownPSName, 0));
        // Once the prompt has been answered it does not come back.
        Assert.DoesNotContain("Rate Now", Play.Run("wait 0.1"));
    }

    [Fact]
    public void PlayTimeIsKeptAcrossStarts()
    {
        Play.Start();
        Play.Run("wait 10");
        // The ten seconds played are counted again in the next start.
        Assert.Contains("Time: 1", Play.Output(() => Play.Start(fresh: false)));
        Assert.True(Play.Get<PlayerGameUse>().currentTotalTime >= 10f);
    }

    [Fact]
    public void ProgressIsKeptAndABadFileGivesTheDefaults()
    {
        Play.Start();
        Play.Crash();
        int best = DataConnection.GetPlayerData().bestScore;
        Play.Start(fresh: false);
        Assert.Contains("Best Score: BEST: " + best, Play.Run("wait 0.1"));
        // An unreadable data file must give the defaults and be rewritten with them; a deleted
        // file gives level 1.
        File.WriteAllText(Path.Combine(DataConnection.appFolder, DataConnection.playerDataName), "not json");
        Play.Start(fresh: false);
        Assert.Contains("Best Score: BEST: 0", Play.Run("wait 0.1"));
        Assert.Contains("\"bestScore\":0", File.ReadAllText(Path.Combine(DataConnection.appFolder, DataConnection.playerDataName)));
        File.Delete(Path.Combine(DataConnection.appFolder, DataConnection.playerDataName));
        Play.Start(fresh: false);
        Assert.Equal(1, Play.Game.playerData.currentLevel);
    }
}
