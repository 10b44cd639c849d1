using UnityEngine;
using System.Collections;

public class InAppPurchase_Manager : MonoBehaviour {
    public bool isLoaded;
    public bool spLoaded;
    public int multiplayerGamesLeft; //Anzahl verbliebener multiplayer spiele
    public bool mpPurchased; //Multiplayer Premium wurde gekauft
    public int gamesPlayed; //spiele gespielt

    public SaveGames saveGame;
    public Achievement_Manager am;

    private static InAppPurchase_Manager instance;
    public static InAppPurchase_Manager Instance { get { return instance; } }

    /// <summary>
    /// Singleton kept across scenes. A duplicate from a reloaded scene destroys itself before init,
    /// so InAppPurchase.init runs only for the first instance.
    /// </summary>
    private void Awake() {
        DontDestroyOnLoad(this);
        if (instance == null) {
            instance = this;
            DontDestroyOnLoad(this);
        }else if(instance != this) {
            Destroy(gameObject);
            return;
        }
        GetComponent<InAppPurchase>().init();
        saveGame = GetComponent<SaveGames>();
    }

    public void MultiplayerGamesIncrease(int amount)/*wird bei kaufen des 10er pakets aufgerufen*/
    {
        multiplayerGamesLeft = multiplayerGamesLeft + amount;
        Debug.Log("MultiplayerGamesIncrease: " + multiplayerGamesLeft);
        // Amount 10 (the small pack) is saved one second later. The snapshot then holds the count
        // at that moment, including any change made in between.
        if (amount == 10) //beim 10er paket wird verzögert gespeichert
        {
            StartCoroutine(MultiplayerIncreaseSave());
        }else
        {
            saveGame.CreateNewSnapshot(multiplayerGamesLeft, gamesPlayed);
        }
    }

    public IEnumerator MultiplayerIncreaseSave()/*wird gespeichert - nach 1 sekunde.*/
    {
        yield return new WaitForSeconds(1);
        saveGame.CreateNewSnapshot(multiplayerGamesLeft, gamesPlayed);
    }

    public void MultiplayerGamesDecrease()
    {/*wird jedesmal einen multiplayer spiel gestartet wird mpg - 1 genommen */
        // Every change is written straight into a new snapshot together with gamesPlayed.
        multiplayerGamesLeft--;
        saveGame.CreateNewSnapshot(multiplayerGamesLeft, gamesPlayed);
        Debug.Log("multiplayerGamesLeft: " + multiplayerGamesLeft);
    }

    public void LoadMultiplayerGamesSaved()
    {/*aufruf - wird auch von Menumanager aufgerufen wenn verbindung besteht*/
        if (SA.Common.Pattern.Singleton<GooglePlayConnection>.Instance.IsConnected)
        {
            saveGame.LoadSavedGames();
        }
    }

    public void SaveSinglePlayerGamesPlayed()
    {
        saveGame.CreateNewSnapshot(multiplayerGamesLeft, gamesPlayed);
    }

    public void UnlockAchievement(string itemPurchased)
    {/*nur über premium und spielepaket aufrufbar*/
            Debug.Log("UNLOCK PURCHASE ACHIEVEMENT: " + itemPurchased);
            // Only "premium" and "spielepaket" unlock anything; any other string is only logged.
            if (itemPurchased == "premium")
            {
                am.UnlockAchievement(am.premium);
            }else if (itemPurchased == "spielepaket")
            {
                am.UnlockAchievement(am.spiele_paket);
            }
    }
}
