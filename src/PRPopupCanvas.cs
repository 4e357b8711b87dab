using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using PR;
using PR.Domain.Entity.Card;
using PR.Domain.Entity.Deck;
using PR.Domain.Entity.Friend;
using PR.Domain.Entity.Gacha;
using PR.Domain.Entity.GachaCost;
using PR.Domain.Entity.Items;
using PR.Domain.Entity.Live;
using PR.Domain.Entity.Mail;
using PR.Domain.Entity.News;
using PR.Domain.Entity.Pet;
using PR.Domain.Entity.Products;
using PR.Domain.Entity.Released;
using PR.Domain.Entity.Social;
using PR.Domain.Entity.User;
using PR.Domain.Values;

/// <summary>
/// Parent canvas for popups. _viewBg is the dim backdrop that aniRemovePopup2 restores and hides
/// once the last popup closes.
/// </summary>
public class PRPopupCanvas : dLayout
{
    public GameObject _viewBg;

    // Use this for initialization
    void Start()
    {
        Debug.Log("PRPopupCanvas Start");
    }

    // Update is called once per frame
    void Update()
    {
    }
}
