using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Drives the game as the start does, in a data folder of the tests' own.</summary>
static class Play
{
    public static readonly string DataDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);

    static Play()
    {
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
        Environment.SetEnvironmentVariable("GAME_CACHE_DIR", Path.Combine(DataDir, "cache"));
    }

    /// <summary>Starts the program and waits out the splash; fresh empties the data folder first, data is saved before.</summary>
    public static void Start(bool fresh = true, PlayerData data = null, float splash = 2.1f)
    {
        if (fresh && Directory.Exists(DataDir))
            Directory.Delete(DataDir, true);
        if (data != null)
        {
            Directory.CreateDirectory(DataConnection.appFolder);
            DataConnection.SetPlayerData(data);
        }
        UnityEngine.Random.InitState(7);
        Program.Start();
        Run(FormattableString.Invariant($"wait {splash}"));
    }

    public static string Run(string command) => Program.Run(command);

    public static T Get<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectsOfType<T>(true)[0];

    public static GlobalVariables Game => Get<GlobalVariables>();

    public static Vector3 Ball => Game.ballTransform.position;

    /// <summary>What the game prints while the action runs.</summary>
    public static string Output(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    /// <summary>Runs frames until the condition holds; steer taps Screen to pass each trap on its free side.</summary>
    public static void Drive(Func<bool> until, bool steer = true, float maxSeconds = 40f)
    {
        for (int frame = 0; frame < maxSeconds * 60 && !until(); frame++)
        {
            Obstacle next = Game.createBlocks.blockGroups.SelectMany(g => g.obstacles)
                .Where(o => o.gameObject.transform.position.z + o.gameObject.transform.localScale.z / 2 + 0.5f > Ball.z)
                .OrderBy(o => o.gameObject.transform.position.z).FirstOrDefault();
            if (steer && next != null && Get<BallController>().currentMoveDirectionX != (next.rightAligned ? -1 : 1))
                Run("click Screen");
            Run("wait 0.0167");
        }
        Assert.True(until(), "the condition was not reached in time");
    }

    public static void Crash()
    {
        Run("click Tap To Play");
        Drive(() => Game.runFinished, steer: false);
    }

    public static void CompleteLevel()
    {
        int level = Game.playerData.currentLevel;
        Run("click Tap To Play");
        Drive(() => Game.playerData.currentLevel > level);
    }
}
