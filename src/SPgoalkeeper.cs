/*
 * Plays the goalkeeper timing minigame after a correct quiz answer: a slider runs up and then back
 * down, and the player must click while it lies over a hit area twice, first at positionA on the
 * way up and then at positionB on the way back. GoalkeeperStart reads both positions for
 * SPGameUi.currentQuestion and sets the speed, then WaitToStart enables Update after a whistle. A
 * win and a loss both advance SPGameUi.currentQuestion and go through WonAnim, which shows the
 * next question or ends the round.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class SPgoalkeeper : MonoBehaviour
{
    public Slider slider;
    public bool goalkeeperStart = false;
    public bool hitOne = false;
    public bool buttonPressed = false;
    float levelDifficulty;
    int firstRnd;
    int secondRnd;

    public GameObject hitArea;

    float sliderLengh = 918f;
    /// <summary>
    /// Width of the hit window in slider units; since positionA is at most 764, the first window
    /// ends by 917, inside the 918-long track.
    /// </summary>
    float hitAreaLengh = 153f;

    public CanvasGroup goalkeeperUI;

    public Score score;

    public SPGameUi spg;

    public AudioSource whistleSound;
    public AudioSource goalSound;
    public AudioClip  correctSound;
    public AudioClip  wrongSound;

    public Animator gkAnim;
    public Animator goalAnim;

    public Text goalText;

    // Use this for initialization
    void Start()
    {
        goalkeeperUI.alpha = 0;
    }

    // Update is called once per frame
    void Update()
    {
        if (goalkeeperStart)
        {
            // Upward phase until the first hit. Reaching the end counts as a miss, which relies on
            // the slider's maximum matching sliderLengh.
            if (slider.value < sliderLengh && !hitOne)
            {
                slider.value += 10f * (Time.deltaTime * levelDifficulty);

                if (slider.value == sliderLengh)
                { 
                    playerLost();
                }

            }
            else if (hitOne)
            {
                // Return phase after the first hit; reaching 0 counts as a miss.
                slider.value -= 10f * (Time.deltaTime * levelDifficulty);
                if (slider.value == 0 && hitOne)
                {
                    playerLost();
                }
            }
            // buttonPressed blocks the second-hit check below in the same frame, and until the
            // mouse is released, so one click cannot count twice.
            if (!hitOne && Input.GetMouseButtonDown(0) && !buttonPressed)
            {

                if (slider.value >= firstRnd && slider.value <= firstRnd + hitAreaLengh)
                {
                    spg.audioSource.clip = spg.correctSound;
                    spg.audioSource.Play();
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
                hitOne = false;
            }
        }
        if(Input.GetMouseButtonUp(0) && buttonPressed)
        {
            buttonPressed = false;
        }
    }

    public void GoalkeeperStart()
    {
        firstRnd = spg.positions[spg.currentQuestion].positionA;
        secondRnd = spg.positions[spg.currentQuestion].positionB;
        slider.value = 0;
        hitArea.transform.localPosition = new Vector2(firstRnd, 0);
        // Speed grows with round and score; e.g. round 2 and score 3 give 40 * 1.2 + 3 = 51, which
        // moves the slider 510 units per second.
        levelDifficulty = 40 * (1f + (( spg.round ) / 10f) ) + spg.score.playerScore1;
        Debug.Log("leveldifficulty: " + levelDifficulty);
        gkAnim.SetTrigger("in");
        StartCoroutine(WaitToStart());        
    }

    IEnumerator WaitToStart()
    {
        yield return new WaitForSeconds(0.35f);
        whistleSound.Play();
        yield return new WaitForSeconds(1.5f);
        goalkeeperStart = true;
    }

    public void playerWon()
    {
        goalkeeperStart = false;
        spg.audioSource.clip = spg.correctSound;
		spg.audioSource.Play();        
        goalSound.clip = correctSound;
        goalSound.Play();
        score.PlayerScore();
        // Advances the quiz before WonAnim chooses the next step.
        spg.currentQuestion++;
        goalText.text = "+1";
        goalText.color = new Color(0f, 200f, 0f);
        goalAnim.SetTrigger("goal");

        StartCoroutine(WonAnim());
    }

    IEnumerator WonAnim()
    {
		yield return new WaitForSeconds(1f);
        gkAnim.SetTrigger("out");
        yield return new WaitForSeconds(0.5f);
        // Same continuation as SPGameUi.FalseAnswerAni, but without setting qUIactive, because the
        // question panel has already faded out.
        if (spg.currentQuestion < spg.questions.Length)
        {
            spg.nextQuestion();
        }
        else
        {
            if (spg.round == 3)
            {
                Debug.Log("SPG END");
                StartCoroutine(spg.RoundEndedAni());
            }
            else // IF ROUND < 3 (NEW ROUND)
            {
                spg.myData[46] = (byte)(spg.round + 1);
                StartCoroutine(spg.NewRoundAni());
                
            }
        }

    }

    public void playerLost()
    {
        goalkeeperStart = false;
        hitOne = false;
        spg.audioSource.clip = spg.wrongSound;
        spg.audioSource.Play();
        goalSound.clip = wrongSound;
        goalSound.Play();


        spg.currentQuestion++;
        goalText.text = "Fail!";
        goalText.color = new Color(200f, 0f, 0f);         
        goalAnim.SetTrigger("goal");
        // A loss also goes through WonAnim; only the text and the sounds differ.
        StartCoroutine(WonAnim());
    }

    IEnumerator Fade()
    {
        yield return new WaitForSeconds(0.5f);
        spg.nextQuestion();
    }
}
