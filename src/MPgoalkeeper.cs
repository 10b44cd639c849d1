/*
 * Runs the goalkeeper timing game after a successful shot. GoalkeeperStart reads two target
 * positions for the current question, sets the speed from the round and score, and starts the
 * slider after an intro delay. Update moves the slider up; a first click inside the first area
 * sets hitOne, moves the area to the second position and sends the slider back down, where a
 * second click must land. A win or a loss increments currentQuestion, and WonAnim then shows the
 * next question or calls playTurn.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

//wird aufgerufen nachdem ein torschuss erfolgreich war
public class MPgoalkeeper : MonoBehaviour
{
    public Slider slider;
    public bool goalkeeperStart;
    public bool hitOne; //slider auf andere position anzeigen - optional
    /// <summary>
    /// Set on a handled click and cleared on mouse release, so one press is judged only once.
    /// </summary>
    public bool buttonPressed; //button nicht 2-mal drücken möglich, ansonsten zählt erst die 1. eingabe
    //position/ geschwindigkeit der bewegung abhängig von anzahl runde
    private float levelDifficulty;
    //erste und zweite rnd position die abgerufen wird
    private int firstRnd;
    private int secondRnd;

    public GameObject hitArea;
    public CanvasGroup goalkeeperUI;
    /// <summary>
    /// The slider value and the hit area's local x share these units; a hit counts when the value
    /// lies between the area's position and that position plus 153.
    /// </summary>
    private float sliderLengh = 918;
    private float hitAreaLengh = 153;

    public Score score;
    public MultiplayerGameUi mpg;
    //sounds
    public AudioSource whistleSound;
    public AudioSource goalSound;
    public AudioClip correctSound;
    public AudioClip wrongSound;
    //animations
    public Animator gkAnim;
    public Animator goalAnim;
    public Text goalText;
    private void Start()
    {
        //animation zeugs
        goalkeeperUI.alpha = 0;
    }
    private void Update()
    {
        //slider zeugs
        if (goalkeeperStart)
        {
            if (slider.value < sliderLengh && !hitOne)
            {
                // The slider moves by 10 × levelDifficulty units per second; at a difficulty of 62
                // that is 620 per second, so about 1.5 seconds across the 918 length.
                slider.value += 10 * (Time.deltaTime * levelDifficulty);
                if (slider.value == sliderLengh)
                {
                    playerLost();
                }

            }
            else if (hitOne)
            {
                slider.value -= 10 * (Time.deltaTime * levelDifficulty);
                if (slider.value == 0 && hitOne)
                {
                    playerLost();
                }
            }
            // buttonPressed is set after this block, so the same click cannot also pass the
            // second-area check below in the same frame.
            if (!hitOne && Input.GetMouseButtonDown(0) && !buttonPressed)
            {
                if (slider.value >= firstRnd && slider.value <= firstRnd + hitAreaLengh)
                {
                    mpg.audioSource.clip = mpg.correctSound ;
                    mpg.audioSource.Play();
                    hitOne = true;
                    hitArea.transform.localPosition = new Vector2(secondRnd, 0);
                }
                else
                {
                    playerLost();
                }
                buttonPressed = true;
            }
            if (hitOne && Input.GetMouseButtonDown(0) && !buttonPressed)
            {
                if (slider.value >= secondRnd && slider.value <= secondRnd + hitAreaLengh)
                {

                    playerWon();
                }
                else
                {
                    playerLost();
                }
                buttonPressed = true;
                // Reset so the next run starts in the rising phase.
                hitOne = false;
            }
        }
        if (Input.GetMouseButtonUp(0) && buttonPressed)
        {
            buttonPressed = false;
        }
    }

    public void GoalkeeperStart()
    {
        firstRnd = mpg.positions[mpg.currentQuestion].positionA;
        secondRnd = mpg.positions[mpg.currentQuestion].positionB;
        slider.value = 0;
        hitArea.transform.localPosition = new Vector2(firstRnd, 0);
        // Round 5 with a score of 2 gives 40 × 1.5 + 2 = 62.
        levelDifficulty = 40 * (1+(mpg.round / 10f)) + mpg.score.playerScore1;
        Debug.Log("leveldifficulty: " + levelDifficulty);
        gkAnim.SetTrigger("in");
        StartCoroutine(WaitToStart());
    }
    private IEnumerator WaitToStart()
    {
        // The slider starts 1.85 seconds after the goalkeeper animation is triggered, with the
        // whistle in between.
        yield return new WaitForSeconds(0.35f);
        whistleSound.Play();
        yield return new WaitForSeconds(1.5f);
        goalkeeperStart = true;
    }

    public void playerWon()
    {
        goalkeeperStart = false;
        mpg.audioSource.clip = mpg.correctSound;
        mpg.audioSource.Play();
        goalSound.clip = correctSound;
        goalSound.Play();
        score.MultiplayerScore();
        // Incremented before WonAnim compares it with the question count.
        mpg.currentQuestion++;
        goalText.text = "+1";
        goalText.color = new Color(0, 200, 0);
        goalAnim.SetTrigger("goal");
        StartCoroutine(WonAnim());
    }
    /// <summary>
    /// Used for both win and loss; after 1.5 seconds it goes to the next question, or to playTurn
    /// once all questions are used.
    /// </summary>
    private IEnumerator WonAnim()
    {
        yield return new WaitForSeconds(1f);
        gkAnim.SetTrigger("out");
        yield return new WaitForSeconds(0.5f);
        if (mpg.currentQuestion < mpg.questions.Length)
        {
            mpg.nextQuestion();
        }
        else
        {
            mpg.playTurn();
        }
    }

    public void playerLost()
    {/*bei element falsch angeklickt, timer ist abgelaufen. nächste frage*/
        // Clearing goalkeeperStart stops Update, so the loss is not triggered again on later
        // frames.
        goalkeeperStart = false;
        hitOne = false;
        mpg.audioSource.clip = mpg.wrongSound;
        mpg.audioSource.Play();
        goalSound.clip = wrongSound;
        goalSound.Play();
        mpg.currentQuestion++;
        goalText.text = "Fail!";
        goalText.color = new Color(200, 0, 0);
        goalAnim.SetTrigger("goal");
        StartCoroutine(WonAnim());
    }
    private IEnumerator Fade()
    {
        yield return new WaitForSeconds(0.5f);
        mpg.nextQuestion();
    }
}
