/*
 * Keeps two players' scores and names and writes them to two labels. Both increment methods add
 * one point to player 1 only: the singleplayer one writes just the points, and the multiplayer one
 * writes names with both scores.
 */
using UnityEngine;
using UnityEngine.UI;

public class Score : MonoBehaviour {

    public int playerScore1 = 0;
    public int playerScore2 = 0;

    public string playerName1;
    public string playerName2;
  
    public int goalKeeperCount = 0;

    public DisplayName displayName;

    public Text PlayerScore1Text;
    public Text PlayerScore2Text;

    public void SingleplayerScore()
    {   
        PlayerScore1Text.text = "Punkte: " + playerScore1;
    }

    public void PlayerScore()
    {
        playerScore1 += 1;
        SingleplayerScore();
    }

    public void MultiplayerScore()
    {
        playerScore1 += 1;
        // Reuses the stored names, so ShowScore must have run once before for the labels to carry
        // names.
        ShowScore(playerName1, playerName2);
    }

    public void ShowScore(string Player1, string Player2)
    {
        playerName1 = Player1;
        playerName2 = Player2;
        PlayerScore1Text.text = Player1 + ": " + playerScore1;
        PlayerScore2Text.text = Player2 + ": " + playerScore2;
    }
}
