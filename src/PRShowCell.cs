/*
 * Fills one song row in the track list and handles its buttons. SetCell shows the cover image,
 * stamina cost and name, then the brand stones, a pulsing "new" badge, and a lock overlay whose
 * hint depends on the song's group and its unlock condition. The song is kept in _song, so
 * setStone and the three button handlers (rank view, mission popup, play) all act on the song
 * given to the most recent SetCell call. The play button sends the track to the catalog and opens
 * the friend view from that call's callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;

public class PRShowCell : dTableViewCell
{
    /// <summary>
    /// Set by SetCell and read by setStone and every button handler; it stays null until SetCell
    /// has run.
    /// </summary>
    PRTrack _song;

    public void SetCell(PRTrack song)
    {
        _song = song;

        // set image
        dSprite dSp = transform.FindChild("imgFeature").GetComponent<dSprite>();
        // Children are found by fixed paths. If a path is missing, FindChild returns null and the
        // chained GetComponent or gameObject access throws.
        Button btnPlay = transform.FindChild("btnPlay").GetComponent<Button>();
        Text lblStamina = transform.FindChild("btnPlay/txtStamina").GetComponent<Text>();
        Text lblSong = transform.FindChild("txtSong").GetComponent<Text>();
        // lock 관련
        GameObject viewLock = transform.FindChild("viewLock").gameObject;
        GameObject viewNew = transform.FindChild("imgNew").gameObject;
        Text lblLockCond = viewLock.transform.FindChild("txtLockCond").GetComponent<Text>();

        // The image is requested at the slot's current rect size, so the loaded cover matches the
        // layout of the feature image.
        dSp.LoadBundleImage(song.CoverURL, new Vector2(dSp.GetComponent<RectTransform>().rect.width, dSp.GetComponent<RectTransform>().rect.height));
        lblStamina.text = song.Stamina.ToString();
        lblSong.text = song.Name;

        // Music Type Set
        setStone();

        // Lock 관련..
        if (song.IsNew())
        {
            viewNew.SetActive(true);

            // fading
            dAnimation dAni = viewNew.GetComponent<dAnimation>();
            // With LoopType.pingPong the fade runs back and forth without end, so the badge keeps
            // pulsing while it is active.
            dAni.FadeTo(0.7f, 0.3f, iTween.LoopType.pingPong, iTween.EaseType.linear);
        }
        else
        {
            // Both branches set the badge's active state, so its visibility depends only on IsNew
            // and not on the prefab's starting state.
            viewNew.SetActive(false);
        }

        // IsLock fills objCond with the unlock condition; the NORMAL branch reads from it, so it
        // must be non-null whenever a NORMAL song reports locked.
        JObject objCond = null;
        if (song.IsLock(ref objCond))
        {
            // 잠금해제 메세지
            string strMessage = string.Empty;

            // Only the NORMAL group can end with an empty message. The PAID group and every other
            // group always pick one of the fixed hints below.
            if (song.Group == MS.CatalogGroup.NORMAL)
            {
                JToken jtoken;

                #region 단계는 앞 단계 이상의 난이도(하나라도 플레이 했냥?)
                // Applies only when "songid" is a string. If the catalog has no track with that
                // id, GetTrack gives null and this check adds no hint.
                if (objCond.TryGetValue("songid", out jtoken) && jtoken.Type == JTokenType.String)
                {
                    PRTrack track = PRCatalog.Instance.GetTrack(jtoken.Value<string>());

                    // This logs the raw "rank" token, which is null when a RANK condition has
                    // "songid" but no "rank" field.
                    Debug.Log(objCond["rank"]);
                    if (track != null && track.IsClear() == false)
                    {
                        strMessage = "以前の難易度をクリアしてください。";
                    }
                }
                #endregion

                #region 해당 랭크 이상의 사용자는..
                // The rank check runs only when the songid check left the message empty, so the
                // earlier-difficulty hint takes priority. Example: rank 10 with account Level 7
                // gives the rank hint, while Level 10 gives none.
                if (strMessage.Length == 0 && objCond.TryGetValue("rank", out jtoken) && jtoken.Type == JTokenType.Integer)
                {
                    int rank = jtoken.Value<int>();

                    if (PRAccount.Instance.Level < rank)
                    {
                        strMessage = "ランク " + rank + " で解禁されます。";
                    }
                }
                #endregion
            }
            else if(song.Group == MS.CatalogGroup.PAID)
            {
                // A paid-group song that has not been bought gets the purchase hint. One that is
                // bought but still locked gets the earlier-difficulty hint.
                if (!song.IsPaid())
                {
                    strMessage = "楽曲を購入した後に選択できます。";

                }
                else
                {
                    strMessage = "以前の難易度をクリアしてください。";
                }
            }
            else
            {
                // Any group other than NORMAL and PAID always gets the earlier-difficulty hint.
                strMessage = "以前の難易度をクリアしてください。";
            }

            // A locked song with no applicable hint is shown unlocked; for NORMAL this happens when
            // both conditions are already met.
            if (strMessage.Length == 0)
            {
                viewLock.SetActive(false);
            }
            else
            {
                lblLockCond.text = strMessage;
                viewLock.SetActive(true);
            }
        }
        else
        {
            // Not LOCK..
            viewLock.SetActive(false);
        }
    }

    /// <summary>
    /// Activates the stone group that matches the number of brands (1, 2 or 3) and sets each of its
    /// child images from the brand names. For any other count, including 0, no group's active state
    /// is changed here. It reads _song, so SetCell must assign the song first.
    /// </summary>
    private void setStone()
    {
        // stat 보석 위치조정

        #region 부모 위치 찾기
        GameObject stone1 = transform.FindChild("viewStone/Stone1").gameObject;
        GameObject stone2 = transform.FindChild("viewStone/Stone2").gameObject;
        GameObject stone3 = transform.FindChild("viewStone/Stone3").gameObject;
        #endregion

        #region 보석을 넣어준다.
        PR.Brand[] arrBrand = _song.Brand; 

        if (arrBrand.Length == 1)
        {
            stone1.SetActive(true);
            stone2.SetActive(false);
            stone3.SetActive(false);

            PR.Brand brand1 = arrBrand[0];

            Image image1 = stone1.transform.GetChild(0).GetComponent<Image>();
            // The brand name is lowercased and appended to the prefix, so a brand named "Cool"
            // would load sprite "common_ico_stat_cool" from the "Common" texture.
            image1.sprite = dUtils.GetSpriteFindInTexture("Common", string.Format("common_ico_stat_{0}", PR.GetBrand(brand1).ToLower()));
        }
        else if (arrBrand.Length == 2)
        {
            stone1.SetActive(false);
            stone2.SetActive(true);
            stone3.SetActive(false);

            PR.Brand brand1 = arrBrand[0];
            PR.Brand brand2 = arrBrand[1];

            // Child images are filled in array order, so child 0 shows the first brand and child 1
            // shows the second.
            Image image2 = stone2.transform.GetChild(0).GetComponent<Image>();
            image2.sprite = dUtils.GetSpriteFindInTexture("Common", string.Format("common_ico_stat_{0}", PR.GetBrand(brand1).ToLower()));

            image2 = stone2.transform.GetChild(1).GetComponent<Image>();
            image2.sprite = dUtils.GetSpriteFindInTexture("Common", string.Format("common_ico_stat_{0}", PR.GetBrand(brand2).ToLower()));
        }
        else if (arrBrand.Length == 3)
        {
            stone1.SetActive(false);
            stone2.SetActive(false);
            stone3.SetActive(true);

            PR.Brand brand1 = arrBrand[0];
            PR.Brand brand2 = arrBrand[1];
            PR.Brand brand3 = arrBrand[2];

            Image image3 = stone3.transform.GetChild(0).GetComponent<Image>();
            image3.sprite = dUtils.GetSpriteFindInTexture("Common", string.Format("common_ico_stat_{0}", PR.GetBrand(brand1).ToLower()));

            image3 = stone3.transform.GetChild(1).GetComponent<Image>();
            image3.sprite = dUtils.GetSpriteFindInTexture("Common", string.Format("common_ico_stat_{0}", PR.GetBrand(brand2).ToLower()));

            image3 = stone3.transform.GetChild(2).GetComponent<Image>();
            image3.sprite = dUtils.GetSpriteFindInTexture("Common", string.Format("common_ico_stat_{0}", PR.GetBrand(brand3).ToLower()));
        }
        #endregion
    }

    /// <summary>
    /// Taps on the row itself do nothing. The row's actions run through the btn*Touch handlers.
    /// </summary>
    public override void onClick()
    {
    }

    public void btnRankTouch()
    {
        PRUISound.Instance.playEffect(PRUISound.Effect.Btn_sub);

        // The rank view is created with an animation, and the callback passes it this row's song
        // so it can request that song's ranking.
        PRUI.Instance.AddViewWithAni(PRUI.UI_TYPE.SHOW_RANK, delegate(GameObject addView){
            addView.GetComponent<PRShowRankView>().InitView(_song);
        });
    }

    public void btnMissionTouch()
    {
        PRUISound.Instance.playEffect(PRUISound.Effect.Btn_sub);

        // The popup is created synchronously, so it can be given the song straight away.
        GameObject addView = PRUI.Instance.AddPopup("PRShowMissionPopup");
        addView.GetComponent<PRShowMissionPopup>().InitSong(_song);
    }

    public void btnPlayTouch()
    {
        PRUISound.Instance.playEffect(PRUISound.Effect.Btn_sub);

        // tutorial-step을 임시적으로 clear 한다.
        if (PRAccount.Instance.TutorialStep != -1)
        {
            // This runs only while a tutorial step is active (TutorialStep other than -1), and it
            // starts before the track is sent.
            PRTutorialScene.Instance.StartAnimation("clear_mask");
        }

        // 선택한 곡 보낸다.
        PRCatalog.Instance.SelectTrack(_song, delegate(int status, JObject json)
        {
            // The friend view opens whatever status the catalog reports; status is not checked
            // here.
            PRUI.Instance.AddViewWithAni(PRUI.UI_TYPE.SHOW_FRIEND);
        });
    }
}
