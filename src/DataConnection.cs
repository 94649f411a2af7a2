/*
 * Saves PlayerData as JSON in a single file under the app's persistent data folder. GetPlayerData
 * creates the folder and a default file when they are missing, then overlays the file's fields
 * onto defaults. Fields absent from the JSON keep their default values, and malformed JSON that
 * raises ArgumentException resets the file. The defaults set level 1 as current and unlocked, and
 * lastSpeed to -1. The SetPlayerData overloads overwrite the whole file and expect the folder to
 * exist already.
 */
using System.IO;
using UnityEngine;
using System;

public static class DataConnection
{
    public static readonly string appFolder = Path.Combine(Application.persistentDataPath, "data");
    public static readonly string playerDataName = "pdata.pdat";
    public static PlayerData GetPlayerData()
    {
        string filePath = Path.Combine(appFolder, playerDataName);


        if (!Directory.Exists(appFolder))
        {
            Directory.CreateDirectory(appFolder);
        }

        if (!File.Exists(filePath))
        {
            CreatePlayerData(filePath);
        }

        PlayerData data = new PlayerData(1, 0, 0, 1, 0, -1);
        try
        {
            JsonUtility.FromJsonOverwrite(File.ReadAllText(filePath), data);
        }
        catch (ArgumentException)
        {
            data = new PlayerData(1, 0, 0, 1, 0, -1);
            CreatePlayerData(filePath);
        }
        return data;
    }

    public static void CreatePlayerData(string fullPath)
    {
        File.WriteAllText(fullPath, JsonUtility.ToJson(new PlayerData(1, 0, 0, 1, 0, -1)));
    }

    public static void SetPlayerData(int lastUnlockedLevel, int bestScore, int currentScore, int currentLevel, int selectedBallIndex, int lastSpeed)
    {
        string filePath = Path.Combine(appFolder, playerDataName);

        PlayerData data = new PlayerData(lastUnlockedLevel, bestScore, currentScore, currentLevel, selectedBallIndex, lastSpeed);

        File.WriteAllText(filePath, JsonUtility.ToJson(data));
    }

    public static void SetPlayerData(PlayerData playerData)
    {
        string filePath = Path.Combine(appFolder, playerDataName);

        File.WriteAllText(filePath, JsonUtility.ToJson(playerData));
    }
}
