using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.SceneManagement;

public class MenuManager : MonoBehaviour
{
    private const string LEADERBOARD_ID = "LEADERBOARD_ID_PLACEHOLDER";
    private Analytics_Holder analyticsHolder;
    public Loadingscreens loadingScreens;
    public InAppPurchase_Manager inApp;
    public CanvasGroup fadingCanvas;
    public Animator purchaseAnim;            //animation für den Purchase/Premium button
    public Animator optionsAnim;             //animation für Options mit ratings, hilfe etc...
    public Animator mpButtonAnim;            //animation für multiplayer button
    public Image loginImage;                 //login image button - ändert sich wenn login oder logout
    public Sprite loginSprite, logoutSprite; //sprites für login image button
    public GameObject purchaseButton;        //button die man kaufen kann um multiplayer sofort freizuscahlten
    public GameObject premiumButton;         //button wenn man premium hat, ersetzt purchase button
    private bool openGames;                  //schaut ob man offene multiplayer spiele hat - wird aber grade nicht genutzt.
    private bool optionsVisible;
    public AudioClip clickClip;              //sounds bei klick auf buttons
    public AudioSource audioSource;          //für button sounds
    public Text player;                      //zeigt eingeloggten player an
    private int RateUsCounter;               //interner counter um zu prüfen wie oft das spiel aufgerufen wurde um rate aufruf zu starten
    private float mpButtonTimer;             //counter um multiplayer button animationen zu starten
    private float mpButtonReset;             //wert um multiplayer button animationen in unterschiedlichen zeit räumen zu starten
    private string rateText = "Wenn dir das Nordlicht Quiz gefällt, würden wir uns sehr über eine Bewertung freuen!";
    private string rateUrl = "market://details?id=com.example.quizgame";

    public void SingleplayerStart()
    {
        StartCoroutine(SingleplayerLoad());
    }
    private IEnumerator SingleplayerLoad()
    {
        loadingScreens.LoadingscreenStart();
        yield return new WaitForSeconds(1.5f);
        SceneManager.LoadScene("SingleplayerScene");
    }

    /// <summary>
    /// Relies on scene objects named LoadingScreenCanvas, FadeScreen, InAppPurchase and
    /// Analytics_Holder. GameObject.Find returns null otherwise, and the GetComponent call then
    /// throws.
    /// </summary>
    private void Awake()
    {
        //wird aufgerufen bevor das eigentliche spiel startet
        loadingScreens = GameObject.Find("LoadingScreenCanvas").GetComponent<Loadingscreens>();
        fadingCanvas = GameObject.Find("FadeScreen").GetComponent<CanvasGroup>();
        inApp = GameObject.Find("InAppPurchase").GetComponent<InAppPurchase_Manager>();
        analyticsHolder = GameObject.Find("Analytics_Holder").GetComponent<Analytics_Holder>();
        if (SA.Common.Pattern.Singleton<GooglePlayConnection>.Instance.IsConnected)
        {
            loginImage.sprite = logoutSprite; //wenn man eingeloggt ist, wird der login button zum logout button
            player.text = GooglePlayManager.Instance.player.name;
            if (inApp.mpPurchased)
            {
                ChangeButtonPremium();
            }
            //versucht nach multiplayer spielen zu suchen
            GooglePlayTBM.ActionMatchesResultLoaded += ActionMatchesResultLoaded;
            GooglePlayTBM.Instance.LoadMatchesInfo(GP_TBM_MatchesSortOrder.MostRecentFirst, GP_TBM_MatchTurnStatus.TurnStatusMyTurn, GP_TBM_MatchTurnStatus.TurnStatusTheirTurn);
        }
        else
        {
            loginImage.sprite = loginSprite; //wenn man ausgeloggt ist, ist der login button wieder login
            player.text = "ausgeloggt";
        }
        // PlayerPrefs.GetInt returns 0 for a missing key, so a fresh install counts as not rated.
        if (PlayerPrefs.GetInt("Rated") == 0)
        {
            /*fürs rating - wird jedes mal beim start des spiels rausgenommen
            Wenn man noch nicht gerated hat wird der rate us counter aufgerufen
            giebt einem rating anzeige, hierfür wird ein seperater counter benötigt
            der counter ist 10, wird er größer wird es einmalig gestartet*/
            RateUsCounter = PlayerPrefs.GetInt("RateUsCounter");
            // The counter rises once per menu load: from 0 to 10 over ten loads. The popup shows
            // on the eleventh load and the count restarts at 0.
            if (RateUsCounter >= 10)
            {
                RateUsCounter = 0;
                AndroidRateUsPopUp rate = AndroidRateUsPopUp.Create("Bewerte unsere App", rateText, rateUrl);
                rate.ActionComplete += onRatePopUpClose;
            }
            else
            {
                RateUsCounter++;
            }
            PlayerPrefs.SetInt("RateUsCounter", RateUsCounter); //update counter
        }
    }

    private void Start()
    {
        analyticsHolder.SendAnalyticsView("Main Menu");
        loadingScreens.FadeScreenEnd();
        // The timer starts at 6 against a limit of 10, so the first button animation plays after
        // about 4 s.
        mpButtonTimer = 6;              //setzt timer auf 6 sekunden, startet jedesmal wenn in spiel gewechselt wird
        mpButtonReset = 10;             //1. multiplayer button animation wird in 10 sekunden starten
        // autoReconnect 0, which is also the default, means connect on start. Logout stores 1, so
        // an explicit logout holds until Login is pressed again.
        if (!SA.Common.Pattern.Singleton<GooglePlayConnection>.Instance.IsConnected && PlayerPrefs.GetInt("autoReconnect") == 0)
        {
            Login(); //wenn das spiel zum 1. mal aufgerufen wird, baut es automatisch verbindung auf außer man vorher als logged out angeklickt hat
        }
    }
    private void Update()
    {
        mpButtonTimer += Time.deltaTime;
        if (mpButtonTimer >= mpButtonReset)
        {
            mpButtonTimer = 0;                          //reset timer
            mpButtonReset = Random.Range(8f, 15f);      //nach der 1. animation wird der reset wert unregelmäßig in 8-15 sekunden sein
            mpButtonAnim.SetTrigger("mpbutton");        //startet animation
        }
    }
    public void SideChooser() //kurzer methodaufruf - third map
    {
        GameObject.Find("InAppPurchase").GetComponent<Achievement_Manager>().SideChooser();
    }
    /// <summary>
    /// Acts as a toggle: when already connected, this button logs out.
    /// </summary>
    public void Login()
    {
        audioSource.Play();
        if (!SA.Common.Pattern.Singleton<GooglePlayConnection>.Instance.IsConnected) //schaut ob eingeloggt
        {
            PlayerPrefs.SetInt("autoReconnect", 0);
            // Subscribed on each login attempt; the handler removes itself so subscriptions do not
            // pile up.
            GooglePlayConnection.ActionConnectionResultReceived += ActionConnectionResultReceived;
            StartCoroutine(WaitforClickSound("login")); //wartet kurz auf button click sound dann geht login holo
        }
        else
        {
            Logout();
        }
    }
    public void Logout()
    {
        GooglePlayConnection.Instance.Disconnect();
        loginImage.sprite = loginSprite; //login button bild wird von logout zu login wenn logout
        player.text = "ausgeloggt";
        loadingScreens.LoggedOut(); //bannertext/loading text
        PlayerPrefs.SetInt("autoReconnect", 1);
    }
    public void Achievement()
    {
        audioSource.Play();
        if (SA.Common.Pattern.Singleton<GooglePlayConnection>.Instance.IsConnected)
        {
            /*das eigentliche holo für achievement wird erst aufgerufen wenn der button click sound abgespielt wurde
             vorher nicht, da man diesen sonst aufgrund der daruffolgenden vollbildanzeige nicht hören würde.
             wenn nicht eingeloggt ist, poppt ein meldung in der unteren kante auf, dass man nicht eingeloggt ist*/
            StartCoroutine(WaitforClickSound("achievement"));
        }
        else
        {
            loadingScreens.NotLoggedIn();
        }
    }
    public void Leaderboard()
    {
        audioSource.Play();
        if (SA.Common.Pattern.Singleton<GooglePlayConnection>.Instance.IsConnected)
        {
            //selbe wie bei achievements
            StartCoroutine(WaitforClickSound("leaderboard"));
        }
        else
        {
            loadingScreens.NotLoggedIn();
        }
    }
    /// <summary>
    /// The delay lets the click sound finish before the fullscreen overlay or connect dialog
    /// appears. Names must match the cases below; any other name is only logged.
    /// </summary>
    private IEnumerator WaitforClickSound(string methodname) //für leaderboard & achievement & login
    {
        yield return new WaitForSeconds(clickClip.length); //wartet wie lange der click sound dauert
        switch (methodname)
        {
            case "leaderboard":
                GooglePlayManager.Instance.ShowLeaderBoardById(LEADERBOARD_ID);
                break;
            case "achievement":
                GooglePlayManager.Instance.ShowAchievementsUI();
                break;
            case "login":
                GooglePlayConnection.Instance.Connect();
                break;
            default:
                Debug.Log("WRONG METHODNAME");
                break;
        }
    }
    public void Multiplayer()
    {
        if (inApp.mpPurchased)
        {
            GameObject.Find("InAppPurchase").GetComponent<Achievement_Manager>().UnlockAchievement(GameObject.Find("InAppPurchase").GetComponent<Achievement_Manager>().premium);
        } //Premium
        Debug.Log("MPG LEFT: " + inApp.multiplayerGamesLeft);
        // isInited becomes true only after billing setup and product retrieval both succeeded, so
        // this also blocks entry while billing is unavailable.
        if (SA.Common.Pattern.Singleton<GooglePlayConnection>.Instance.IsConnected && InAppPurchase.isInited)
        {
            /*hat man kein wifi und will es aufrufen, stürzt die app ab, daher wird nur
            zur multiplayer map gewechselt wenn man eingeloggt ist & isInited true ist*/
            loadingScreens.FadeScreenStart();
            StartCoroutine(loadAfterFade()); //vor map wechsel wird erst die fadescreen animation aufgerufen, dann erst geladen
        }
        else
        {
            loadingScreens.NotLoggedIn();
        }
    }
    public void PurchaseButton() //purchase/premium button, öffnet purchase oder zeigt premium an
    {
        if (SA.Common.Pattern.Singleton<GooglePlayConnection>.Instance.IsConnected && InAppPurchase.isInited)
        {
            purchaseAnim.SetTrigger("purchaseStart");
        }
        else
        {
            loadingScreens.NotLoggedIn();
        }
    }
    private void ActionConnectionResultReceived(GooglePlayConnectionResult result)
    {
        // One-shot handler, removed before the result is handled.
        GooglePlayConnection.ActionConnectionResultReceived -= ActionConnectionResultReceived;
        if (result.IsSuccess)
        {
            player.text = GooglePlayManager.Instance.player.name; //gibt spielernamen als text aus, ist eigentlich nicht wirklich nötig
            loginImage.sprite = logoutSprite; //näcshte aubruf = logout button
            loadingScreens.LoggedIn();
            // After login, the saved game counts are loaded and open matches are requested, as
            // Awake does when already connected.
            inApp.LoadMultiplayerGamesSaved(); //multiplayer spiele aus savegame laden
            GooglePlayTBM.ActionMatchesResultLoaded += ActionMatchesResultLoaded;
            GooglePlayTBM.Instance.LoadMatchesInfo(GP_TBM_MatchesSortOrder.MostRecentFirst, GP_TBM_MatchTurnStatus.TurnStatusMyTurn, GP_TBM_MatchTurnStatus.TurnStatusTheirTurn);
        }
        else
        {
            Debug.Log("Connection failed with code: " + result.code.ToString());
        }
    }
    private IEnumerator loadAfterFade() //fadescreen wird aufgerufen dann wird gewartet bis 1 und danach erst gewechselt
    {
        // The scene switch waits for a fully opaque fade.
        yield return new WaitWhile(()=> fadingCanvas.alpha < 1);
        SceneManager.LoadScene("MultiplayerMenuScene");
    }
    private void ActionMatchesResultLoaded(GP_TBM_LoadMatchesResult result)
    {
        // Removed on the first result; subscribed again on each Awake while connected and on each
        // login.
        GooglePlayTBM.ActionMatchesResultLoaded -= ActionMatchesResultLoaded;
        if (result.LoadedMatches.Count > 0)
        {
            Debug.Log("Open Matches: " + result.LoadedMatches.Count);
            openGames = true; //wird nicht verwendet. wäre für multiplayer button und spiele wobei von anderen spielen geschaut wird
        }
    }
    /// <summary>
    /// optionsVisible starts false, so the first press opens the options and the next one closes
    /// them.
    /// </summary>
    public void OptionsAnim()
    {
        if (!optionsVisible)
        {
            optionsVisible = true;
            optionsAnim.SetTrigger("optionsIn");
        }
        else
        {
            optionsVisible = false;
            optionsAnim.SetTrigger("optionsOut");
        }
    }
    public void RulesSceneLoad()
    {
        // Both buttons load OptionScene; only showRules differs.
        loadingScreens.showRules = true;
        StartCoroutine(RulesScene());
    }
    public void AboutSceneLoad()
    {
        loadingScreens.showRules = false;
        StartCoroutine(RulesScene());
    }
    private IEnumerator RulesScene() //regeln -, hilfe, über das spiel
    {
        loadingScreens.FadeScreenStart();
        yield return new WaitUntil(() => fadingCanvas.alpha == 1);
        SceneManager.LoadScene("OptionScene");
    }
    /*ab hier alles rate us dialoge*/
    private void onRatePopUpClose(AndroidDialogResult result)
    {
        switch (result)
        {
            case AndroidDialogResult.RATED:
                Debug.Log("Rate button pressed");
                AndroidMessage.Create("Danke!", "Herzlichen Dank für die Bewertung!");
                // Rated 1 stops the counter for good. REMIND leaves it at 0, so the popup returns
                // after another eleven loads.
                PlayerPrefs.SetInt("Rated", 1);
                break;
            case AndroidDialogResult.REMIND:
                Debug.Log("Remind button pressed");
                AndroidMessage.Create("Alles klar!", "Wir erinnern dich zu einem späteren Zeitpunkt nochmal!");
                break;
            case AndroidDialogResult.DECLINED:
                Debug.Log("Decline button pressed");
                AndroidMessage.Create("Schade!", "Vielleicht überlegst du es dir ja nochmal!");
                PlayerPrefs.SetInt("Rated", 1);
                break;
        }
    }
    private void ActionPlayerConnected()
    {
        loginImage.sprite = logoutSprite;
        player.text = GooglePlayManager.Instance.player.name;
    }
    private void ActionPlayerDisconnected()
    {
        loginImage.sprite = loginSprite;
        player.text = "ausgeloggt";
    }
    /// <summary>
    /// Reached through the GameManager object from InAppPurchase after a purchase or restore, and
    /// from Awake when premium is already owned.
    /// </summary>
    public void ChangeButtonPremium()
    {
        //methode zum ändern des purchase buttons in premium button wenn premium gekauft wurde
        purchaseButton.SetActive(false);
        premiumButton.SetActive(true);
    }

}
