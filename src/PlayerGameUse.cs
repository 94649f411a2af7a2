/*
 * Tracks total play time across sessions in PlayerPrefs. The value is saved once at least
 * maxNotUpdateTime seconds of play have passed since the last save. GetTotalTİmeInSeconds reads
 * the saved value, so it can lag the live total by up to that interval.
 */
using UnityEngine;

public class PlayerGameUse : MonoBehaviour
{
    public static readonly string totalTimeInGamePSName = "TotTimeInSec";

    [HideInInspector]
    public float currentTotalTime;
    float currentTotalTimeAtLastUpdate;
    public float maxNotUpdateTime;

    void Awake()
    {
        currentTotalTime = PlayerPrefs.GetFloat(totalTimeInGamePSName, 0f);
        currentTotalTimeAtLastUpdate = currentTotalTime;
        Debug.Log("Time: " + currentTotalTime);
    }

    // Update is called once per frame
    void Update()
    {
        currentTotalTime += Time.deltaTime;
        
        if (currentTotalTimeAtLastUpdate + maxNotUpdateTime <= currentTotalTime)
        {
            SaveTotalTime();
        }
    }

    public float GetTotalTİmeInSeconds()
    {
        return PlayerPrefs.GetFloat(totalTimeInGamePSName, 0f);
    }

    public void SaveTotalTime()
    {
        PlayerPrefs.SetFloat(totalTimeInGamePSName, currentTotalTime);
        currentTotalTimeAtLastUpdate = currentTotalTime;
    }
}
