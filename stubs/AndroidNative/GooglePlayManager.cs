// Stand-in for the plugin's Google Play games services: the signed-in player, leaderboards and achievements,
// whose screens are printed.
using System.Collections.Generic;
using System.Linq;
using SA.Common.Pattern;
using UnityEngine;

public class GooglePlayManager : Singleton<GooglePlayManager>
{
    public GooglePlayerTemplate player;

    // keeps each player's best
    public void SubmitScoreById(string leaderboardId, long score)
    {
        string playerId = player.playerId;
        Later(() => PlayServer.Use(s =>
        {
            if (!s.Leaderboards.TryGetValue(leaderboardId, out Dictionary<string, long> board))
            {
                board = s.Leaderboards[leaderboardId] = new Dictionary<string, long>();
            }
            // A higher score always wins here, whereas a Google Play leaderboard can be set to
            // rank lower scores first.
            if (!board.TryGetValue(playerId, out long best) || score > best)
            {
                board[playerId] = score;
            }
            return 0;
        }));
    }

    public void ShowLeaderBoardById(string leaderboardId)
    {
        PlayServer s = PlayServer.Read();
        Debug.Log("[Bestenliste " + leaderboardId + "]");
        s.Leaderboards.TryGetValue(leaderboardId, out Dictionary<string, long> board);
        int rank = 0;
        foreach (KeyValuePair<string, long> entry in (board ?? new Dictionary<string, long>()).OrderByDescending(e => e.Value))
        {
            Debug.Log(++rank + ". " + s.NameOf(entry.Key) + ": " + entry.Value);
        }
    }

    /// <summary>
    /// Any id is accepted here, while Google Play only knows the achievements set up for the game.
    /// </summary>
    public void UnlockAchievementById(string achievementId)
    {
        string playerId = player.playerId;
        Later(() => PlayServer.Use(s =>
        {
            if (!s.Achievements.TryGetValue(playerId, out List<string> unlocked))
            {
                unlocked = s.Achievements[playerId] = new List<string>();
            }
            if (!unlocked.Contains(achievementId))
            {
                unlocked.Add(achievementId);
            }
            return 0;
        }));
    }

    public void ShowAchievementsUI()
    {
        PlayServer.Read().Achievements.TryGetValue(player.playerId, out List<string> unlocked);
        Debug.Log("[Erfolge von " + player.name + "] " + (unlocked == null ? "keine" : string.Join(", ", unlocked)));
    }
}
