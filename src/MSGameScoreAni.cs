/*
 * Drives a score gauge and stage label from the shared game value store, polling it every frame.
 * Up to stage 9 the bar shows progress within the current target-score cycle and creeps toward it
 * by 0.01 per frame. On a stage change the bar first fills to 1, then resets to 0, and only then
 * records the new stage, so each change plays a full-fill animation. Above stage 9 the bar is
 * pinned full.
 */
using UnityEngine;
using UnityEngine.UI;

public class MSGameScoreAni : MonoBehaviour {
    public GameObject ScoreIcon;
    public GameObject ScoreBarFrame;
    public GameObject ScoreBar;

    public Text jumpTxtObj;

    private float score;
    private float tagetScore;
    private float curScoreGaugeVal;
    private float scoreGaugeVal;
    private int prvStage;
    private int curStage;

    public Sprite[] icon;

    private bool isIconChange;

    private Image scoreIconImage;
    private Image ScoreBarImage;

    // Use this for initialization
    void Start () {
        score = 0f;
        prvStage = 0;
        curStage = 0;
        scoreGaugeVal = 0f;
        curScoreGaugeVal = 0f;

        scoreIconImage = ScoreIcon.GetComponent<Image>();
        ScoreBarImage = ScoreBar.GetComponent<Image>();
    }
	
	// Update is called once per frame
	void Update () {
        curStage = MSGameScript.Instance.msGameValueStoreData.StageStatusStep();

        if (curStage <= 9)
        {
            score = MSGameScript.Instance.msGameValueStoreData.Score;
            tagetScore = MSGameScript.Instance.msGameValueStoreData.TargetScoreOne;
            // Fraction of the current cycle. For example, score 250 with target 100 gives 50 / 100
            // = 0.5.
            curScoreGaugeVal = (score % tagetScore) / tagetScore;

            if(curStage < 2)
            {
                jumpTxtObj.text = string.Empty;
            }

            // prvStage is updated only once the bar reaches 1, so this branch runs on every frame
            // until the fill animation finishes.
            if (prvStage != curStage)
            {
                if (curStage == 1)
                {
                    // The flag is never cleared, so the sprite swap happens only once.
                    if (!isIconChange)
                    {
                        isIconChange = true;
                        scoreIconImage.sprite = icon[1];
                    }
                }

                if (curStage >= 2)
                {
                    // The label counts jumps from stage 2, so stage 2 shows 1.
                    jumpTxtObj.text = "Prism Jump : " + (curStage - 1);
                }
                
                if (scoreGaugeVal < 1f)
                {
                    scoreGaugeVal += 0.01f;
                }
                else
                {
                    scoreGaugeVal = 0f;
                    prvStage = curStage;
                }
            }
            else
            {
                // With <= the bar can overshoot its target by up to 0.01. For example, 0.495
                // against 0.5 steps to 0.505.
                if (scoreGaugeVal <= curScoreGaugeVal)
                {
                    scoreGaugeVal += 0.01f;
                }
            }

            ScoreBarImage.fillAmount = scoreGaugeVal;
        }
        else if(curStage > 9)
        {
            ScoreBarImage.fillAmount = 1;
            jumpTxtObj.text = "Prism Jump Max";
        }
    }

    void OnDestroy()
    {
        scoreIconImage = null;
        ScoreBarImage = null;

        ScoreIcon = null;
        ScoreBarFrame = null;
        ScoreBar = null;
        jumpTxtObj = null;

        for (int i = 0; i < icon.Length; i++)
        {
            icon[i] = null;
        }
    }
}
