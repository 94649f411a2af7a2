/*
 * Each test starts the game through Play.Start with hand-built PlayerData, drives it by command,
 * and checks one rule: level speed, obstacle layout, the ball unlock screen, the crash report, how
 * often interstitials show and when the rate-us prompt shows. Play.Start empties the data folder
 * by default, so no test sees another's saves.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>The rules that the jobs rest on.</summary>
public class RuleTests
{
    [Fact]
    public void LevelSpeedRisesPiecewiseAndACompletedRunCarriesItsSpeed()
    {
        // With a last argument of -1 the default speed comes out as 24, while 14.5 is taken as it
        // stands, as the second start shows.
        Play.Start(data: new PlayerData(50, 0, 0, 40, 0, -1));
        GlobalVariables game = Play.Game;
        Assert.Equal(24f, game.GameSpeedDefault);
        (int level, float speed)[] table = { (0, 10), (10, 15), (80, 32), (150, 38), (300, 44), (420, 49) };
        foreach ((int level, float speed) in table)
            Assert.Equal(speed, game.CalcLevelSpeed(level), 3);

        Play.Start(data: new PlayerData(50, 0, 0, 40, 0, 14.5f));
        Assert.Equal(14.5f, Play.Game.GameSpeedDefault);
    }

    [Theory]
    [InlineData(1, new[] { 1, 2 })]
    [InlineData(4, new[] { 2 })]
    [InlineData(16, new[] { 2, 3 })]
    [InlineData(60, new[] { 2, 3, 4 })]
    public void LevelSpendsItsObstacleBudgetInGroupsFromThePool(int level, int[] pool)
    {
        Play.Start(data: new PlayerData(level, 0, 0, level, 0, -1));
        CreateBlocks blocks = Play.Game.createBlocks;
        // The budget is floor(sqrt(level)) + minObstacleCountLevel + floor(level * 0.07). For
        // level 60 that is 7 + 4 plus the minimum.
        int budget = (int)Math.Sqrt(level) + blocks.minObstacleCountLevel + (int)(level * 0.07);
        // The first group never holds obstacles.
        Assert.Empty(blocks.blockGroups[0].obstacles);
        Assert.All(blocks.blockGroups.Skip(1), g => Assert.Contains(g.obstacles.Count, pool));
        // The whole budget is spent; only the last group may overshoot it.
        int placed = blocks.blockGroups.Sum(g => g.obstacles.Count);
        // The count reaches the budget at least, and can pass it by at most one less than the last
        // group's size.
        Assert.InRange(placed, budget, budget + blocks.blockGroups.Last().obstacles.Count - 1);
        // Skip(1) shifts the index, so obstacle i+1 is checked against obstacle i. Neighbours in a
        // group must sit on opposite sides.
        Assert.All(blocks.blockGroups.Skip(1), g => Assert.All(g.obstacles.Skip(1),
            (o, i) => Assert.NotEqual(g.obstacles[i].rightAligned, o.rightAligned)));
        // Right-aligned obstacles sit at x = 1 and the others at x = -1.
        Assert.All(blocks.blockGroups.SelectMany(g => g.obstacles), o => Assert.Equal(o.rightAligned ? 1f : -1f, o.gameObject.transform.position.x));

        BlockGroup finish = blocks.blockGroups.Last();
        Transform finishBlock = finish.blockGO.transform;
        // The run ends at the finish group's endZ. Its block spans from startZ to finishFlagLength
        // past endZ.
        Assert.Equal(finish.endZ, Play.Game.runFinishZ);
        Assert.Equal(finish.startZ, finishBlock.position.z - finishBlock.localScale.z / 2, 3);
        Assert.Equal(finish.endZ + blocks.finishFlagLength, finishBlock.position.z + finishBlock.localScale.z / 2, 3);
    }

    [Fact]
    public void BallConditionsUnlockByScoreOrLevelAndFillTowardsTheGoal()
    {
        Play.Start(data: new PlayerData(10, 50, 0, 1, 3, -1));
        Play.Run("click Balls");
        string screen = Play.Run("wait 0.5");
        // The best score is 50, so 50 of 200 gives 25%.
        Assert.Contains("Ball 2 Condition: Score 200", screen);
        Assert.Contains("Ball 2 Progress: 25%", screen);
        Assert.DoesNotContain("Ball 3 Condition", screen);
        Assert.DoesNotContain("Ball 0 Progress", screen);
        Play.Run("click Balls Back");
        // Opening and leaving the ball screen keeps the saved selection of 3.
        Assert.Equal(3, DataConnection.GetPlayerData().selectedBallIndex);
    }

    [Fact]
    public void ACrashKeepsAnUnbeatenBestAndResendsAFailedReport()
    {
        Play.Start(data: new PlayerData(1, 1000, 0, 1, 0, -1));
        // The flag is cleared, so the crash must set it again.
        PlayerPrefs.SetInt(GameServices.hasScoreBeenSavedPSName, 0);
        Play.Run("click Leaderboard");
        Play.Crash();
        Assert.Equal(1000, DataConnection.GetPlayerData().bestScore);
        Assert.Equal(1, PlayerPrefs.GetInt(GameServices.hasScoreBeenSavedPSName, 0));
        Play.Run("click Retry");
        // Output captures the console, where the leaderboard report shows the kept best of 1000.
        Assert.Contains("YOUR_LEADERBOARD_ID: 1000", Play.Output(() => Play.Run("click Leaderboard")));
    }

    [Fact]
    public void AnInterstitialShowsEveryThirdCrash()
    {
        Play.Start();
        string output = Play.Output(() =>
        {
            // Of five crashes only the third shows the ad, so it appears exactly once.
            for (int crash = 0; crash < 5; crash++)
            {
                Play.Crash();
                Play.Run("wait 0.7");
                Play.Run("click Retry");
            }
        });
        Assert.Single(Regex.Matches(output, "Ad: interstitial video shows"));
    }

    [Fact]
    public void RateUsPromptWaitsForPlayTimeAndRespectsNotNowAndNever()
    {
        Play.Start();
        RateUsPrompter prompter = Play.Get<RateUsPrompter>();
        // 100 seconds of play is too early, and 130 is enough.
        Play.Run("wait 100");
        prompter.CheckPrompt();
        Assert.False(prompter.rateUsPanel.activeSelf);
        Play.Run("wait 30");
        prompter.CheckPrompt();
        Assert.True(prompter.rateUsPanel.activeSelf);
        // Not Now hides the panel, turns the listed objects back on and restarts the wait.
        Play.Run("click Not Now");
        Assert.False(prompter.rateUsPanel.activeSelf);
        Assert.True(prompter.objectsWillBeTurnedOnOff.All(o => o.activeSelf));
        Play.Run("wait 100");
        prompter.CheckPrompt();
        Assert.False(prompter.rateUsPanel.activeSelf);
        Play.Run("wait 30");
        prompter.CheckPrompt();
        Assert.True(prompter.rateUsPanel.activeSelf);
        // After Never the prompt stays hidden, even 200 seconds later.
        Play.Run("click Never");
        Play.Run("wait 200");
        prompter.CheckPrompt();
        Assert.False(prompter.rateUsPanel.activeSelf);
    }
}
