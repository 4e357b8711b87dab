/*
 * Lets the player find another user by friend tag, show that user's main card and profile, and
 * send them an invite. btnSearchTouch posts the tag to "findfriend", loads the reply into _friend,
 * swaps the search panel for the friend panel and calls InitFriend to fill it. btnTouch then
 * either posts "invite" with _friend's user ID and adds the friend to the parent's invite list, or
 * just closes the view.
 */
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;

public class PRFriendSearchView : dLayout
{
    public InputField editId;
    public GameObject viewSearch;
    public GameObject viewFriend;

    public PRFriendView parent;
    /// <summary>
    /// Replaced before each search request is sent, so a failed search leaves a fresh, unfilled
    /// PRFriend.
    /// </summary>
    PRFriend _friend;

    public dNumber numFCount, numFMaxCount;

    public GameObject viewCard, viewStatus1, viewStatus2, viewStatus3;

    public Text txtRank, txtNick, txtComment, txtPlayCount, txtLastPlay, txtSkill;
    public Image imgRank;

    // Use this for initialization
    void Start ()
    {
        viewSearch.SetActive(true);
        viewFriend.SetActive(false);
        _friend = new PRFriend();
    }

    public void btnSearchTouch()
    {
        _friend = null;
        _friend = new PRFriend();

        string friendtag = editId.text;
        if (friendtag.Length == 0) return;

        var data = new Newtonsoft.Json.Linq.JObject();
        data["friendtag"] = friendtag;

        MSHttpPost.Post(MS.URL("findfriend"), data, delegate(int status, Newtonsoft.Json.Linq.JObject json)
        {
            if (status == 1)
            {
                var dataroot = json["data"]["findfriend"];
                Newtonsoft.Json.Linq.JToken container;
                // Proceeds only when data.findfriend.friend exists and is a JSON object keyed by
                // user ID.
                if (dataroot.Value<Newtonsoft.Json.Linq.JObject>().TryGetValue("friend", out container) && container.Type == Newtonsoft.Json.Linq.JTokenType.Object)
                {
                    bool found = false;
                    // The loop breaks after the first property, so only one result is used; an
                    // empty object leaves found false.
                    foreach (var obj in container.Value<Newtonsoft.Json.Linq.JObject>())
                    {
                        //UIDをもっていない
                        var defaultJson = obj.Value.ToObject<Newtonsoft.Json.Linq.JObject>();
                        // The property key is copied in as "uid" before Init reads the record.
                        defaultJson["uid"] = obj.Key;

                        found = _friend.Init(defaultJson, PRFriend.FTYPE.INVITE);
                        break;
                    }
                    // If nothing was found or Init returned false, the search panel stays shown.
                    if (!found) return;

                    viewFriend.SetActive(true);
                    viewSearch.SetActive(false);
                    InitFriend();
                }
            }
        });
    }

    public void InitFriend()
    {
        if (_friend != null && _friend.Main_card != null)
        {
            var card = _friend.Main_card;
            // Passing false keeps the image's local layout instead of its world position once it
            // is moved under viewCard.
            card.GetImage(false).transform.SetParent(viewCard.transform, false);
            txtRank.text = _friend.Rank.ToString();
            txtNick.text = _friend.UserName;
            txtComment.text = _friend.Comment;
            txtPlayCount.text = dUtils.getComma((ulong)_friend.PlayCount);
            txtLastPlay.text = _friend.GetLastLogin();
            txtSkill.text = card.Skill.Name + "\n\n" + card.Skill.Descript;

            imgRank.sprite = dUtils.GetSpriteFindInTexture("Common/Common",
                string.Format("common_img_userrank_{0}_bg", PR.GetBrand(card.Brand)).ToLower());

            numFCount.initNumber(PRAccount.Instance.CountOfFriend);
            numFMaxCount.initNumber(PRAccount.Instance.CountOfFriendDeckCount);

            // Expects the main card to have at least three Status entries, one for each status
            // slot.
            var status = _friend.Main_card.Status[0];
            var obj = PR.GetStatusImage(status.Brand, status.Value);
            obj.transform.SetParent(viewStatus1.transform, false);

            status = _friend.Main_card.Status[1];
            obj = PR.GetStatusImage(status.Brand, status.Value);
            obj.transform.SetParent(viewStatus2.transform, false);

            status = _friend.Main_card.Status[2];
            obj = PR.GetStatusImage(status.Brand, status.Value);
            obj.transform.SetParent(viewStatus3.transform, false);
        }
    }

    public void btnTouch(bool isOk)
    {
        if (isOk)
        {
            var data = new Newtonsoft.Json.Linq.JObject();
            data["friendid"] = _friend.UserID;

            // On any status other than 1, nothing is added and the view stays open.
            MSHttpPost.Post(MS.URL("invite"), data, delegate(int status, Newtonsoft.Json.Linq.JObject json)
            {
                if (status == 1)
                {
                    PRUISound.Instance.playEffect(PRUISound.Effect.Btn_back, 5.0f);

                    parent.arrFriendInvite.Add(_friend);
                    // Sorting after the add puts the new invite into the parent's order.
                    parent.SortFriend();

                    PRUI.Instance.removeAniView();
                }
            });
        }
        else
        {
            PRUISound.Instance.playEffect(PRUISound.Effect.Btn_back, 5.0f);

            PRUI.Instance.removeAniView();            
        }
    }
}
