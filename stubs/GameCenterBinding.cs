// Stand-in for the Game Center plug-in (a leaderboard service): keeps each board's best reported
// score and prints the boards when the leaderboard is shown.
using System.Collections.Generic;
using UnityEngine;

public enum GameCenterLeaderboardTimeScope { Today, Week, AllTime }

public static class GameCenterBinding
{
    public static Dictionary<string, long> Scores = new Dictionary<string, long>();

    public static void reportScore(long score, string leaderboardId)
    {
        long best;
        if (!Scores.TryGetValue(leaderboardId, out best) || score > best) Scores[leaderboardId] = score;
    }

    public static void showLeaderboardWithTimeScope(GameCenterLeaderboardTimeScope timeScope)
    {
        Engine.Log("[leaderboards " + timeScope + "]");
        foreach (KeyValuePair<string, long> board in Scores) Engine.Log("  " + board.Key + ": " + board.Value);
    }
}
