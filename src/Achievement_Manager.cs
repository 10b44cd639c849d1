using UnityEngine;

public class Achievement_Manager : MonoBehaviour
{
    //achievement ids (play store)
    public string premium = "ACHIEVEMENT_PREMIUM";
    public string spiele_paket = "ACHIEVEMENT_SPIELE_PAKET";
    public string singleplayer = "ACHIEVEMENT_SINGLEPLAYER";
    public string multiplayer = "ACHIEVEMENT_MULTIPLAYER";
    public string bezwinger = "ACHIEVEMENT_BEZWINGER";
    public string duellant = "ACHIEVEMENT_DUELLANT";
    public int side; //1 = horde, 2 = alliance - hintergrund im spiel

    private void Awake()
    {
        // A side that was never saved reads as 1.
        side = PlayerPrefs.GetInt("side", 1);
    }
    public void SideChooser() //wechselt die seite und speichert sie für den nächsten start
    {
        // Toggles between 1 and 2; any other stored value becomes 2.
        side = side == 2 ? 1 : 2;
        PlayerPrefs.SetInt("side", side);
        Debug.Log("SIDE: " + side);
    }
    public void UnlockAchievement(string achievementId)
    {
        // When the player is not signed in, the unlock is dropped, not kept for later.
        if (GooglePlayConnection.Instance.IsConnected) //achievements gibts nur eingeloggt
        {
            GooglePlayManager.Instance.UnlockAchievementById(achievementId);
        }
    }
}
