/*
 * Serializable so JsonUtility writes these public fields. Constructor arguments follow field
 * order, and a lastSpeed of -1 means the speed is derived from the level.
 */
using UnityEngine;

[System.Serializable]
public class PlayerData
{
    public int lastUnlockedLevel;
    public int bestScore;
    public int currentScore;
    public int currentLevel;
    public int selectedBallIndex;
    public float lastSpeed;

    public PlayerData(int lastUnlockedLevel, int bestScore, int currentScore, int currentLevel, int selectedBall, float lastSpeed)
    {
        this.lastUnlockedLevel = lastUnlockedLevel;
        this.bestScore = bestScore;
        this.currentScore = currentScore;
        this.currentLevel = currentLevel;
        this.selectedBallIndex = selectedBall;
        this.lastSpeed = lastSpeed;
    }
}
