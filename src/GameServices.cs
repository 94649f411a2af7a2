/*
 * Sets up Google Play Games in Start and handles the leaderboard. LeaderboardClicked signs in when
 * the user is not signed in, and shows the leaderboard UI only otherwise. SignInCallback is empty,
 * so after signing in the board opens on a later click. SaveScoreToLeaderboard reports only for a
 * signed-in user and stores the result in PlayerPrefs. GlobalVariables reads that result to retry
 * a failed report.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class GameServices : MonoBehaviour
{
    public static readonly string isFirstLaunchPSName = "IsFirstLaunch";
    public static readonly string hasScoreBeenSavedPSName = "ScoreSaved";
    // Start is called before the first frame update
    void Start()
    {
        GooglePlayGames.BasicApi.PlayGamesClientConfiguration config = new GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder()
            .Build();
        GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;
        GooglePlayGames.PlayGamesPlatform.InitializeInstance(config);
        GooglePlayGames.PlayGamesPlatform.Activate();
    }

    public void LeaderboardClicked()
    {
        if (!GooglePlayGames.PlayGamesPlatform.Instance.localUser.authenticated)
        {
            GooglePlayGames.PlayGamesPlatform.Instance.Authenticate(SignInCallback, false);
        } else
        {
            GooglePlayGames.PlayGamesPlatform.Instance.ShowLeaderboardUI();
        }
    }

    public void SaveScoreToLeaderboard(int bestScore)
    {
        if (GooglePlayGames.PlayGamesPlatform.Instance.localUser.authenticated)
        {
            GooglePlayGames.PlayGamesPlatform.Instance.ReportScore(bestScore, "YOUR_LEADERBOARD_ID", (bool success) =>
            {
                if (success)
                {
                    // 1 marks the report as saved; 0 leads BallHitTheTrap to report bestScore
                    // again.
                    PlayerPrefs.SetInt(hasScoreBeenSavedPSName, 1);
                }
                else
                {
                    PlayerPrefs.SetInt(hasScoreBeenSavedPSName, 0);
                }

            });
        } 
    }

    void SignInCallback(bool success)
    {

    }
}
