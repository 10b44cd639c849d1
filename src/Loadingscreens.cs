using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.SceneManagement;

public class Loadingscreens : MonoBehaviour
{
    public bool showRules;              //true = regeln, false = über das spiel in der OptionScene
    public bool isLoading;              //ladebildschirm wird grade angezeigt
    public bool gameActive;             //ein spiel läuft grade
    public CanvasGroup fadeScreen;      //schwarzer fadescreen über allem - "FadeScreen"
    public GameObject loadingScreen;    //ladebildschirm
    public Text bannerText;             //bannertext am unteren rand
    public Animator bannerAnim;         //animation für den banner
    private float fadeTarget;           //alpha wert zu dem der fadescreen hinläuft
    private float fadeTime = 0.5f;      //dauer eines fades in sekunden

    private void Awake()
    {
        DontDestroyOnLoad(gameObject); //bleibt über alle maps erhalten
        // The target starts at the current alpha, so nothing fades until Start or End is called.
        fadeTarget = fadeScreen.alpha;
        loadingScreen.SetActive(false);
    }
    private void Update()
    {
        //fadescreen läuft genau bis 1 oder 0, darauf warten die aufrufer
        fadeScreen.alpha = Mathf.MoveTowards(fadeScreen.alpha, fadeTarget, Time.deltaTime / fadeTime);
    }
    public void FadeScreenStart()
    {
        fadeTarget = 1;
    }
    public void FadeScreenEnd()
    {
        fadeTarget = 0;
    }
    public void LoadingscreenStart()
    {
        isLoading = true;
        loadingScreen.SetActive(true);
    }
    public void LoadingscreenEnd()
    {
        isLoading = false;
        loadingScreen.SetActive(false);
    }
    public void LoggedIn()
    {
        Banner("Du bist eingeloggt!");
    }
    public void LoggedOut()
    {
        Banner("Du hast dich ausgeloggt!");
    }
    public void NotLoggedIn()
    {
        Banner("Du bist nicht eingeloggt!");
    }
    public void NoGamesLeft()
    {
        Banner("Du hast keine Ranked Spiele mehr!");
    }
    private void Banner(string text)
    {
        bannerText.text = text;
        bannerAnim.SetTrigger("banner");
    }
    public IEnumerator loadAfterFade() //wartet bis der fadescreen ganz da ist, dann gehts ins menu
    {
        // If FadeScreenEnd is called before the alpha reaches 1, this keeps waiting until a later
        // fade-in reaches 1.
        yield return new WaitUntil(() => fadeScreen.alpha == 1);
        SceneManager.LoadScene("MenuScene");
    }
    public void SingleplayerToMenu()
    {
        // The target is set before the coroutine starts. The coroutine outlives the scene change
        // because this object is kept across loads.
        FadeScreenStart();
        StartCoroutine(loadAfterFade());
    }
    public void FadeInAndOut() //multiplayer menu wird neu geladen, dort wird in OnLevelWasLoaded wieder ausgefadet
    {
        FadeScreenStart();
        StartCoroutine(ReloadMultiplayerMenu());
    }
    private IEnumerator ReloadMultiplayerMenu()
    {
        yield return new WaitUntil(() => fadeScreen.alpha == 1);
        SceneManager.LoadScene("MultiplayerMenuScene");
    }
}
