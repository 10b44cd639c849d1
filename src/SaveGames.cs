/*
 * Keeps the player's counts in a Google Play saved-game snapshot as two bytes. LoadSavedGames
 * lists the snapshots and loads the first one. ActionGameSaveLoaded then copies its bytes into the
 * InAppPurchase_Manager on the same GameObject, and when no snapshot exists the manager gets 9
 * more games. CreateNewSnapshot writes the current counts, a conflict keeps the newer snapshot,
 * and Remove deletes one by name. The one-shot handlers detach themselves on first call, while the
 * load and conflict handlers stay attached from Start to OnDestroy.
 */
using UnityEngine;

public class SaveGames : MonoBehaviour {
    public Texture2D texture;

    InAppPurchase_Manager purchaseManager;

    /// <summary>
    /// One two-byte buffer, reused by every CreateNewSnapshot call.
    /// </summary>
    byte[] bytesToSend = new byte[2];

	void Awake () 
    {
        // The purchase manager must sit on the same GameObject, because the load handlers write
        // straight into it.
        purchaseManager = GetComponent<InAppPurchase_Manager>();
    }

    void Start()
    {
        GooglePlaySavedGamesManager.ActionGameSaveLoaded += ActionGameSaveLoaded;
        GooglePlaySavedGamesManager.ActionConflict += ActionConflict;
    }
	
    void OnDestroy() 
    {
        GooglePlaySavedGamesManager.ActionGameSaveLoaded -= ActionGameSaveLoaded;
        GooglePlaySavedGamesManager.ActionConflict -= ActionConflict;
    }

	// Create the Snapshot
    public void CreateNewSnapshot(int gamesLeft, int gamesPlayed) 
    {
        string description = "TorsaNor";
        // Each count is cast to byte, so only 0–255 round-trips; for example, 300 would be stored
        // as 44.
        bytesToSend[0] = (byte)gamesLeft; //amount of multiplayer games left
        bytesToSend[1] = (byte)gamesPlayed; //amount of singleplayer games played

        Debug.Log("CREATE NEW SNAPSHOT\ngamesLeft: " + bytesToSend[0] + "\ngamesPlayed: " + bytesToSend[1]);

        long progressValue = 1;
        // The result handler is added for each save and removes itself in ActionGameSaveResult.
        GooglePlaySavedGamesManager.ActionGameSaveResult += ActionGameSaveResult;
        GooglePlaySavedGamesManager.instance.CreateNewSnapshot (description, description, texture, bytesToSend,
                                                                      progressValue);
    }
    public void LoadSavedGames()
    {
        GooglePlaySavedGamesManager.ActionAvailableGameSavesLoaded += ActionAvailableGameSavesLoaded;
        GooglePlaySavedGamesManager.instance.LoadAvailableSavedGames();
    }

    void ActionAvailableGameSavesLoaded(GooglePlayResult res)
    {
        // Detaches at once, so each LoadSavedGames call gets exactly one callback.
        GooglePlaySavedGamesManager.ActionAvailableGameSavesLoaded -= ActionAvailableGameSavesLoaded;
        if(res.IsSucceeded)
        {
            foreach(GP_SnapshotMeta Meta in GooglePlaySavedGamesManager.instance.AvailableGameSaves)
            {
                Debug.Log("Meta.Title: " + Meta.Title);
                Debug.Log("Meta.LastModifiedTimestamp: " + Meta.LastModifiedTimestamp);
            }
            if(GooglePlaySavedGamesManager.instance.AvailableGameSaves.Count > 0)
            {
                // Only the first listed snapshot is loaded, by its title; its data comes back in
                // ActionGameSaveLoaded.
                GP_SnapshotMeta Meta = GooglePlaySavedGamesManager.instance.AvailableGameSaves[0];
                GooglePlaySavedGamesManager.instance.LoadSpanshotByName(Meta.Title);
                Debug.Log("LOAD SNAPSHOT!");
            }
            else
            {
                Debug.Log("AvailableGameSaves.Count == 0: first login");
                // No snapshot at all counts as a first login, and the manager gets 9 extra
                // multiplayer games.
                purchaseManager.MultiplayerGamesIncrease(9); //reset gamesLeft after first login
            }
        }
        else
        {
            // A failed listing shows a native dialog asking the player to sign in again.
            AndroidMessage.Create("Etwas ist schief gelaufen", "Versuche dich erneut einzuloggen!");
        }
        
    }

    void ActionGameSaveLoaded(GP_SpanshotLoadResult result)
    {
        Debug.Log("ActionGameSaveLoaded: " + result.Message);

        if(result.IsSucceeded)
        {
            Debug.Log("Snapshot.Title: " + result.Snapshot.meta.Title);
            Debug.Log("Snapshot.Description: " + result.Snapshot.meta.Description);
            Debug.Log("Snapshot.CoverImageUrl: " + result.Snapshot.meta.CoverImageUrl);
            Debug.Log("Snapshot.LastModifiedTimestamp: " + result.Snapshot.meta.LastModifiedTimestamp);
            Debug.Log("Snapshot.bytes.Length: " + result.Snapshot.bytes.Length);

            // Byte 0 becomes games left and byte 1 games played, the same layout CreateNewSnapshot
            // writes; a snapshot shorter than two bytes would throw here.
            byte[] bytesFromFile = result.Snapshot.bytes;
            Debug.Log("ONLINE MPG LEFT: " + bytesFromFile[0]);
            Debug.Log("ONLINE GAMES PLAYED: " + bytesFromFile[1]);
            
            purchaseManager.multiplayerGamesLeft = bytesFromFile[0];
            purchaseManager.gamesPlayed = bytesFromFile[1];
            // Both flags mark the manager's counts as filled from the cloud save.
            purchaseManager.isLoaded = true;
            purchaseManager.spLoaded = true;
        }
        else
        {
            Debug.Log("saveGame doesn't exist!");
        }
    }

    void ActionGameSaveResult(GP_SpanshotLoadResult result)
    {
        GooglePlaySavedGamesManager.ActionGameSaveResult -= ActionGameSaveResult;
        Debug.Log("ActionGameSaveResult: " + result.Message);
    }

    void ActionConflict(GP_SnapshotConflict result) {
        
        Debug.Log("Conflict Detected: ");
        GP_Snapshot mine = result.Snapshot;
        GP_Snapshot conflicting = result.ConflictingSnapshot;
        
        GP_Snapshot finalSnapshot = mine;
        // The conflicting snapshot wins only when it is strictly newer; for example, timestamps
        // 100 against 200 keep the conflicting one, while equal timestamps keep the local one.
        if(mine.meta.LastModifiedTimestamp < conflicting.meta.LastModifiedTimestamp) {
            finalSnapshot = conflicting;
        }
        
        result.Resolve(finalSnapshot);
    }

    public void Remove (string SnapshotName) 
    { 
        // The removal handler is added for each call and removes itself on its first result.
        GooglePlaySavedGamesManager.ActionGameSaveRemoved += ActionGameSaveRemoved;
        GooglePlaySavedGamesManager.instance.DeleteSpanshotByName(SnapshotName);
    }


    void ActionGameSaveRemoved(GP_DeleteSnapshotResult result) 
    {
        GooglePlaySavedGamesManager.ActionGameSaveRemoved -= ActionGameSaveRemoved;
        if(result.IsSucceeded) 
        {
            AndroidMessage.Create("Success", "Snapshot with id " + result.SnapshotId + " is successfully removed");
            // On success, the manager is looked up again by object name, not through the cached
            // purchaseManager, and asked to save the singleplayer games count.
            GameObject.Find("InAppPurchase").GetComponent<InAppPurchase_Manager>().SaveSinglePlayerGamesPlayed();
        } else {
            AndroidMessage.Create("Failed", "Snapshot remove failed with code: " + result.response);
        }
    }

}
