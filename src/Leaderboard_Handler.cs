using UnityEngine;

public class Leaderboard_Handler : MonoBehaviour
{
    private const string LEADERBOARD_ID = "LEADERBOARD_ID_PLACEHOLDER"; //selbes leaderboard wie im MenuManager

    public void OnUpdateLeaderboards(int points)
    {
        if (GooglePlayConnection.Instance.IsConnected)
        {
            //punkte werden pro spieler aufsummiert, das leaderboard bekommt die summe
            string key = "leaderboard_" + GooglePlayManager.Instance.player.playerId;
            // The first time, GetInt returns 0, so the total equals the points. Submitting 3 and
            // then 5 sends 3 and then 8. The sum is kept per player id in local PlayerPrefs.
            int total = PlayerPrefs.GetInt(key) + points;
            PlayerPrefs.SetInt(key, total);
            GooglePlayManager.Instance.SubmitScoreById(LEADERBOARD_ID, total);
        }
    }
}
