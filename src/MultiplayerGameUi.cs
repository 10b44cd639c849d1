using UnityEngine;
using System.Collections;
using System;
using SA.Android.App;
using SA.Common.Models;
using SA.Common.Pattern;
using System.Collections.Generic;
  
using UnityEngine.UI;


/** This is the Multiplayer GAME PAGE, it cotains the main game function as well,
 *  mutliplayer data get saved and the match will be updated and saved 
 *  to Google Servers, additionally we pass on Data to MPGoalkeeper to be used
 *  to react on the followup question data saved.
 *  **/

public class MultiplayerGameUi : MonoBehaviour {

	private Analytics_Holder analyticsHolder;
	private static bool verbose = true;

	public GP_TBM_Match myMatch;

	public int round;

	public AudioClip correctSound, wrongSound;
	public AudioSource audioSource;

	public Animator animButtonOne;
	public Animator animButtonTwo;
	public Animator animButtonThree;
	public Animator animButtonFour;
	private Animator buttonAnim;

	public Animator qUiAnim;

	public Animator endScreenAnim;

	public AnimationClip buttonBlinkClip;
	public AnimationClip qUiClip;


	//Question UI
	public Text questionText;
	public Text answerOneText;
	public Text answerTwoText;
	public Text answerThreeText;
	public Text answerFourText; 
	public Text roundNrText;
	public Text questionNrText;

	//EndScreenUI
	public Text endScreenText;
	public Text endScreenHeadline;
	public CanvasGroup endScreen;
	public CanvasGroup questionUI;

	public QuestionContainer questionCollection;

	public MPgoalkeeper goalkeeper;

	public Score score;
	public DisplayName displayName;
	public Leaderboard_Handler leaderboard;

	private Achievement_Manager achievementManager;

    private InAppPurchase_Manager inApp;

	private bool qUIactive, isConnected = true;
	private bool wasDisconnected;

	bool mmozoneGame, mmozonePlayer;

	private byte[] myData = new byte[51];
	public Questions[] questions = new Questions[5];
	public Position[] positions = new Position[5];
	GP_ParticipantResult[] gameResults = new GP_ParticipantResult[2];

	bool ranked;

	//Timer
	public Slider timerSlider;

	float timer;
	bool timerOver = true;
	float timerReset;
	public Text timerText;

	DateTime timeMinimize;
	double minimizedTime;

	public Image background;
	public Sprite alliance;
	public Sprite horde;

    

    //initialize MultiplayerMenu Object
    public MultiplayerMenu mpm;
	public Loadingscreens loadingScreens;

	private List<int> rndQuestions;
	private List<string> Answers;

	//current Question for each Player
	public int currentQuestion;
	//Questions for the current Roundnumber
	private int[] roundQuestions;
	

	

	private string nextParticipantId;


	bool isSecond;

	static int version = 5;

    private void Awake()
	{
        mpm = GameObject.Find("GameManager").GetComponent<MultiplayerMenu>();
		loadingScreens = GameObject.Find ("LoadingScreenCanvas").GetComponent<Loadingscreens> ();
		analyticsHolder = GameObject.Find ("Analytics_Holder").GetComponent<Analytics_Holder> ();
		achievementManager = GameObject.Find ("InAppPurchase").GetComponent<Achievement_Manager> ();
        inApp = GameObject.Find("InAppPurchase").GetComponent<InAppPurchase_Manager>();
     


        if (achievementManager.side == 2) {
			background.sprite = alliance;
		} else {
			background.sprite = horde;
		}

		mpm.loadingScreens.gameActive = true;

        //throws data from the mpm GameManager to myMatch

        myMatch = mpm.myMatch;

     

		// Byte 46 holds the round number, so each round's questions come from their own file
		// ("questions1", "questions2", ...). Both players pick the file from the same byte, which
		// keeps the stored question indexes pointing at the same collection. An empty match (the
		// first player's opening turn) falls back to round 1.
		if (myMatch.Data.Length > 46) {
			questionCollection = QuestionContainer.LoadXmlFromFile ("questions" + myMatch.Data [46]);
			Debug.Log ("LEVEL " + myMatch.Data [46]);
		} 
		else
			questionCollection = QuestionContainer.LoadXmlFromFile ("questions1");

		displayName.DisplayNames (myMatch);



        InitGame();


		mpm.loadingScreens.LoadingscreenEnd ();

      
    }



    void Start() {

		analyticsHolder.SendAnalyticsView ("Multiplayer Game");

		//EVENT SUBSCRIPTION: GooglePlayTBM.ActionMatchTurnFinished calls its subscriber back,
		//the subscriber here is MultiplayerGameUi.ActionMatchUpdated
		GooglePlayTBM.ActionMatchTurnFinished += ActionMatchUpdated;

		foreach(GP_Participant p in myMatch.Participants)
		{
			// These three display names are compared literally. Facing one of them unlocks an
			// achievement and sets mmozoneGame; being one of them sets mmozonePlayer, which
			// GameEndedP2 reads when the local player loses.
			if (p.DisplayName == ("PlayerOne123") || p.DisplayName == ("PlayerTwo456") || p.DisplayName == ("PlayerThree789"))
			{
				if (p.DisplayName != GooglePlayManager.Instance.player.name) {
					mmozoneGame = true;
					GameObject.Find ("InAppPurchase").GetComponent<Achievement_Manager> ().UnlockAchievement 
					(GameObject.Find ("InAppPurchase").GetComponent<Achievement_Manager> ().duellant);
				} else
					mmozonePlayer = true;
			}

				
		}
			
	}

	void Update() {

		

		// Back during a question forfeits it: the index is advanced, saved to byte 45 and sent,
		// then the scene is left. The match resumes from the next question when reopened. On the
		// last question the normal end-of-round turn is played instead.
		if(!loadingScreens.isLoading && Input.GetKeyDown(KeyCode.Escape)) {
			
			if (endScreen.alpha >0 ) {
				RoundEnded ();
				return;
			} else {
				currentQuestion++;
				if (currentQuestion < questions.Length) {
					
					myData [45] = (byte) currentQuestion;
					SaveScore (score.playerScore1);
					GooglePlayTBM.Instance.TakeTrun (myMatch.Id, myData, myMatch.PendingParticipantId, new GP_ParticipantResult[0]);
					RoundEnded ();
				}
				else
				{
					qUIactive = true;
					timerOver = true;
					playTurn ();
				}
			}

		}

		if (!timerOver) {

			timer -= Time.deltaTime;
			timerSlider.value = timer;

			// After a long pause the timer can be far below zero (see OnApplicationPause); the
			// display is then held at "0".
			if (timer >= -0.9f)
				timerText.text = Mathf.Ceil (timer).ToString ();
			else
				timerText.text = "0";
			
			// Running out of time counts as a wrong answer. timerOver stops this branch from
			// firing again on later frames.
			if (timer <= 0) {
				
				timerOver = true;

				StartCoroutine (FalseAnswerAni ());

			}
		}


	}



	/** Function that is first called after MainMenu scene to setup game procedures, 
	 *  load player data, send data to partners and update the match.
	 * **/  
    public void InitGame()
    {

		Debug.Log("Match Status: " + myMatch.Status);
		Debug.Log("Turn Status: " + myMatch.TurnStatus);

		if (myMatch.TurnStatus == GP_TBM_MatchTurnStatus.MyTurn)
		{

			//First we save which participant started a match, so we identify isSecond
			if(myMatch.CreatorId == myMatch.PendingParticipantId)
			{
				isSecond = false;
				Debug.Log("player 1...isSecond false");
			}
			else
			{
				isSecond = true;
				Debug.Log("player 2...isSecond true");
			}

			//Only after myData[45-48] would be set we are in a running round
			//data IndexOutOfRangeException
			if (myMatch.Data.Length != 0)
			{
				//All data that Player loaded and saved get safed in myData array while rounds get sended
				myData = myMatch.Data;

				//round data, round number and scores occupy the first 49 bytes
				if (myData.Length < 49) {
					Debug.Log ("match data too short: " + myData.Length);
					RoundEnded ();
					return;
				}

				try {
					Debug.Log ("mydata version: " + myData [49]);
					// The partner's data carries a newer format version. One multiplayer game is
					// credited back and the match is not played.
					if (myData [49] > version) {
                        GameObject.Find("InAppPurchase").GetComponent<InAppPurchase_Manager>().MultiplayerGamesIncrease(1);
                        StartCoroutine (NewVersionAvailable ());
						return;
					}
				} catch (IndexOutOfRangeException) {
					Debug.Log ("catched an exception, the other player has an older Version.");
				}

				try {
					Debug.Log ("try ranked");
					// Data without byte 50 is treated as ranked.
					if (myData [50] == 1)
						ranked = true;
					else
						ranked = false;
				} catch (IndexOutOfRangeException) {
					Debug.Log ("catched ranked" );
					ranked = true;
				}

				if (myMatch.Status == GP_TBM_MatchStatus.Complete)
				{
					GameEndedP1 ();
					return;
				}
				else 
				{
				
					//When p2 takes his first turn
					if (isSecond == false) 
				
					{
						//player one gets his match data 
                        score.playerScore1 = myData[47];
						score.playerScore2 = myData[48]; 
					} 

					//Player two gets his match data;
					else if (isSecond == true) 
					{
						isSecond = true;
                        score.playerScore1 = myData[48];
						score.playerScore2 = myData[47];
					}


					//Rounds are sent by p1 and passed on to p1 already containing the run round number
					round = myData[46]; 

					currentQuestion = myData[45];
					// Byte 45 is either 0..4 (the next question of a round in progress) or 10 (the
					// round just finished). Anything else cannot be shown.
					if (currentQuestion >= questions.Length && currentQuestion != 10) {
						Debug.Log ("invalid question number: " + currentQuestion);
						RoundEnded ();
						return;
					}
					// Needs round already read from byte 46, because the time limit depends on it.
					TimerSwitch ();

				
					//Special case for a finishing match, because the next turn initialize a new round
					if (currentQuestion == 10 && isSecond == false)
					{
						currentQuestion = 0;
						myData [45] = (byte) currentQuestion;
						
						Debug.Log("Neue Runde: "+round);
						Debug.Log("currentQuestion: "+currentQuestion);
						//initialize a new round
						newRound();

						//display all questions for the round
						deserializeByteArray();


						//start multiplayer match (display the first question)
						nextQuestion ();
					} 

					//2nd special case when p2 takes his first turn after p1
					else if (currentQuestion != 10 || (currentQuestion == 10 && isSecond == true))
					{
						//if a player starts a round after a finished round, set him back to 0
						if (currentQuestion == 10)
						{
							currentQuestion = 0;
							myData [45] = (byte) currentQuestion;
						}
						//debugging purposes
						Debug.Log("alte Runde: "+round + "currentQuestion: "+currentQuestion);                   

						if (!HasValidRoundData ()) {
							Debug.Log ("invalid round data");
							RoundEnded ();
							return;
						}

						//display all questions for the current round
						deserializeByteArray ();

						//start multiplayer match (display the first question)
						nextQuestion ();
					} 
				}

			} 

			//empty byte array means that p1 is initializing his match
			else {
				
				//set data that is passed on to p2
				currentQuestion = 0;
				round = 1;
				myData [46] = (byte) round;
				myData [49] = (byte) version;
                if (mpm.ranked) {
                    ranked = true;
                    myData[50] = 1;
                }
				else {
					ranked = false;
					myData [50] = 0;
				}

				//get timer values
				TimerSwitch ();

			
			
				//create random questions for the match
				newRound ();

				//display all questions fot the round
				deserializeByteArray ();

				//start multiplayer match (display the first question)
				nextQuestion ();
			
			}

			//Score on top of the screen
			if (isSecond == false)
				score.ShowScore(displayName.playerName1, displayName.playerName2);
			else if (isSecond == true)
				score.ShowScore(displayName.playerName2, displayName.playerName1);

		}
    }

    /** Function to start a new round by randomizing the arrays [0-i]
     * **/
    public void newRound()
	{
		if (verbose)
		{
			Debug.Log ("MultiplayerMenu.newRound");
		}

		//create an random array between 0 and the count of all questions -1
		int[] allQuestions = new int[questionCollection.Questions.Length];

		for (int i = 0; i < allQuestions.Length; i++) {
			allQuestions [i] = i;
		}
		allQuestions = RandomizeArray (allQuestions);

		//create a second array for 5 random chosen questions out of the ones generated above
		int[] chosenQuestions = new int[5];

		for (int i = 0; i < chosenQuestions.Length;i++)
		{
			chosenQuestions[i] = allQuestions [i];
		}

		//Put this random data in the byte array mydata to be player 2 for statistic
		initializeData (chosenQuestions);
		// Sends the fresh round data right away under the current pending participant, so the
		// round is stored on the server before the first answer.
		GooglePlayTBM.Instance.TakeTrun(myMatch.Id, myData, myMatch.PendingParticipantId, new GP_ParticipantResult[0]);

	}

	/** Function to start the next question by loading the data of the question
	 *  printing it on the right place and api-call the current match to be 
	 *  updated with the current question increment
	 * **/
    public void nextQuestion(){

		Debug.Log("next question ");
		questionNrText.text = "Frage: " + (currentQuestion + 1) + " / 5";

		//Save the next Question and send it to be Player one
		if (currentQuestion > myData [45]) {
			isConnected = false;
			myData [45] = (byte) currentQuestion;
			SaveScore (score.playerScore1);
			GooglePlayTBM.Instance.TakeTrun (myMatch.Id, myData, myMatch.PendingParticipantId, new GP_ParticipantResult[0]);
			Debug.Log ("TAKE TURN SHOULD BE FIRED");
		}

		if (isConnected) {
			Debug.Log ("isconnected true");
			questionText.text = questions [currentQuestion].Question;
			answerOneText.text = questions [currentQuestion].answerArnd;
			answerTwoText.text = questions [currentQuestion].answerBrnd;
			answerThreeText.text = questions [currentQuestion].answerCrnd;
			answerFourText.text = questions [currentQuestion].answerDrnd;

			StartCoroutine (PlaceholderWait ());

		} else {
			
		}

	}

	/** Function to shuffle the given array in place and return it
	 * **/
	public static int[] RandomizeArray(int[] array){
		if (verbose)
		{
			Debug.Log ("MultiplayerMenu.RandomizeArray");
		}

		for(int i = 0; i < array.Length; i++)
		{
			// Swaps each slot with a random slot from the whole array. The array is changed in
			// place, and the same reference is returned.
			int r = UnityEngine.Random.Range(0, array.Length);

			int temp = array[i];
			array[i] = array[r];
			array[r] = temp;
		}
		return array;
	}

	/** Function to initialize sentdata in a easily sorted bytearray.
	 *  params chosenQuestions for the actual choosen Question
	 *  Deserializing is providing all its storage for only 0-5 values 
	 *  per index
	 * **/
	//Hacky way to store all the useful data in bytes
	private void initializeData(int[] chosenQuestions)
	{
		if (verbose)
		{
			Debug.Log ("MultiplayerMenu.initializeData");
		}

		// Each question takes 9 bytes: question index, 4 answer-order bytes, 2 bytes for
		// positionA, 2 bytes for positionB. Five questions fill bytes 0..44, which is why byte 45
		// is the first non-question byte.
		int bytearrayindex = 0;

		//Ab hear werden alle Fragen/Antworten/Position in ein übergebenes Byte-Array gespeichert
		//Hier werden die Daten für die Fragen, Antworten gespeichert
		for (int i=0; i<chosenQuestions.Length; i++)
		{
			//Frage speichern
			myData [bytearrayindex] = (byte)chosenQuestions [i];

			//Den Antworten wird ein zufälliger Positionswert zugewiesen.
			int[] allanswers = new int[4];
			for (int j = 0; j<allanswers.Length;j++)
			{
				allanswers [j] = j;
			}
			allanswers = RandomizeArray (allanswers);

			bytearrayindex++;

			//Antworten speichern
			for (int j = 0; j < allanswers.Length;j++)
			{
				myData [bytearrayindex] = (byte) allanswers [j];

				bytearrayindex++;
			}

			//Hier werden die Daten für die Positionen gespeichert
			//positionValue1

			//Speicherung von 2 die durch zwei geteilt wieder, 
			//die errechnete Position (3*128+17) ergeben kann
			int value = UnityEngine.Random.Range (459, 765);

			myData [bytearrayindex] = (byte) (value/128);
			bytearrayindex++;
			myData [bytearrayindex] = (byte)(value - myData [bytearrayindex-1] * 128);
			bytearrayindex++;


			//Speicherung von 2 die durch zwei geteilt wieder, 
			//die errechnete Position (3*128+17) ergeben kann
			value = UnityEngine.Random.Range (0, 306);

			myData [bytearrayindex] = (byte)(value/128);
			bytearrayindex++;
			myData [bytearrayindex] = (byte)(value - myData [bytearrayindex-1] * 128);
			bytearrayindex++;
		}
	}

	/** Function to check that the question and answer indexes in myData
	 *  lie within the loaded question collection
	 * **/
	private bool HasValidRoundData()
	{
		for (int i = 0; i < questions.Length; i++)
		{
			// Uses the same 9-byte stride as initializeData. Rejects question indexes outside the
			// loaded collection and answer-order bytes outside 0..3 before deserializeByteArray
			// indexes with them.
			int offset = i * 9;
			if (myData [offset] >= questionCollection.Questions.Length)
				return false;
			for (int j = 1; j <= 4; j++)
			{
				if (myData [offset + j] >= 4)
					return false;
			}
		}
		return true;
	}

	/** Function to load the formerly saved bytes in the the byte array
	 *  params mydata to extract the value from the array
	 *  Deserializing is providing all its storage for only 0-5 values 
	 *  per index
	 * **/
	//Hacky way to store read the useful data from bytes
	public void deserializeByteArray()
	{
		if (verbose)
		{
			Debug.Log ("MultiplayerMenu.deserializeByteArray");
		}

		int bytearrayindex = 0;

		//Hier werden die Daten für die Fragen, Antworten gespeichert
		//Zum Lesen der Daten wird der index an die Stelle verschoben von der das speichern in initializeData abgeschlossen wurde.

		//First the roundquestions array is initialized
		roundQuestions = new int[questions.Length];

		for (int i=0; i<questions.Length; i++)
		{
			//Frage einlesen
			questions[i] = questionCollection.Questions[myData[bytearrayindex]];

			// The original index is kept so the checkAnswer methods can look up the unshuffled
			// question.
			roundQuestions [i] = myData [bytearrayindex];
			bytearrayindex++;

			//Hier werden die Antworten gespeichert
			String[] randomanswers = new string[4];

			//die Antworten haben eine Zuordnung (0-3) indem sie vom Game-Host auf dem Array positioniert worden sind
			//Hier wird für das lesen der Antworten die zufallsbestimmte Position ausgelesen
			for (int j = 0; j < randomanswers.Length;j++)
			{
				// Answer slot j shows the answer at the stored order byte. Both players read the
				// same order bytes, so both see the same layout.
				randomanswers [j] = questions [i].getAnswers () [myData [bytearrayindex]];

				bytearrayindex++;
			}

			//die gelesenen Antworten werden in nur den Speicher einer neuen Frage gelegt (welja eigentlich schon die alte dieser ist)
			for (int j = 0; j < randomanswers.Length;j++)
			{
				questions [i].setAnswers(randomanswers);
			}


			Position pos = new Position ();

			//Auslesen von 2 die durch zwei geteilt wieder, 
			//die errechnete Position (3*128+17) ergeben haben
			pos.positionA = myData[bytearrayindex] * 128 + myData[bytearrayindex+1];

			bytearrayindex++;
			bytearrayindex++;

			//Auslesen von 2 die durch zwei geteilt wieder, 
			//die errechnete Position (3*128+17) ergeben haben
			pos.positionB = myData[bytearrayindex] * 128 + myData[bytearrayindex+1];

			bytearrayindex++;
			bytearrayindex++;

			positions[i] = pos;
		}
	}

	//Hier wird der Match überschrieben!!!
	/** Function to load connecting to new players and overwrite current match 
	 *  with new data 
	 * **/
	public void playTurn()
	{
		Debug.Log ("inside play turn");

		// With open auto-match slots, an empty participant id is passed instead of p_1/p_2.
		if (myMatch.AvailableAutoMatchSlots == 0)
		{

			if (myMatch.PendingParticipantId == "p_1") 
			{
				nextParticipantId = "p_2";
			}
			else if (myMatch.PendingParticipantId == "p_2") 
			{
				nextParticipantId = "p_1";
			}
		}
		else
		{

			nextParticipantId = string.Empty;
		}


		//auf byte array speichern score
		SaveScore(score.playerScore1);

		//Logic to start a new Round until 3 rounds are played
		if (round < 3 || (round == 3 && (isSecond == false)))
		{
			if (myMatch.TurnStatus == GP_TBM_MatchTurnStatus.MyTurn) 
			{
				//logic is below inside taketurn an send current byte array back to next participant to continue
				currentQuestion = 10;
				myData [45] = (byte) currentQuestion;
				if (isSecond == true) 
				{
					round++;
					myData [46] = (byte) round;
				}
				GooglePlayTBM.Instance.TakeTrun(myMatch.Id, myData, nextParticipantId, new GP_ParticipantResult[0]);

			}
			StartCoroutine(RoundEndedAni());
		} 

		else if (round == 3  && isSecond == true)
		{
			StartCoroutine(GameEndedP2Ani());
		}
	}

	/** Function to load the logic of how a game is finished on p1
	 *  and is no longer in next round, but in resultscreen
	 * **/
	public IEnumerator RoundEndedAni()
	{
		Debug.Log ("INSIDE ROUNDENDEDANI");
		if (qUIactive) {
			// The button blink is waited out only when the question UI was active at the end of
			// the round.
			yield return new WaitForSeconds (buttonBlinkClip.length);
		
			qUiAnim.SetTrigger ("fadeout");

		}
		goalkeeper.goalkeeperUI.alpha = 0;

		yield return new WaitForSeconds (qUiClip.length);

		endScreenHeadline.text = "Runde vorbei!";
		endScreenText.text = "Warte auf gegnerischen Zug.";
		endScreenAnim.SetTrigger ("endscreenstart");

		yield return new WaitForSeconds (6f);

		endScreenAnim.SetTrigger ("endscreenend");

		yield return new WaitForSeconds (0.5f);

		RoundEnded();
	}

	IEnumerator NewVersionAvailable(){
		endScreenHeadline.text = "Dein Gegner hat eine neuere Version!";
		endScreenText.text = "Bitte lad dir ebenfalls die neue Version für noch mehr Fragen!";
		questionUI.alpha = 0;
		goalkeeper.goalkeeperUI.alpha = 0;
		endScreenAnim.SetTrigger ("endscreenstart");

		yield return new WaitForSeconds (10f);

		endScreenAnim.SetTrigger ("endscreenend");

		yield return new WaitForSeconds (0.5f);

		RoundEnded();
	}

	/** Function for starting next round with animation
	 * **/
	public void RoundEnded(){
			Debug.Log ("round has ended");
			loadingScreens.FadeInAndOut ();
	}

	/** Function to load the logic of how a game is finished on p1
	 *  calculating the result in regard of points and sending GP_Data as well
	 *  setting COMPLETE as statemachine of the match
	 * **/
	public void GameEndedP1()
	{
		endScreenAnim.SetTrigger ("endscreenstart");
		questionUI.interactable = false;
		questionUI.alpha = 0;

        score.playerScore1 = myData[47];
		score.playerScore2 = myData[48];
		displayName.DisplayNames (myMatch);
		score.ShowScore(displayName.playerName1, displayName.playerName2);
		Debug.Log("score 1: "+score.playerScore1  +" score 2: "+ score.playerScore2);
		// Only games with a score above 1 count toward the free ranked game; otherwise the
		// end-screen text is cleared.
		if (score.playerScore1 > 1) {
			SaveGamesPlayed ();
		} else {
			endScreenText.text = string.Empty;
		}
		//Logic to check who won
		if (score.playerScore1 > score.playerScore2)
		{
			Debug.Log("WINNER!");
			if (ranked) {
				GameObject.Find ("InAppPurchase").GetComponent<Achievement_Manager> ().UnlockAchievement 
				(GameObject.Find ("InAppPurchase").GetComponent<Achievement_Manager> ().multiplayer);
				// A 10 in byte 46 at this point is the value GameEndedP2 writes when mmozonePlayer
				// loses.
				if (myData [46] == 10)
					GameObject.Find ("InAppPurchase").GetComponent<Achievement_Manager> ().UnlockAchievement 
					(GameObject.Find ("InAppPurchase").GetComponent<Achievement_Manager> ().bezwinger);
			}

			endScreenHeadline.text = "Du hast gewonnen!";

			if (ranked) {
				endScreenHeadline.text = "Du hast gewonnen und bekommst 4 Punkte und!";
				leaderboard.OnUpdateLeaderboards(4);
			}
			
		}
		else if (score.playerScore1 == score.playerScore2)
		{
			Debug.Log("TIE!");

			endScreenHeadline.text = "Unentschieden!";

			if (ranked) {
				endScreenHeadline.text = "Unentschieden, ihr bekommt beide 2 Punkte!";
				leaderboard.OnUpdateLeaderboards(2);
			}


		}
		else if (score.playerScore1 < score.playerScore2)
		{
			Debug.Log("LOSER!");
			
			endScreenHeadline.text = "Du hast leider verloren!";

			if (ranked) {
				endScreenHeadline.text = "Du hast leider verloren, bekommst dennoch 1 Punkt!";
				leaderboard.OnUpdateLeaderboards(1);
			}
		}

		// The second player has already finished the match with results in GameEndedP2; the first
		// player only confirms.
		GooglePlayTBM.Instance.ConfirmMatchFinish (myMatch.Id);
	}

	/** Function to load the logic of how a game is finished on p2
	 *  calculating the result in regard of points and sending GP_Data as well
	 *  setting COMPLETE as statemachine of the match
	 * **/
	public void GameEndedP2()
	{
        score.playerScore1 = myData[48];
		score.playerScore2 = myData[47];
		score.ShowScore(displayName.playerName2, displayName.playerName1);
		displayName.DisplayNames (myMatch);
		Debug.Log("score 1: "+score.playerScore1  +" score 2: "+ score.playerScore2);
		if (score.playerScore1 > 1) {
			SaveGamesPlayed ();
		} else {
			endScreenText.text = string.Empty;
		}
		//Logic to check who won
		if (score.playerScore1 > score.playerScore2) 
		{

			Debug.Log ("WINNER!");
			if (ranked) {
				GameObject.Find ("InAppPurchase").GetComponent<Achievement_Manager> ().UnlockAchievement 
				(GameObject.Find ("InAppPurchase").GetComponent<Achievement_Manager> ().multiplayer);
				if (mmozoneGame)
					GameObject.Find ("InAppPurchase").GetComponent<Achievement_Manager> ().UnlockAchievement 
				(GameObject.Find ("InAppPurchase").GetComponent<Achievement_Manager> ().bezwinger);
			}
				
			endScreenHeadline.text = "Du hast gewonnen!";

			// Here p_2 is the local player. The third argument is the placing (1 or 2).
			gameResults [0] = new GP_ParticipantResult ("p_2", GP_TBM_ParticipantResult.Win, 1);
			gameResults [1] = new GP_ParticipantResult ("p_1", GP_TBM_ParticipantResult.Loss, 2);

			if (ranked) {
				endScreenHeadline.text = "Du hast gewonnen und bekommst 4 Punkte!";
				leaderboard.OnUpdateLeaderboards(4);		
			}

		} 

		else if (score.playerScore1 == score.playerScore2) 
		{
			Debug.Log ("TIE!");
			endScreenHeadline.text = "Unentschieden!";

			gameResults [0] = new GP_ParticipantResult ("p_2", GP_TBM_ParticipantResult.Tie, 1);
			gameResults [1] = new GP_ParticipantResult ("p_1", GP_TBM_ParticipantResult.Tie, 2);
			if (ranked) {
				endScreenHeadline.text = "Unentschieden, ihr bekommt beide 2 Punkte!";
				leaderboard.OnUpdateLeaderboards(2);		
			}
		} 
		else if (score.playerScore1 < score.playerScore2) 
		{
			Debug.Log ("LOSER!");
			if (mmozonePlayer)
				myData [46] = 10;
			endScreenHeadline.text = "Du hast leider verloren!";

			gameResults [0] = new GP_ParticipantResult ("p_1", GP_TBM_ParticipantResult.Win, 1);
			gameResults [1] = new GP_ParticipantResult ("p_2", GP_TBM_ParticipantResult.Loss, 2);
			if (ranked) {
				endScreenHeadline.text = "Du hast leider verloren, bekommst dennoch 1 Punkt!";
				leaderboard.OnUpdateLeaderboards(1);		
			}
		}

		// Finishing sends the final myData, including any change made to byte 46 above.
		GooglePlayTBM.Instance.FinishMatch (myMatch.Id, myData, gameResults);
		Debug.Log ("gameResults :" + gameResults);
	}

	/** Function to load the the animation and closure of the game
	 * **/
	IEnumerator GameEndedP2Ani()
	{
		questionUI.interactable = false;

		if (qUIactive) {
			qUiAnim.SetTrigger ("fadeout");
			yield return new WaitForSeconds (qUiClip.length);
		}

        GameEndedP2();
        endScreenAnim.SetTrigger("endscreenstart");
	}


	/** Set of functions to check answers and trigger animations depending on the right or 
	 *  false answer, moreover we refer the right question.
	 *  functions are being separated by the position (answer array is randomized)
	 * **/
	public void checkAnswerA()
	{
		buttonAnim = animButtonOne;

		if (verbose)
		{
			Debug.Log ("MultiplayerMenu.checkAnswerA");
		}
		// answerA of the unshuffled question in the collection holds the correct answer. Comparing
		// it with the text on the pressed button works regardless of the shuffle. The same pattern
		// is repeated for B, C and D.
		if(questions[currentQuestion].answerArnd == questionCollection.Questions[roundQuestions[currentQuestion]].answerA)
		{
			Debug.Log("correct!");
			StartCoroutine(CorrectAnswerAni());
		}
		else
		{
			Debug.Log("false Answer!");
			StartCoroutine(FalseAnswerAni());
		}
	}

	public void checkAnswerB()
	{
		buttonAnim = animButtonTwo;
		if (verbose)
		{
			Debug.Log ("MultiplayerMenu.checkAnswerB");
		}
		if(questions[currentQuestion].answerBrnd == questionCollection.Questions[roundQuestions[currentQuestion]].answerA)
		{
			Debug.Log("correct!");
			StartCoroutine(CorrectAnswerAni());
		}
		else
		{
			Debug.Log("false Answer!");
			StartCoroutine(FalseAnswerAni());
		}
	}

	public void checkAnswerC()
	{
		buttonAnim = animButtonThree;
		if (verbose)
		{
			Debug.Log ("MultiplayerMenu.checkAnswerC");
		}
		if(questions[currentQuestion].answerCrnd == questionCollection.Questions[roundQuestions[currentQuestion]].answerA)
		{
			Debug.Log("correct!");
			StartCoroutine(CorrectAnswerAni());
		}
		else
		{
			Debug.Log("false Answer!");
			StartCoroutine(FalseAnswerAni());
		}
	}

	public void checkAnswerD()
	{
		buttonAnim = animButtonFour;
		if (verbose)
		{
			Debug.Log ("MultiplayerMenu.checkAnswerD");
		}
		if(questions[currentQuestion].answerDrnd == questionCollection.Questions[roundQuestions[currentQuestion]].answerA)
		{
			Debug.Log("correct!");
			StartCoroutine(CorrectAnswerAni());
		}
		else
		{
			Debug.Log("false Answer!");
			StartCoroutine(FalseAnswerAni());
		}
	}

	/** Triggers a False Answer in Animations and decides
	 *  either to start next match or the next round
	 * **/
	IEnumerator FalseAnswerAni()
	{
		audioSource.clip = wrongSound;
		audioSource.Play ();
		// On a timeout no button was pressed, so no button animation is triggered.
		if (!timerOver)
			buttonAnim.SetTrigger ("false");
		
		// Set before the wait so the countdown in Update stops during the blink.
		timerOver = true;

        questionUI.interactable = false;

        yield return new WaitForSeconds (buttonBlinkClip.length);

		currentQuestion++;
		if (currentQuestion < questions.Length) {
			qUiAnim.SetTrigger ("fadeout");
			yield return new WaitForSeconds (1f);
			//Start the next question
			nextQuestion ();
		}
		else
		{
			//If all questions are anwsered we take turn and send the last information and start the new round or end the game
			qUIactive = true;
			playTurn ();
		}
	}

	/** Triggers a True Answer in Animations and decides
	 *  goes to Mini-Game 
	 * **/
	IEnumerator CorrectAnswerAni()
	{
		audioSource.clip = correctSound;
		audioSource.Play ();
              
		buttonAnim.SetTrigger ("correct");
		timerOver = true;
		questionUI.interactable = false;

		yield return new WaitForSeconds (buttonBlinkClip.length);

		qUiAnim.SetTrigger ("fadeout");
		yield return new WaitForSeconds (1f);

		//After calling here the Mini-Game under Class goalkeeper will take care of the Script
		goalkeeper.GoalkeeperStart();
	}

	public void SaveScore(int scoreToSave)
	{
		// Each player writes only their own score byte: 47 for the first player, 48 for the
		// second.
		if (isSecond == false) 
			myData [47] = (byte) scoreToSave;
		
		else
			myData [48] = (byte) scoreToSave;
	}

	/** Function to switch the times responsively per round so far
	 * **/
	public void TimerSwitch()
	{
		switch (round) {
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

		roundNrText.text = "Runde: " + round +  " / 3";
	}


	IEnumerator PlaceholderWait()
	{
		// The timer is reset for every question. The countdown only starts when timerOver is
		// cleared at the end, after any fade-in, so time spent fading is not charged.
		timer = timerReset;
		timerSlider.value = timer;
		timerText.text = Mathf.Ceil (timer).ToString ();

		yield return new WaitForSeconds (1f);

		if (questionUI.alpha!=1f) {
			qUiAnim.SetTrigger ("fadein");

			yield return new WaitForSeconds (qUiClip.length + 0.5f);
		}

		questionUI.interactable = true;
		timerOver = false;
	}

	//Destroy-Methode should be used for cleanup! 
	private void OnDestroy() 
	{
		//Notify MultiplayerMenu that it should fetch matches again
		//This results in taking away availability of previous match
		mpm.DisplayOpenMyTurnMatches();
		mpm.loadingScreens.gameActive = false;

		//Unsubscribe
		GooglePlayTBM.ActionMatchTurnFinished -= ActionMatchUpdated;
	}

	/** Function Event that gets triggered by calling TakeTurn on the active
	 *  match and the next question passes
	 * **/
	void ActionMatchUpdated (GP_TBM_UpdateMatchResult result)
	{
			Debug.Log ("ACTIONMATCH UPDATED MPG UI: " + currentQuestion);

		if (result.IsSucceeded) {
			if (result.Match.Id == myMatch.Id) 
			{
				// After playTurn has set 10, the confirmation of the end-of-round turn must not
				// show another question.
				if(currentQuestion != 10)
				{
					isConnected = true;
					nextQuestion ();
				}
					
			}
			if (wasDisconnected) {
				wasDisconnected = false;
				AndroidNativeUtility.HideCurrentPopup ();
			}
		} else {
			// Any failed update (not only for this match) triggers a resend of the same data after
			// 3 seconds, repeating until one succeeds.
			StartCoroutine (SendTurnAgain ());
		}

	}

	/** Function, called by the OS when the Application is paused or minimized
	 *  from within the game.
	 * **/
	void OnApplicationPause (bool isPause)
	{
		if (isPause) {
			timeMinimize = System.DateTime.Now;
			Debug.Log ("timeMinimize: " + timeMinimize);

			Debug.Log ("TIMER: " + timer);
			
		} else {

			minimizedTime = (System.DateTime.Now - timeMinimize).TotalSeconds;
			// The time spent in the background is taken off the countdown, so pausing the app
			// cannot be used to gain time. The result may go well below zero.
			timer = (float)(timer - minimizedTime);
			Debug.Log ("minimizedTime: " + minimizedTime);
			Debug.Log ("TIMER: " + timer);

		}
	}

	/** Function which tries to send to turn again, when a connection loss 
	 *  has been established
	 * **/
	IEnumerator SendTurnAgain(){

		// The popup is shown once per outage and hidden on the next successful update.
		if (!wasDisconnected) {
			wasDisconnected = true;
			AndroidMessage.Create("Keine Verbindung!", "Wir versuchen es erneut. Bitte warten!");
		}
		yield return new WaitForSeconds (3f);
		GooglePlayTBM.Instance.TakeTrun(myMatch.Id, myData, myMatch.PendingParticipantId, new GP_ParticipantResult[0]);
	}

	/** Function to calculate score for games play and unlock Achievements as a result
	 * **/
	private void SaveGamesPlayed(){
		inApp.gamesPlayed += 1;
		Debug.Log("GAMESPLAYED: " + inApp.gamesPlayed);
		// The counter grows even when not connected, but it is saved or converted only while
		// connected. Example: at 3 it drops to 0 and one ranked game is granted.
		if (SA.Common.Pattern.Singleton<GooglePlayConnection>.Instance.IsConnected) {
			if (inApp.gamesPlayed < 3) {
				endScreenText.text = "spiele noch " + (3 - inApp.gamesPlayed) + " Spiele, für ein Ranked PvP Freispiel";
				if(3-inApp.gamesPlayed == 1)
					endScreenText.text = "spiele noch 1 Spiel, für ein Ranked PvP Freispiel";
				inApp.SaveSinglePlayerGamesPlayed ();
			} else {
				inApp.gamesPlayed -= 3;
                inApp.MultiplayerGamesIncrease(1);
                Debug.Log("3 Games played\n"+"GAMESPLAYED: " + inApp.gamesPlayed);
				endScreenText.text = "Glückwunsch, du hast 1 Ranked PvP Freispiel erhalten!";
			}

		}
	}
}
