// Stand-in of the Google Play Games plug-in: sign-in and leaderboards. No service is reached: the
// local user signs in at once, the best score of each leaderboard is kept in memory for this start,
// and the leaderboard "UI" prints those scores.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            public PlayGamesClientConfiguration Build() => new PlayGamesClientConfiguration();
        }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesLocalUser : ILocalUser
    {
        public bool authenticated { get; internal set; }
    }

    public class PlayGamesPlatform
    {
        public static bool DebugLogEnabled;
        public static PlayGamesPlatform Instance { get; private set; }

        readonly PlayGamesLocalUser user = new PlayGamesLocalUser();
        readonly Dictionary<string, long> bestScores = new Dictionary<string, long>();

        public ILocalUser localUser => user;

        public static void InitializeInstance(BasicApi.PlayGamesClientConfiguration configuration) => Instance = new PlayGamesPlatform();

        public static PlayGamesPlatform Activate() => Instance;

        public void Authenticate(Action<bool> callback, bool silent)
        {
            user.authenticated = true;
            Console.WriteLine("Play Games: signed in");
            callback(true);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (!bestScores.TryGetValue(board, out long best) || score > best)
                bestScores[board] = score;
            callback(true);
        }

        public void ShowLeaderboardUI()
        {
            Console.WriteLine("Play Games leaderboards:");
            foreach (KeyValuePair<string, long> board in bestScores)
                Console.WriteLine($"  {board.Key}: {board.Value}");
        }
    }
}
