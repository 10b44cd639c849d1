/*
 * Runs the online menu on top of the Google Play turn-based plugin. Start subscribes to the static
 * connection and match events, and the buttons start a ranked match, open the opponent picker for
 * a friend match, or open the match inbox. When a match is initiated on the player's own turn, the
 * menu is hidden and a game UI prefab is placed under the canvas after a delay. On the opponent's
 * turn or a finished match, the status panel shows a message instead. Ranked creation uses up a
 * credit from InAppPurchase_Manager unless multiplayer was bought. Awake must run first, because
 * the handlers use the scene objects it looks up by name.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using SA.Common.Pattern;

/// <summary>
/// Drives the online match menu: registers for turn-based match events (their updates while signed in), starts
/// ranked or friend matches, shows open turns and remaining credits, and spawns the game UI once it
/// is the player's turn.
/// </summary>
public class MultiplayerMenu : MonoBehaviour {

    /// <summary>
    /// Match opened on the player's turn; assigned when ActionMatchInitiated sees MY_TURN and again
    /// in LoadingScreen just before the game UI is spawned.
    /// </summary>
    public GP_TBM_Match myMatch;
    /// <summary>
    /// Prefab that LoadingScreen clones and parents to canvas with worldPositionStays false, so it
    /// keeps its local layout.
    /// </summary>
    public GameObject gameUi;
    public GameObject canvas;
    public GameObject menu;

    public MultiplayerGameUi ui;

    public Loadingscreens loadingScreens;

    /// <summary>
    /// These three are found by object name in Awake; one status panel serves for both the
    /// opponent-turn and the game-over messages.
    /// </summary>
    Animator connectionAnim;
    Text connectionStatusText;
    Text infoText;
    /// <summary>
    /// Both are fixed at 1 and passed as the player range to CreateMatch and
    /// StartSelectOpponentsView.
    /// </summary>
    readonly int minPlayers = 1;
    readonly int maxPlayers = 1;

    public Text myTurnText;
    public Text gamesLeftText;
    public CanvasGroup myTurnDisplay;
    public CanvasGroup gamesLeftDisplay;
    // Sounds
    public AudioSource myTurnSound;

    /// <summary>
    /// Number of my-turn matches from the last load; a higher new count plays myTurnSound.
    /// </summary>
    private int myTurns;

    #region Singleplayer Score-String Fix
    /// <summary>
    /// Win or lose word appended to the final score text; it is assigned only when the two scores
    /// differ.
    /// </summary>
    string ergebnis;
    /// <summary>
    /// True when the local player is not participant 0, which swaps which of the two stored scores
    /// counts as theirs.
    /// </summary>
    bool isSecond;
    #endregion

    /// <summary>
    /// Set by findMatch and cleared by the next initiated result, so only that result uses up a
    /// game credit.
    /// </summary>
    private bool newGame;
    public bool ranked;
    private bool loading;

    private float loadTime;
    private float loadingTime = 2f;

    public AudioClip clickClip;
    public AudioSource audioSource;

    InAppPurchase_Manager inApp;

    /// <summary>
    /// Gates the entry logs in findMatch, FindMatchWithFriend and ActionMatchCreationCanceled.
    /// </summary>
    private static bool verbose = true;

    #region UNITY FUNCTIONS

    void Awake ()
    {
        Debug.Log("MultiPlayerMenu AWAKE");
        // GameObject.Find returns null when no object has that name, so these lookups need the
        // named objects in the scene or GetComponent throws.
        loadingScreens = GameObject.Find("LoadingScreenCanvas").GetComponent<Loadingscreens>();
        inApp = GameObject.Find("InAppPurchase").GetComponent<InAppPurchase_Manager>();
        // The menu starts visible; it is hidden only once a match on the player's turn is opened.
        ShowMenu(true);

        connectionAnim = GameObject.Find("MustLogIn").GetComponent<Animator>();
        connectionStatusText = GameObject.Find("ConnectionStatusText").GetComponent<Text>();
        infoText = GameObject.Find("InfoText").GetComponent<Text>();
    }

	void Start () 
    {
        Debug.Log("MultiPlayerMenu START");
        // MULTIPLAYER:
        // Registered even when signed out, so a sign-in through the new game button can start matches.
        GooglePlayConnection.ActionPlayerConnected += ActionPlayerConnected;
        GooglePlayConnection.ActionPlayerDisconnected += ActionPlayerDisconnected;
        GooglePlayTBM.ActionMatchCreationCanceled += ActionMatchCreationCanceled;
        GooglePlayTBM.ActionMatchInitiated += ActionMatchInitiated;
        GooglePlayTBM.ActionMatchTurnFinished += ActionMatchTurnFinished;
        GooglePlayTBM.ActionMatchReceived += ActionMatchReceived;
        GooglePlayTBM.ActionMatchesResultLoaded += ActionMatchesResultLoaded;
        // When the player is signed out, the update listener is left to ActionPlayerConnected
        // after sign-in.
        if(GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED)
        {
            GooglePlayTBM.instance.RegisterMatchUpdateListener();
            GooglePlayTBM.ActionMatchUpdated += ActionMatchUpdated;

            // Only requests the data; the counter changes later in ActionMatchesResultLoaded.
            DisplayOpenMyTurnMatches();
            DisplayGamesLeft();
        }
    }

    /// <summary>
    /// After a sign-in, hooks match updates and requests the my-turn list, like the connected
    /// branch of Start.
    /// </summary>
    private void ActionPlayerConnected()
    {
        Debug.Log("PLAYER CONNECTED");
        GooglePlayTBM.instance.RegisterMatchUpdateListener();
        GooglePlayTBM.ActionMatchUpdated += ActionMatchUpdated;
        DisplayOpenMyTurnMatches();
    }

    /// <summary>
    /// Unhooks match updates on sign-out, so ActionMatchUpdated stays silent until the next
    /// connection.
    /// </summary>
    private void ActionPlayerDisconnected()
    {
        Debug.Log("PLAYER DISCONNECTED");
        GooglePlayTBM.instance.UnregisterMatchUpdateListener();
        GooglePlayTBM.ActionMatchUpdated -= ActionMatchUpdated;
    }

    private void ActionMatchReceived(GP_TBM_MatchReceivedResult result)
    {
        Debug.Log("ActionMatchReceived: " + result.Match.TurnStatus);
    }

    /// <summary>
    /// The events are static, so any handler left attached would keep calling into this destroyed
    /// menu; every handler added in Start or on connection is removed here.
    /// </summary>
    void OnDestroy() 
    {
        Debug.Log("onDestroy");
        GooglePlayConnection.ActionPlayerConnected -= ActionPlayerConnected;
        GooglePlayConnection.ActionPlayerDisconnected -= ActionPlayerDisconnected;
        GooglePlayTBM.ActionMatchCreationCanceled -= ActionMatchCreationCanceled;
        GooglePlayTBM.ActionMatchInitiated -= ActionMatchInitiated;
        GooglePlayTBM.ActionMatchUpdated -= ActionMatchUpdated;
        GooglePlayTBM.ActionMatchTurnFinished -= ActionMatchTurnFinished;
        GooglePlayTBM.ActionMatchReceived -= ActionMatchReceived;
        GooglePlayTBM.ActionMatchesResultLoaded -= ActionMatchesResultLoaded;
       
	}
    #endregion

    #region public methodes

    // Find/Create a Multiplayer-Match
    public void findMatch()
    {
        if (verbose) 
        {
            Debug.Log("MultiplayerMenu.findMatch");
        }
        if(GooglePlayConnection.instance.IsConnected)
        {
            // A ranked match starts when multiplayer is bought or credits remain; for example,
            // mpPurchased false with multiplayerGamesLeft 0 goes to NoGamesLeft and creates
            // nothing.
            if(inApp.mpPurchased || (!inApp.mpPurchased && inApp.multiplayerGamesLeft > 0))
            {
                // Tells ActionMatchInitiated that the coming result should use up one credit.
                newGame = true;
                ranked = true;
                loadingScreens.LoadingscreenStart();
                GooglePlayTBM.instance.CreateMatch(minPlayers, maxPlayers);
            }
            else
            {
                loadingScreens.NoGamesLeft();
            }
        }
        else
        {
            Debug.Log("Not Connected in findMatch()");
        }   
    }

    // Find/Create a Multiplayer-Match
    public void FindMatchWithFriend()
    {
        if (verbose) 
        {
            Debug.Log("MultiplayerMenu.findMatch");
        }
        if(GooglePlayConnection.instance.IsConnected)
        {
            // Unlike findMatch, this does not set newGame, the flag that the credit decrement in
            // ActionMatchInitiated depends on.
            ranked = false;
            loading = true;
            loadingScreens.LoadingscreenStart();
            GooglePlayTBM.instance.StartSelectOpponentsView(minPlayers, maxPlayers);
        }
        else
        {
            Debug.Log("Not Connected in findMatch()");
        }   
    }
    #endregion
    #region LISTENER functions

    /// <summary>
    /// Closing the picker or creation screen without a match just hides the loading screen.
    /// </summary>
    void ActionMatchCreationCanceled(AndroidActivityResult result) 
    {
        if (verbose) 
        {
            Debug.Log("MultiplayerMenu.ActionMatchCreationCanceled");
        }
        loadingScreens.LoadingscreenEnd();
    }

    void ActionMatchInitiated(GP_TBM_MatchInitiatedResult result) 
    {
        if(!result.IsSucceeded)
        {
            // Clearing newGame here means a failed creation uses no credit; the not-logged-in
            // screen is shown instead.
            this.newGame = false;
            Debug.Log("ActionMatchInitiated Failed, Status code: " + result.Response);
            loadingScreens.LoadingscreenEnd();
            loadingScreens.NotLoggedIn();
        }
        else
        {
            if(newGame)
            {
                newGame = false;
                inApp.MultiplayerGamesDecrease();
                DisplayGamesLeft();
            }
            // A game UI that is still open has RoundEnded called on it before the new match is
            // handled.
            if(GameObject.FindWithTag("GameUi") != null)
            {
                Debug.Log("GAMEUI found");
                GameObject.FindWithTag("GameUi").GetComponent<MultiplayerGameUi>().RoundEnded();
            }
            Debug.Log("RESULT Message: " + result.Message);

            // The loading screen started by the button stays up until the LoadingScreen coroutine
            // swaps in the game UI.
            if(result.Match.TurnStatus == GP_TBM_MatchTurnStatus.MY_TURN)
            {
                myMatch = result.Match;
                Debug.Log("mymatch.result(myTurn): " + myMatch);
                ShowMenu(false);

                StartCoroutine(LoadingScreen(result));
            }
            else if(result.Match.TurnStatus == GP_TBM_MatchTurnStatus.THEIR_TURN)
            {
                Debug.Log("ActionMatchInitiated(yourTurn)");
                // The opponent is to move, so the panel tells the player to wait or start another
                // game.
                connectionStatusText.text = "Gegner ist am Zug!";
                infoText.text = "Du musst warten, bis du dran bist. Starte doch ein neues Spiel.";

                connectionAnim.SetTrigger("show");
            }  
            else if(result.Match.TurnStatus == GP_TBM_MatchTurnStatus.COMPLETE)
            {
                connectionStatusText.text = "Spiel vorbei!";
                Debug.Log("ActionMatchInitiated(Complete)");
                Debug.Log("PLAYER.PLAYERID: " + GooglePlayManager.instance.player.playerId);
                Debug.Log("PLAYERID: " + result.Match.Participants[0].playerId);
                Debug.Log("CREATOR ID: " + result.Match.CreatorId);
                Debug.Log("ID: " + result.Match.Participants[0].id);
                // Match data bytes 47 and 48 are read as the two participants' scores throughout
                // this branch.
                Debug.Log("P1 SCORE: " + result.Match.Data[47] + "\nP2 SCORE: " + result.Match.Data[48]);

                #region Singleplayer Score-String Fix
                // The local player counts as the holder of the first score only when they are
                // participant 0.
                if(GooglePlayManager.instance.player.playerId == result.Match.Participants[0].playerId)
                {
                    isSecond = false;
                }
                else
                {
                    isSecond = true;
                }
                // Example: with Data[47]=5 and Data[48]=3, participant 0 gets the win word and the
                // other participant the lose word.
                if(!isSecond)
                { 
                    if(result.Match.Data[47] > result.Match.Data[48])
                    {
                        ergebnis = "gewonnen!";
                    }
                    else if(result.Match.Data[47] < result.Match.Data[48])
                    {
                        ergebnis = "verloren!";
                    }
                }
                else
                {
                    if(result.Match.Data[47] > result.Match.Data[48])
                    {
                        ergebnis = "verloren!";
                    }
                    else if(result.Match.Data[47] < result.Match.Data[48])
                    {
                        ergebnis = "gewonnen!";
                    }
                }
                #endregion Singleplayer Score-String Fix               

                infoText.text = "Du hast mit " + result.Match.Data[47] + ":" + result.Match.Data[48] + " " + ergebnis;
                // Equal scores overwrite the whole text with the draw message, so ergebnis is not
                // shown then.
                if (result.Match.Data[47] == result.Match.Data[48])
                {
                    infoText.text = "Unentschieden! Ergebnis: " + result.Match.Data[47] + ":" + result.Match.Data[48];
                }

                connectionAnim.SetTrigger("show");
            }
        }
    }

    void ActionMatchUpdated(GP_TBM_UpdateMatchResult result) 
    {
        Debug.Log("MENU ActionMatchUpdated: " + result.Match.TurnStatus);
        // Any update that puts a match on the player's turn reloads the my-turn counter.
        if(result.Match.TurnStatus == GP_TBM_MatchTurnStatus.MY_TURN)
        {
            DisplayOpenMyTurnMatches();
        }
    }

    void ActionMatchTurnFinished(GP_TBM_UpdateMatchResult result) 
    {
    }

    void ActionMatchesResultLoaded(GP_TBM_LoadMatchesResult result) 
    {
        Debug.Log("ACTIONMATCHESRESULTLOADED: " + result.LoadedMatches.Count);
        // Example: myTurns is 1 and two matches load, so the sound plays and the counter shows 2.
        // If zero matches load, the counter hides and myTurns resets, so the next match plays the
        // sound again.
        if(result.LoadedMatches.Count > 0)
        {
            if(result.LoadedMatches.Count > myTurns)
            {
                myTurnSound.Play();
            }
            myTurns = result.LoadedMatches.Count; 
            myTurnDisplay.alpha = 1;
            myTurnText.text = string.Empty + result.LoadedMatches.Count + "";
            
        }
        else
        {
            myTurns = 0;
            myTurnDisplay.alpha = 0;
        }
    }

    /// <summary>
    /// Starts the loading screen unless one is already running (both match buttons start it
    /// earlier), waits three seconds, then hides the menu and spawns the game UI under the canvas.
    /// </summary>
    IEnumerator LoadingScreen(GP_TBM_MatchInitiatedResult result)
    {
        if(loadingScreens.isLoading)
        {
        }
        else
        {
            loadingScreens.LoadingscreenStart();
        }
        yield return new WaitForSeconds(3);
        myMatch = result.Match;
        ShowMenu(false);
        GameObject obj = Instantiate(gameUi);
        obj.transform.SetParent(canvas.transform, false);
    }
    #endregion
    #region CONNECTION BUTTONS
    /// <summary>
    /// Called with true in Awake and with false before the game UI appears.
    /// </summary>
    public void ShowMenu(bool showMenu)
    {
        if(showMenu)
        {
            menu.SetActive(true);
        }
        else
        {
            menu.SetActive(false);
        }
    }
    public void newGamebutton()
    {
        audioSource.Play();
        // When signed out, only Connect is requested; no match creation is queued for after the
        // sign-in.
        if(SA.Common.Pattern.Singleton<GooglePlayConnection>.instance.IsConnected)
        {
            findMatch();
        }
        else
        {
            GooglePlayConnection.instance.Connect();
        }
    }

    public void NewGameWithFriendButton()
    {
        audioSource.Play();
        // Delays the action by the click clip's length, so the sound is heard before the picker
        // opens.
        StartCoroutine(WaitforClickSound("unranked"));
    }

    public void gamelistbutton()
    {
        audioSource.Play();
        StartCoroutine(WaitforClickSound("gamelistbutton"));
    }

    /// <summary>
    /// Dispatches on a string key once the clip has played; the keys must match the literals passed
    /// by the two buttons, and unknown keys are only logged.
    /// </summary>
    IEnumerator WaitforClickSound(string methodname)
    {
        yield return new WaitForSeconds(clickClip.length);

        switch (methodname)
        {
            case "gamelistbutton":
                GooglePlayTBM.instance.ShowInbox();
                break;
            case "unranked":
                if(SA.Common.Pattern.Singleton<GooglePlayConnection>.instance.IsConnected)
                {
                    FindMatchWithFriend();
                }
                else
                {
                    GooglePlayConnection.instance.Connect();
                }
                break;
               
            default:
                Debug.Log("WRONG METHODNAME");
                break;
        }
    }
    #endregion

    /// <summary>
    /// Unity calls this after a scene load; it ends the loading screen's fade while this menu
    /// exists.
    /// </summary>
    void OnLevelWasLoaded()
    {
        loadingScreens.FadeScreenEnd();
    }
    #region myTurn display
    public void DisplayOpenMyTurnMatches()
    {
        // The result arrives asynchronously in ActionMatchesResultLoaded, which updates or hides
        // the counter.
        GooglePlayTBM.instance.LoadMatchesInfo(GP_TBM_MatchesSortOrder.MOST_RECENT, GP_TBM_MatchTurnStatus.MY_TURN);
    }
    #endregion
    #region item Display
    public void DisplayGamesLeft()
    {
        // The counter is shown only to players who have not bought multiplayer, since findMatch
        // puts no credit limit on them.
        if(!inApp.mpPurchased)
        {
            gamesLeftText.text = string.Empty + inApp.multiplayerGamesLeft + "";
            gamesLeftDisplay.alpha = 1;
        }
        else
        {
            gamesLeftDisplay.alpha = 0;
        }
    }
    #endregion

    public void BackButton()
    {
        loadingScreens.FadeScreenStart();
        // loadAfterFade runs as a coroutine owned by this menu, started right after the fade
        // begins.
        StartCoroutine(loadingScreens.loadAfterFade());  
    }
}
