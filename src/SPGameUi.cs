/*
 * Runs the single-player quiz: three rounds of five questions each, where a correct answer hands
 * control to SPgoalkeeper's timing minigame and a wrong answer or a timeout moves straight on.
 * Each round, newRound draws five question indices, shuffled answer orders and two hit-area
 * positions into myData, and deserializeByteArray unpacks them into questions, roundQuestions and
 * positions, so the packing must run before the unpacking. The round number is passed through
 * myData[46]: the code that finishes a round writes round + 1 there, and NewRoundAni reads it back
 * before InitGame starts the next round. Update drives the answer countdown, which PlaceholderWait
 * starts only once the question panel has faded in.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class SPGameUi : MonoBehaviour
{
	Analytics_Holder analyticsHolder;
    /// <summary>
    /// Current round, 1 to 3; reloaded from myData[46] in InitGame and NewRoundAni, and it picks
    /// the answer time in TimerSwitch.
    /// </summary>
    public int round;

    public AudioClip correctSound;
    public AudioClip wrongSound;
    public AudioSource audioSource;

    public Animator animButtonOne;
    public Animator animButtonTwo;
    public Animator animButtonThree;
    public Animator animButtonFour;
    /// <summary>
    /// Animator of the last answer button clicked; set by the checkAnswer methods and used by the
    /// result coroutines to blink that button.
    /// </summary>
    Animator buttonAnim;
    public Animator qUiAnim;
    public Animator endScreenAnim;


    public AnimationClip buttonBlinkClip;
    public AnimationClip qUiClip;

    public Text questionText;
    public Text answerOneText;
    public Text answerTwoText;
    public Text answerThreeText;
    public Text answerFourText;

    public Text roundNrText;
    public Text questionNrText;

    public Text endScreenText;
	public Text endScreenHeadline;
    public CanvasGroup endScreen;

    public CanvasGroup questionUI;

    public QuestionContainer questionCollection;

    public SPgoalkeeper goalkeeper;
    public Score score;
    public DisplayName displayName;
    public Leaderboard_Handler leaderboard;
    Achievement_Manager achievementManager;

    
    /// <summary>
    /// Set when the last question of a round is missed while the question panel is still showing,
    /// telling NewRoundAni and RoundEndedAni to fade the panel out first; the goalkeeper path does
    /// not set it because CorrectAnswerAni has already faded the panel.
    /// </summary>
    bool qUIactive = false;

    //TIMER VARIABLES
    public Slider timerSlider;
    /// <summary>
    /// Seconds left to answer; counted down in Update and reduced by time spent paused.
    /// </summary>
    private float timer;
    /// <summary>
    /// While true the countdown is stopped; answers and timeouts set it, and PlaceholderWait clears
    /// it once the buttons are enabled.
    /// </summary>
    bool timerOver = true;
    public Text timerText;
    /// <summary>
    /// Starting time for each question in the current round, set by TimerSwitch.
    /// </summary>
    float timerReset;
    DateTime timeMinimize;
    double minimizedTime;

    //HIGHSCORE VARIABLES
    public byte[] myData = new byte[49];

    //BACKGROUND
    public Image background;
    public Sprite alliance;
    public Sprite horde;

    //QUestion Randomizer
    List<int> rndQuestions;
    List<string> Answers;

    /// <summary>
    /// The five questions of the current round, with their answers in the order shown on the
    /// buttons.
    /// </summary>
    public Questions[] questions = new Questions[5];
    /// <summary>
    /// Per question, the two hit-area offsets for the goalkeeper minigame, read by
    /// SPgoalkeeper.GoalkeeperStart.
    /// </summary>
    public Position[] positions = new Position[5];
    public Loadingscreens loadingScreens;
    InAppPurchase_Manager inApp;

    /// <summary>
    /// Index 0 to 4 into questions and positions; advanced by FalseAnswerAni on a miss and by
    /// SPgoalkeeper after the minigame.
    /// </summary>
    public int currentQuestion;

    //UNFOLD DATA for checking right answers    
    int[] roundQuestions;

    static bool verbose = true;

    //AWAKE WITH DELAY
    void Awake()
    {
        loadingScreens = GameObject.Find("LoadingScreenCanvas").GetComponent<Loadingscreens>();
        inApp = GameObject.Find("InAppPurchase").GetComponent<InAppPurchase_Manager>();
        achievementManager = GameObject.Find("InAppPurchase").GetComponent<Achievement_Manager>();
		analyticsHolder = GameObject.Find("Analytics_Holder").GetComponent<Analytics_Holder>();
		analyticsHolder.SendAnalyticsView("Singleplayer Game");
        // Side 2 gets the alliance background; any other value gets the horde one.
        if (achievementManager.side == 2)
        {
            background.sprite = alliance;
        }
        else
        {
            background.sprite = horde;
        }
        loadingScreens.gameActive = true;
        round = 1;
        // Seeds the round in myData so that the delayed InitGame reads round 1.
        myData[46] = (byte)round;
        score.SingleplayerScore();
        StartCoroutine(AwakeWait());
    }

    IEnumerator AwakeWait()
    {        
        yield return new WaitForSeconds(1.5f);
        InitGame(); 
        loadingScreens.LoadingscreenEnd();
    }

    void Update()
    {
        // Escape leaves for the menu at once, skipping the end screen and the leaderboard update,
        // unless a loading screen is showing.
        if (!loadingScreens.isLoading && Input.GetKeyDown(KeyCode.Escape))
        {
            RoundEnded();
            return;
        }
        //TIMER CONDITIONS
        if (!timerOver)
        {
            timer -= Time.deltaTime;
            timerSlider.value = timer;
            if (timer >= -0.9f)
            {
                // Ceil shows 15 for 14.2 seconds left and 1 for 0.3 seconds; once the timer has
                // fallen to -0.9 or below, the label is fixed at 0.
                timerText.text = Mathf.Ceil(timer).ToString();
            }
            else
            {
                timerText.text = "0";
            }
            
            // A timeout counts as a wrong answer. timerOver is set first, so FalseAnswerAni does
            // not blink a button left over from an earlier click, and does not use buttonAnim
            // before any click.
            if (timer <= 0)
            {
                timerOver = true;
                StartCoroutine(FalseAnswerAni());
            }
        }
    }

    public void InitGame()
    {
        Debug.Log("InitGame");
        TimerSwitch();
        round = myData[46];
        Debug.Log("ROUND: " + round);
        // Loads the question set for this round, e.g. questions2 for round 2.
        questionCollection = QuestionContainer.LoadXmlFromFile("questions" + round);
        currentQuestion = 0;
        // Runs again now that round has been read from myData[46], so the timer length and the
        // round label match the new round; the first call is overwritten.
        TimerSwitch();
        newRound();
        // Must follow newRound, because it reads the bytes that newRound has just written.
        deserializeByteArray();
        nextQuestion();
    }

    /// <summary>
    /// Draws five distinct question indices by shuffling all indices 0..n-1 and taking the first
    /// five; the collection needs at least five questions or the copy loop runs past the array.
    /// </summary>
    public void newRound()
    {
        Debug.Log ("newRound");
        int[] allQuestions = new int[questionCollection.Questions.Length];
        for (int i = 0; i < allQuestions.Length; i++)
        {
            allQuestions[i] = i;
        }
        allQuestions = RandomizeArray(allQuestions);

        int[] chosenQuestions = new int[5];
        for (int i = 0; i < chosenQuestions.Length; i++)
        {
            chosenQuestions[i] = allQuestions[i];
            Debug.Log("Questions nr: " + allQuestions[i]);
        }
        initializeData(chosenQuestions);
    }

    public void nextQuestion()
    {        
        // The label shows 1-based numbers, e.g. currentQuestion 2 gives Frage: 3 / 5.
        questionNrText.text = "Frage: " + (currentQuestion + 1) + " / 5";

        // myData[45] keeps the highest question index reached; the score is written to myData[47]
        // only when that record rises.
        if(currentQuestion > myData[45])
        {
            myData[45] = (byte)currentQuestion;
            SaveScore(score.playerScore1);
        }
        questionText.text = questions [currentQuestion].Question;
        answerOneText.text = questions [currentQuestion].answerArnd;
        answerTwoText.text = questions [currentQuestion].answerBrnd;
        answerThreeText.text = questions [currentQuestion].answerCrnd;
        answerFourText.text = questions [currentQuestion].answerDrnd;
        // Resets the timer and fades the panel in; answering is enabled only after that coroutine
        // finishes.
        StartCoroutine(PlaceholderWait());
    }

    /// <summary>
    /// Shuffles in place by swapping each position with a random one anywhere in the array
    /// (Random.Range excludes the upper bound), and returns the same array.
    /// </summary>
    public static int[] RandomizeArray(int[] array)
    {
        if (verbose == true)
        {
            Debug.Log("MultiplayerMenu.RandomizeArray");
        }

        for (int i = 0; i < array.Length; i++)
        {
            int k = UnityEngine.Random.Range(0, array.Length);
            int s = array[i];
            array[i] = array[k];
            array[k] = s;

        }
        return array;
    }

    /// <summary>
    /// Packs the round into myData as five 9-byte records at bytes 0 to 44: the question index,
    /// four answer indices in display order, then the two minigame positions, each stored as a high
    /// and a low byte in base 128.
    /// </summary>
    void initializeData(int[] chosenQuestions)
    {
        if (verbose == true)
        {
            Debug.Log("MultiplayerMenu.initializeData");
        }

        int index = 0;
        for (int i = 0; i < chosenQuestions.Length; i++)
        {
            myData[index] = (byte)chosenQuestions[i];
            index++;

            int[] rndn = new int[4];
            for (int j = 0; j < rndn.Length; j++)
            {
                rndn[j] = j;
            }

            rndn = RandomizeArray(rndn);
            for (int j = 0; j < rndn.Length; j++)
            {
                myData[index] = (byte)rndn[j];
                index++;
            }

            // The first position is drawn from 459 to 764; e.g. 600 is stored as 4 and 88, since 4
            // * 128 + 88 = 600.
            int firstRnd = UnityEngine.Random.Range(459, 765);
            myData[index] = (byte)(firstRnd / 128);
            index++;
            myData[index] = (byte)(firstRnd - myData[index - 1] * 128);
            index++;           

            // The second position is drawn from 0 to 305, so it always lies below the first.
            int secondRnd = UnityEngine.Random.Range(0, 306);

            myData[index] = (byte)(secondRnd / 128);
            index++;
            myData[index] = (byte)(secondRnd - myData[index - 1] * 128);
            index++;
        }

    }

    /// <summary>
    /// Reverses initializeData: for each record it takes the question, reorders its answers by the
    /// four stored indices, and rebuilds both positions as high * 128 + low.
    /// </summary>
    public void deserializeByteArray()
    {
        if (verbose == true)
        {
            Debug.Log("MultiplayerMenu.deserializeByteArray");
        }

        int index = 0;
        roundQuestions = new int[questions.Length];

        for (int i = 0; i < questions.Length; i++)
        {

            questions[i] = questionCollection.Questions[myData[index]];

            // Keeps the collection index so the answer checks can find the unshuffled question.
            roundQuestions [i] = myData [index];

            index++;

            string[] Answers = new string[4];
            for (int j = 0; j < Answers.Length; j++)
            {
                // Answer slot j gets the answer whose original index is stored in this byte; e.g.
                // the stored order 2,0,3,1 puts original answer 2 first.
                Answers[j] = questions[i].getAnswers()[myData[index]];
                index++;
            }
            for (int j = 0; j < Answers.Length; j++)
            {
                questions[i].setAnswers(Answers);
            }

            //DESERIALIZE EGG POSITION
            Position positionData = new Position();
            // Combines two bytes, e.g. 4 and 88 give 600.
            positionData.positionA = myData[index] * 128 + myData[index + 1];
            index++;
            index++;
            positionData.positionB = myData[index] * 128 + myData[index + 1];
            index++;
            index++;

            positions[i] = positionData;
        }
    }

    /// <summary>
    /// Shows the game-over screen and counts the game. When the player is signed in to Google Play,
    /// it updates the leaderboard for scores of 2 or more and grants a free ranked game for every
    /// third game. It returns to the menu after ten seconds.
    /// </summary>
    public IEnumerator RoundEndedAni()
    {
        Debug.Log("INSIDE ROUNDENDEDANI");
		endScreenHeadline.text = "Spiel vorbei!\nPunkte: " + score.playerScore1;
		endScreenText.text = "Wenn du eingeloggt bist, erhälst du Ranked PvP Freispiele und erhöhst deinen Highscore!";
		inApp.gamesPlayed++;
        Debug.Log("GAMESPLAYED: " + inApp.gamesPlayed);
        if (GooglePlayConnection.Instance.IsConnected)
        {
            if (score.playerScore1 >= 2)
            {
                leaderboard.OnUpdateLeaderboards(1);
            }
            // Example: gamesPlayed goes from 1 to 2, is saved, and the text asks for one more
            // game; going from 2 to 3 takes the else branch.
            if (inApp.gamesPlayed < 3)
            {
                inApp.SaveSinglePlayerGamesPlayed();
                endScreenText.text = "spiele noch " + (3 - inApp.gamesPlayed) + " Spiele, für ein Ranked PvP Freispiel";
                if ((3 - inApp.gamesPlayed) == 1)
                {
                    endScreenText.text = "spiele noch 1 Spiel, für ein Ranked PvP Freispiel";
                }
            }
            else
            {
                // Takes three games off the count and grants one multiplayer game, so after
                // exactly three games the count starts again from 0.
                inApp.gamesPlayed -= 3;
                inApp.MultiplayerGamesIncrease(1);
                Debug.Log("3 Games played\nGAMESPLAYED: " + inApp.gamesPlayed);
                endScreenText.text = "Glückwunsch, du hast 1 Ranked PvP Freispiel erhalten!";
            }
        }
        // Waits for the button blink to finish, then fades out the question panel that is still
        // visible.
        if (qUIactive == true)
        {
            yield return new WaitForSeconds(buttonBlinkClip.length);
            qUiAnim.SetTrigger("fadeout");
        }
        // Hides the minigame UI before the end screen appears.
        goalkeeper.goalkeeperUI.alpha = 0;
        yield return new WaitForSeconds(qUiClip.length);
        endScreenAnim.SetTrigger("endscreenstart");

        GameObject.Find("InAppPurchase").GetComponent<Achievement_Manager>().UnlockAchievement(GameObject.Find("InAppPurchase").GetComponent<Achievement_Manager>().singleplayer);
        
        yield return new WaitForSeconds(10);        
        endScreenAnim.SetTrigger("endscreenend");
        yield return new WaitForSeconds(0.5f);
        RoundEnded();
    }

    public void RoundEnded()
    {
        Debug.Log("round has ended");
        // Leaves the scene through the loading screen; Escape in Update uses the same path.
        loadingScreens.SingleplayerToMenu();
    }

    //CHECK ANSWER BUTTONS
    public void checkAnswerA()
    {
        // Remembered so that the result coroutine blinks the button that was clicked.
        buttonAnim = animButtonOne;
        if (verbose == true)
        {
            Debug.Log("MultiplayerMenu.checkAnswerA");
        }

        // Each check compares the text on its own button with answerA of the unshuffled question,
        // so answerA is treated as the correct answer whichever button shows it.
        if (questions [currentQuestion].answerArnd == questionCollection.Questions[roundQuestions[currentQuestion]].answerA) {
            Debug.Log ("correct!");
            StartCoroutine(CorrectAnswerAni());
        } else {
            Debug.Log ("false Answer!");
            StartCoroutine(FalseAnswerAni());
        }
    }

    public void checkAnswerB()
    {
        buttonAnim = animButtonTwo;
        if (verbose == true)
        {
            Debug.Log("MultiplayerMenu.checkAnswerB");
        }

        if (questions [currentQuestion].answerBrnd == questionCollection.Questions[roundQuestions[currentQuestion]].answerA) {
            Debug.Log ("correct!");
            StartCoroutine(CorrectAnswerAni());
        } else {
            Debug.Log ("false Answer!");
            StartCoroutine(FalseAnswerAni());
        }
    }

    public void checkAnswerC()
    {
        buttonAnim = animButtonThree;
        if (verbose == true)
        {
            Debug.Log("MultiplayerMenu.checkAnswerC");
        }

        if (questions [currentQuestion].answerCrnd == questionCollection.Questions[roundQuestions[currentQuestion]].answerA) {
            Debug.Log ("correct!");
            StartCoroutine(CorrectAnswerAni());
        } else {
            Debug.Log ("false Answer!");
            StartCoroutine(FalseAnswerAni());
        }
    }

    public void checkAnswerD()
    {
        buttonAnim = animButtonFour;
        if (verbose == true)
        {
            Debug.Log("MultiplayerMenu.checkAnswerD");
        }

        if (questions [currentQuestion].answerDrnd == questionCollection.Questions[roundQuestions[currentQuestion]].answerA) {
            Debug.Log ("correct!");
            StartCoroutine(CorrectAnswerAni());
        } else {
            Debug.Log ("false Answer!");
            StartCoroutine(FalseAnswerAni());
        }
    }

    /// <summary>
    /// Handles a wrong answer or a timeout: locks the buttons, waits for the blink, then shows the
    /// next question or ends the round.
    /// </summary>
    IEnumerator FalseAnswerAni()
    {
        audioSource.clip = wrongSound;
        audioSource.Play();
        // Only a clicked wrong answer blinks its button; on a timeout, Update has already set
        // timerOver.
        if (!timerOver)
        {
            buttonAnim.SetTrigger("false");
        }
        timerOver = true;
        // Locks the buttons so that a second answer cannot start another coroutine.
        questionUI.interactable = false;
        yield return new WaitForSeconds(buttonBlinkClip.length);
        currentQuestion++;
        if (currentQuestion < questions.Length)
        {
            qUiAnim.SetTrigger("fadeout");
            yield return new WaitForSeconds(1f);
            nextQuestion();
        }
        else
        {
            // The panel is not faded out on this path, so the round-end coroutines fade it.
            qUIactive = true;
            if (round == 3)
            {
                Debug.Log("GAME OVER");
                StartCoroutine(RoundEndedAni());
            }
            else
            {
                // Stores the next round for NewRoundAni and InitGame to read.
                myData[46] = (byte)(round + 1);
                StartCoroutine(NewRoundAni());
            }


        }
    }

    /// <summary>
    /// A correct answer locks the buttons, fades out the panel and starts the minigame, which then
    /// advances currentQuestion and the round.
    /// </summary>
    IEnumerator CorrectAnswerAni()
    {
        audioSource.clip = correctSound;
        audioSource.Play();
        buttonAnim.SetTrigger("correct");
        timerOver = true;              
        questionUI.interactable = false;
        yield return new WaitForSeconds(buttonBlinkClip.length);
        qUiAnim.SetTrigger("fadeout");
        yield return new WaitForSeconds(1f);
        goalkeeper.GoalkeeperStart();        
    }

    public void SaveScore(int scoreToSave)
    {
        // Writes the score into myData next to the progress byte at index 45.
        myData[47] = (byte)scoreToSave;
    }

    // RESET TIMER
    public void TimerSwitch()
    {
        // Later rounds give less time: 15, 12.5 and 10 seconds for rounds 1 to 3, and 15 for any
        // other value.
        switch (round)
        {
            case 3:
                timerReset = 10f;
                break;
            case 2:
                timerReset = 12.5f;
                break;
            case 1:
                timerReset = 15f;
                break;
            default:
                timerReset = 15f;
                break;
        }
        timer = timerReset;
        timerSlider.maxValue = timer;
        roundNrText.text = "Runde: " + round + " / 3";
    }

    IEnumerator PlaceholderWait()
    {
        // Shows the full time at once while the panel is still hidden; the countdown stays stopped
        // until timerOver is cleared below.
        timer = timerReset; //STARTING TIMER
        timerSlider.value = timer;
        timerText.text = Mathf.Ceil(timer).ToString();
        yield return new WaitForSeconds(1f); //Wait until QUI is inactive
        qUiAnim.SetTrigger("fadein");        
        // The buttons and the countdown start only after the fade-in clip plus half a second.
        yield return new WaitForSeconds(qUiClip.length + 0.5f);
        questionUI.interactable = true;
        timerOver = false;
    }

    /// <summary>
    /// Shows a three-second countdown between rounds, using the new round read from myData[46],
    /// then sets up the next round through InitGame.
    /// </summary>
    public IEnumerator NewRoundAni() {
        if (qUIactive == true) {
            qUIactive = false;
            yield return new WaitForSeconds (buttonBlinkClip.length);
            qUiAnim.SetTrigger ("fadeout");
        }
        goalkeeper.goalkeeperUI.alpha = 0;
        yield return new WaitForSeconds(qUiClip.length);
        int seconds = 3;
        round = myData[46];
        // round already holds the new number, e.g. 2, so the round just finished is shown as round
        // - 1.
        endScreenHeadline.text = "Runde " + (round - 1) + " vorbei!";
        endScreenText.text = "Runde " + round + " startet in: " + seconds;
        endScreenAnim.SetTrigger ("endscreenstart");
        yield return new WaitForSeconds(1f);
        --seconds;
        endScreenText.text = "Runde " + round + " startet in: " + seconds;
        yield return new WaitForSeconds(1f);
        --seconds;
        endScreenText.text = "Runde " + round + " startet in: " + seconds;
        yield return new WaitForSeconds(1f);
        endScreenAnim.SetTrigger ("endscreenend");
        yield return new WaitForSeconds(0.3f);
        InitGame();
    }  

    void OnDestroy()
    {
        loadingScreens.gameActive = false;
    }

    // SAVE TIME IF MINIMIZED
    void OnApplicationPause(bool isPause)
    {
        if (isPause)
        {
            // Records when the app went to the background.
            timeMinimize = DateTime.Now;
            Debug.Log("timeMinimize: " + timeMinimize);
            Debug.Log("TIMER: " + timer);
        }
        else
        {
            // On resume, the time spent away is taken off the countdown, e.g. 8 seconds left and 5
            // seconds away leaves 3; if the result is negative while the countdown runs, the next
            // Update triggers the timeout.
            minimizedTime = (DateTime.Now - timeMinimize).TotalSeconds;            
            timer = timer - (float)minimizedTime;
            Debug.Log("minimizedTime: " + minimizedTime);
            Debug.Log("TIMER: " + timer);
        }
    }
}
