/*
 * Shows the rating panel, hiding the listed objects, when the player has never answered and saved
 * play time exceeds the last dismissal time plus minSecondsInGameToPrompt. Rate now stores 1 and
 * opens the store page. Not now stores the current play time, which postpones the next prompt by
 * the minimum. Don't show again stores -1. Any nonzero flag stops all later prompts.
 */
using UnityEngine;

public class RateUsPrompter : MonoBehaviour
{
    public PlayerGameUse playerGameUse;
    public float minSecondsInGameToPrompt;
    public GameObject[] objectsWillBeTurnedOnOff;
    public GameObject rateUsPanel;

    public static readonly string hasPropmtShownPSName = "HasPromptShown";
    public static readonly string lastIgnoredPromptTimePSName = "LastIngnoredTime";

    // Start is called before the first frame update
    void Start()
    {
        
    }

    public void CheckPrompt()
    {
        if (PlayerPrefs.GetInt(hasPropmtShownPSName, 0) == 0 && 
            playerGameUse.GetTotalTİmeInSeconds() > PlayerPrefs.GetFloat(lastIgnoredPromptTimePSName, 0f) + minSecondsInGameToPrompt)
        {
            ShowPrompt();
        }
    }

    void ShowPrompt()
    {
        rateUsPanel.SetActive(true);
        for (int i = 0; i < objectsWillBeTurnedOnOff.Length; i++)
        {
            objectsWillBeTurnedOnOff[i].SetActive(false);
        }
    }
    
    public void RateNowClicked()
    {
        PlayerPrefs.SetInt(hasPropmtShownPSName, 1);
        DisablePrompt();
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.garmelor.hiddentraps");
    }

    public void NotNowClicked()
    {
        PlayerPrefs.SetFloat(lastIgnoredPromptTimePSName, playerGameUse.GetTotalTİmeInSeconds());
        DisablePrompt();
    }

    public void DoNotShowAgainClicked()
    {
        PlayerPrefs.SetInt(hasPropmtShownPSName, -1);
        DisablePrompt();
    }

    void DisablePrompt()
    {
        rateUsPanel.SetActive(false);
        for (int i = 0; i < objectsWillBeTurnedOnOff.Length; i++)
        {
            objectsWillBeTurnedOnOff[i].SetActive(true);
        }
    }
}
