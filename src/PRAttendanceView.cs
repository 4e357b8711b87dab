/*
 * Shows the attendance calendar popup. setAttend fills three description texts from the JSON,
 * loads the calendar image from the CDN, and once that load's callback runs, places one stamp per
 * counted day on a six-column grid over the background. Touch input is switched off at the start
 * of setAttend. Only the 0.7 s timer for the last stamp switches it back on. The back button plays
 * a sound and removes the popup, and destroying the view deletes the locally written attendance
 * file.
 */
using UnityEngine;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class PRAttendanceView : dLayout
{
    [Space(5)]
    public GameObject _imgBg;
    public UnityEngine.UI.Image _imgCalendar;
    public UnityEngine.UI.Text _txtDesc1;
    public UnityEngine.UI.Text _txtDesc2;
    public UnityEngine.UI.Text _txtDesc3;

    public void setAttend(JObject attendJson)
    {
        PRUI.Instance.SetUITouch(false);

        _txtDesc1.text = attendJson["desc_1"].ToObject<string>();
        _txtDesc2.text = attendJson["desc_2"].ToObject<string>();
        _txtDesc3.text = attendJson["desc_3"].ToObject<string>();

        RectTransform rect = _imgCalendar.GetComponent<RectTransform>();
        string netImg = attendJson["img"].ToObject<string>();
        // Stamps are laid out only inside the image-load callback, so they appear after the
        // calendar image, and the same JSON object is read again there for "cnt".
        _imgCalendar.GetComponent<dSprite>().LoadNetImage(MS.CDN + netImg, new Vector2(rect.rect.width, rect.rect.height), delegate {
            _imgCalendar.color = Color.white;
            int cnt = attendJson["cnt"].ToObject<int>();
            for (int i = 0; i < cnt; ++i) {
                // Six stamps per row: for i = 7, x = 1 and y = 1, so the stamp sits at (116 + 95,
                // -(428 + 120)) = (211, -548) under the background.
                int x = i % 6;
                int y = i / 6;

                GameObject gameObj = getGameObject("PRAttendanceStamp");
                gameObj.transform.SetParent(_imgBg.transform, false);
                (gameObj.transform as RectTransform).anchoredPosition =new Vector2(116 + (x) * 95, -(428 + (y) * 120));

                // Only the newest stamp is animated. It stays hidden until the 0.5 s timer shows
                // it and plays its Animation. The 0.7 s timer then restores touch and plays the
                // stamp sound.
                if(i == cnt -1) {
                    gameObj.SetActive(false);
                    dTimer timer1 = new dTimer(0.5f, false, delegate(int repeatCount, dTimer runTitmer) {
                        gameObj.SetActive(true);
                        gameObj.GetComponent<Animation>().Play();
                    });
                    StartCoroutine(timer1.Start());

                    dTimer timer2 = new dTimer(0.7f, false, delegate(int repeatCount, dTimer runTitmer) {
                        PRUI.Instance.SetUITouch(true);
                        PRUISound.Instance.playEffect(PRUISound.Effect.Eft_stamp);
                    });
                    StartCoroutine(timer2.Start());
                }
            }
        });
    }

    public void onBack()
    {
        PRUISound.Instance.playEffect(PRUISound.Effect.Btn_sub);
        PRUI.Instance.removePopup(gameObject, true);
    }

    void OnDestroy()
    {
        // Runs whenever the view is destroyed, whatever way it was closed.
        File.Delete(dUtils.GetWritablePath(PR.PREF_ATTEND));
    }
}
