/*
 * Info popup with level, experience progress within the current level and a stamina recovery
 * countdown. Start reads the level's experience bounds (First as minimum, Second as maximum) and
 * sets the exp numbers and gauge once. Update runs every frame: it switches between the full and
 * remaining stamina sprites, and when the remaining seconds change it redraws hours and minutes,
 * each with a separate leading-digit object for single-digit values.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PRMainTopInfoPopup : dPopupDialog
{
    public dNumber numLevel;

    public dNumber numExpCur;
    public dNumber numExpMax;

    public dNumber numStaminaHourZero;
    public dNumber numStaminaHour;

    public dNumber numStaminaMinZero;
    public dNumber numStaminaMin;

    public GameObject imgGage;
    public GameObject viewStamina;
    public UnityEngine.UI.Image imgStamina;

    /// <summary>
    /// Last remaining-seconds value drawn, so digits are rebuilt only when it changes.
    /// </summary>
    private double preStaminaTime;

    void Start()
    {
        var ext = PRAccount.Instance.GetLevelByExtremeValue();
        int maxExp = ext.Second;
        int minExp = ext.First;
        int cExp = PRAccount.Instance.Exp;

        numExpCur.initNumber((cExp - minExp));
        numExpMax.initNumber((maxExp - minExp));
        numLevel.initNumber(PRAccount.Instance.Level);

        // Progress inside the level: min 100, max 300 and exp 150 give 50 / 200 = 0.25 fill.
        float value = (cExp - minExp) / (float)(maxExp - minExp);
        UnityEngine.UI.Image img = imgGage.GetComponent<UnityEngine.UI.Image>();
        img.fillAmount = value;
    }

    void Update()
    {
        double time = PRAccount.Instance.RemainStamina - PRAccount.Instance.RealTime;
        // -1 or a time already past counts as full stamina, and the countdown is hidden.
        if (PRAccount.Instance.RemainStamina == -1 || time < 0) {
            imgStamina.sprite = dUtils.GetSpriteFindInTexture("Main/Main", "main_img_popup_stafull");
            imgStamina.SetNativeSize();
            viewStamina.SetActive(false);
        }
        else {
            imgStamina.sprite = dUtils.GetSpriteFindInTexture("Main/Main", "main_img_popup_remainenergy");
            imgStamina.SetNativeSize();
            viewStamina.SetActive(true);

            if (preStaminaTime != time) {
                preStaminaTime = time;
                TimeSpan ts = TimeSpan.FromSeconds(time);

                int hour = 0;
                // Whole hours including days, capped at 99; 25 hours shows as 25.
                if((int)ts.TotalHours >= 0 && (int)ts.TotalHours <= 99) {
                    hour = (int)ts.TotalHours;
                }
                else if((int)ts.TotalHours > 99) {
                    hour = 99;
                }

                // Hours 0 to 9 show the extra leading-digit object; 10 and above hide it.
                if(hour >= 0 && hour <= 9) {
                    numStaminaHourZero.gameObject.SetActive(true);
                }
                else {
                    numStaminaHourZero.gameObject.SetActive(false);
                }
                numStaminaHour.initNumber(hour);

                // Minutes left over after whole hours: 3700 s shows 1 hour and 1 minute.
                int min = ts.Minutes;
                if(min >= 0 && min <= 9) {
                    numStaminaMinZero.gameObject.SetActive(true);
                }
                else {
                    numStaminaMinZero.gameObject.SetActive(false);
                }
                numStaminaMin.initNumber(min);
            }
        }
    }
}
