/*
 * Shows either the rules panel or the about panel, picked by a flag on the shared loading screen
 * object, and ends the fade on start. The back action fades out before loading MenuScene. The
 * other methods hand fixed web, app and mail links to Application.OpenURL.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using UnityEngine.UI;

public class RulesScene : MonoBehaviour {

    public GameObject about;
    public GameObject rules;

    private Loadingscreens loadingscreen;
    private CanvasGroup fadingCanvas;

    void Awake ()
    {
        loadingscreen = GameObject.Find ("LoadingScreenCanvas").GetComponent<Loadingscreens>();
        fadingCanvas = GameObject.Find("FadeScreen").GetComponent<CanvasGroup>();
        // showRules is read only here in Awake, so it has to be set before this scene loads.
        if (loadingscreen.showRules) {
          about.SetActive (false);
          rules.SetActive (true);  
        } else {
          about.SetActive(true);
          rules.SetActive (false);
        }
    }

    void Start () 
    {
        loadingscreen.FadeScreenEnd();
    }

    public void BackToMenu ()
    {
        StartCoroutine(Back());
    }

    /// <summary>
    /// Waits until the fade canvas alpha equals 1, so the scene switch happens behind a fully
    /// covered screen.
    /// </summary>
    IEnumerator Back()
    {
        loadingscreen.FadeScreenStart();
        yield return new WaitUntil(() => fadingCanvas.alpha == 1);
        Debug.Log("TEST");
        SceneManager.LoadScene("MenuScene");
    }

    #region hyperlink-functions
    public void openTorsanor()
    {
        Application.OpenURL ("http://www.portal.example/");
    }

    public void openYoutube(){
		Application.OpenURL ("https://www.youtube.com/user/examplechannel");
	}

	public void openHomepage(){
		Application.OpenURL ("http://www.studio.example/");
	}
    
    public void openHomepageSere()
    {
        Application.OpenURL ("http://www.partner.example/");
    }

	/// <summary>
	/// These use app URL schemes rather than web pages, so what opens depends on the apps on the
	/// device.
	/// </summary>
	public void openFacebookMmo(){
		Application.OpenURL ("fb://page/PORTAL_PAGE_ID");
	}

	public void openFacebookIg(){
        Application.OpenURL ("fb://page/STUDIO_PAGE_ID");
	}

	public void openTwitter(){
		Application.OpenURL ("twitter://user?user_id=TWITTER_USER_ID");
	}

	/// <summary>
	/// Opens a mail draft with a preset subject.
	/// </summary>
	public void openEmail(){
		Application.OpenURL ("mailto:community@studio.example?subject=Community Fragen");
	}
	#endregion hyperlink-functions
}
