/*
 * Drives the shared frame of the main screen: a top bar whose title, subtitle, back button and two
 * sort buttons are set per screen type by setTopBack, a bottom tab row, a background chosen from
 * the active view's name, and a second background image used as a transition overlay. The
 * transition helpers make that overlay transparent and hand the work to PRUI, and the finish
 * helpers hide it and turn touch input back on. The currency and stamina buttons open
 * PRDefaultDialog instances with this object as delegate. dialogOkTouch routes the OK press by the
 * dialog's Type string, so each string passed to initDialog must match one of its branches. Sort
 * button presses go to whichever PRSortDelegate the last setTopBack call stored.
 */
using System;
using System.Linq;
using System.Xml.Serialization;

using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


public class PRMainBackLayout : dLayout, dPopupDialogDelegate
{
    public GameObject mainContent;
    public GameObject viewBottom;
    public Image imgBg;
    /// <summary>
    /// Transition overlay: the ani helpers set its alpha to zero before calling PRUI, and aniFinish
    /// or aniFinshDialog deactivates it afterwards.
    /// </summary>
    public Image imgBg2;
    public dAnimation aniImgBg2;

    [Header("PRTopBack")]
    public GameObject _prTopBack;
    public GameObject _btnBack;
    public Image _imgTitle;
    public Image _imgSub;
    public Image _btnType;
    public Image _btnOrder;
    public dAnimation _aniTopback;

    [Header("  PRCard")]
    public Sprite _spTitleCardMain;
    public Sprite _spTitleDeco;
    public Sprite _spTitleEvolve;
    public Sprite _spTitlePet;
    public Sprite _spTitlePetEquip;
    public Sprite _spTitleSell;
    public Sprite _spTitleExchange;
    public Sprite _spTitleList;
    public Sprite _spTitleUnit;
    public Sprite _spTitleUnitCard;
    public Sprite _spTitlePetDeco;
    [Space(5)]
    public Sprite _spSubEvolve;
    public Sprite _spSubExchange;
    public Sprite _spSubPetSelect;
    public Sprite _spSubCardSelect;
    public Sprite _spSubCardBye;
    public Sprite _spSubPetBye;

    [Header("  PRRecruit")]
    public Sprite _spTitleRecruit;

    [Header("  PRShop")]
    public Sprite _spTitleShopMain;
    public Sprite _spTitleShopSong;
    public Sprite _spTitleShopItem;
    public Sprite _spTitleShopCoin;
    public Sprite _spTitleShopGem;

    [Header("  PRMenu")]
    public Sprite _spTitleMenuMain;
    public Sprite _spTitleMenuCollection1;
    public Sprite _spTitleMenuCollection2;
    public Sprite _spTitleMenuFriend;
    public Sprite _spTitleMenuSearch;
    public Sprite _spTitleMenuProfile;
    public Sprite _spTitleMenuNotice;
    public Sprite _spTitleMenuSupport;
    public Sprite _spTitleMenuCommunity;
    public Sprite _spTitleMenuLogin;
    public Sprite _spTitleMenuLoginCreate;
    public Sprite _spTitleMenuLoginFind;
    public Sprite _spTitleMenuOption;
    public Sprite _spTitleMenuCode;
    public Sprite _spTitleMenuRanking;
    public Sprite _spTitleMenuPrivacy;

    [Header("  PRShow")]
    public Sprite _spTitleShowFriend;
    public Sprite _spTitleShowUnit;
    public Sprite _spTitleShowRank;

    [Header("  PRResult")]
    public Sprite _spTitleResult;

    [Header("  BtnImg")]
    public Sprite _spBtnGrade;
    public Sprite _spBtnSortingDown;
    public Sprite _spBtnLevel;
    
    /// <summary>
    /// Receives sort button presses. Every setTopBack call replaces it, even with null, and a null
    /// value makes btnSort play its sound and do nothing else.
    /// </summary>
    private PRSortDelegate _sortDelegate;
    
    /// <summary>
    /// Returns _prTopBack, the container of the whole top bar, not the _btnBack button.
    /// </summary>
    public GameObject BtnBack
    {
        get { return _prTopBack; }
    }

    // Use this for initialization
    void Start()
    {
        dLog.Debug("Start PRMainBackLayout");

        // The first run only sets isLoginPlayBgm, so the main music is not started then; once the
        // flag is true, every later Start calls playMainMusic.
        if (PRUISound.Instance.isLoginPlayBgm == false)
        {
            PRUISound.Instance.isLoginPlayBgm = true;
        }
        else
        {
            PRUISound.Instance.playMainMusic();
        }

        // The first view added depends on PRApplication.IsResultView: RESULT when it is set,
        // otherwise MAIN.
        if (PRApplication.IsResultView)
            PRUI.Instance.AddView(PRUI.UI_TYPE.RESULT);
        else
            PRUI.Instance.AddView(PRUI.UI_TYPE.MAIN);
    }

    /// <summary>
    /// Chooses the background by the exact name of the view's GameObject. PRMainView shows the
    /// bottom bar and PRResultLayout hides it. Any other name switches the background to type 1 but
    /// leaves viewBottom as it was.
    /// </summary>
    public void InitBgImg(GameObject curView)
    {
        if (curView.name == "PRMainView")
        {
            imgBg.sprite = Resources.Load<Sprite>("Common/common_img_bg_type_5");
            viewBottom.SetActive(true);
        }
        else if (curView.name == "PRResultLayout")
        {
            imgBg.sprite = Resources.Load<Sprite>("Common/common_img_bg_type_1");
            viewBottom.SetActive(false);
        }
        else
        {
            imgBg.sprite = Resources.Load<Sprite>("Common/common_img_bg_type_1");
        }
    }

    public void aniAddView(PRUI.UI_TYPE type)
    {
        // Setting alpha to zero makes the overlay transparent before PRUI runs the transition.
        // aniAddViewWithRemove differs only in passing true to AddViewWithAni2.
        imgBg2.color = new Color(255, 255, 255, 0);
        PRUI.Instance.AddViewWithAni2(type, false);        
    }

    public void aniAddViewWithRemove(PRUI.UI_TYPE type)
    {
        imgBg2.color = new Color(255, 255, 255, 0);
        PRUI.Instance.AddViewWithAni2(type, true);        
    }

    /// <summary>
    /// Ends a transition: hides the overlay and turns UI touch back on through PRUI.
    /// </summary>
    public void aniFinish()
    {
        imgBg2.gameObject.SetActive(false);
        PRUI.Instance.SetUITouch(true);
    }

    /// <summary>
    /// Same as aniFinish, but first lets the dialog finish its own animation.
    /// </summary>
    public void aniFinshDialog(dPopupDialog dialog)
    {
        dialog.finishDialogAni();
        imgBg2.gameObject.SetActive(false);
        PRUI.Instance.SetUITouch(true);
    }

    /// <summary>
    /// The tuple carries the dialog, its delegate and the OK flag. A true Third calls
    /// dialogOkTouch, a false one calls dialogCancelTouch, and a null delegate skips both. The
    /// callback runs before Destroy, and Unity applies Destroy only at the end of the frame, so the
    /// delegate still receives a live dialog.
    /// </summary>
    public void aniRemovePopup(Tuple<dPopupDialog, dPopupDialogDelegate, bool> obj)
    {
        if (obj.Second != null)
        {
            if (obj.Third == true)
            {
                obj.Second.dialogOkTouch(obj.First);
            }
            else
            {
                obj.Second.dialogCancelTouch(obj.First);
            }            
        }

        // The dialog object is destroyed whether or not a delegate was notified.
        Destroy(obj.First.gameObject);
    }

    /// <summary>
    /// First is the popup to destroy. Second is an object with an Image and a viewBg child, and it
    /// is touched only when PRUI reports no popups left.
    /// </summary>
    public void aniRemovePopup2(Pair<GameObject, GameObject> pair)
    {
        Destroy(pair.First);

        // When PRUI's popup list is empty, this turns the Image back on for Second and for its
        // viewBg child, then deactivates Second.
        if (PRUI.Instance.GetArrPopup().Count <= 0)
        {
            pair.Second.GetComponent<Image>().enabled = true;
            pair.Second.transform.FindChild("viewBg").GetComponent<Image>().enabled = true;
            pair.Second.SetActive(false);
        }        
    }

    /// <summary>
    /// Makes the overlay transparent, then has PRUI remove the current view with its animation,
    /// passing changeScene through unchanged.
    /// </summary>
    public void aniRemoveView(bool changeScene)
    {
        imgBg2.color = new Color(255, 255, 255, 0);
        PRUI.Instance.RemoveViewWithAni(changeScene);
    }
    
    /// <summary>
    /// Each call first resets the bar to a default: bar shown, back button, subtitle and both sort
    /// buttons hidden, title at y -16. Each case then turns on only what its screen needs. Screens
    /// that show a subtitle raise the title to y -10. For example, CARD_EVOLVE shows the back
    /// button, subtitle and both sort buttons with the grade and sort-down sprites, and raises the
    /// title. A type with no case keeps the default and the previous title sprite.
    /// </summary>
    public void setTopBack(PRSortDelegate Delegate, PRUI.UI_TYPE type)
    {
        _prTopBack.SetActive(true);
        _btnBack.SetActive(false);

        _imgSub.gameObject.SetActive(false);
        _btnType.gameObject.SetActive(false);
        _btnOrder.gameObject.SetActive(false);

        _imgTitle.transform.localPosition = new Vector3(0, -16, 0);

        // The delegate is stored before the switch, so screens that hide the sort buttons still
        // replace the old delegate.
        _sortDelegate = Delegate;
        
        switch (type)
        {
            // MAIN and SHOW_MAIN hide the whole bar and leave the title sprite unchanged.
            case PRUI.UI_TYPE.MAIN :
                _prTopBack.SetActive(false);
                break;
                #region Recruit
            case PRUI.UI_TYPE.RECRUIT:
                _imgTitle.sprite = _spTitleRecruit;
                break;
                #endregion

                #region Card
            case PRUI.UI_TYPE.CARD_MAIN:
                _imgTitle.sprite = _spTitleCardMain;
                break;
            case PRUI.UI_TYPE.CARD_UNIT:
                _btnBack.SetActive(true);
                _imgTitle.sprite = _spTitleUnit;
                break;
            case PRUI.UI_TYPE.CARD_UNIT_SELECT:
                _btnBack.SetActive(true);
                _imgSub.gameObject.SetActive(true);
                _btnType.gameObject.SetActive(true);
                _btnOrder.gameObject.SetActive(true);
                _btnType.sprite = _spBtnGrade;
                _btnOrder.sprite = _spBtnSortingDown;
                _imgTitle.transform.localPosition = new Vector3(0, -10, 0);
                _imgTitle.sprite = _spTitleUnitCard;
                _imgSub.sprite = _spSubCardSelect;
                break;
            case PRUI.UI_TYPE.CARD_DECO:
                _btnBack.SetActive(true);
                _imgSub.gameObject.SetActive(true);
                _btnType.gameObject.SetActive(true);
                _btnOrder.gameObject.SetActive(true);
                _btnType.sprite = _spBtnGrade;
                _btnOrder.sprite = _spBtnSortingDown;
                _imgTitle.transform.localPosition = new Vector3(0, -10, 0);
                _imgTitle.sprite = _spTitleDeco;
                _imgSub.sprite = _spSubCardSelect;
                break;
            // CARD_DECO2 shows the subtitle but no sort buttons, unlike CARD_DECO.
            case PRUI.UI_TYPE.CARD_DECO2:
                _btnBack.SetActive(true);
                _imgSub.gameObject.SetActive(true);
                _imgTitle.transform.localPosition = new Vector3(0, -10, 0);
                _imgTitle.sprite = _spTitleDeco;
                _imgSub.sprite = _spSubCardSelect;
                break;
            case PRUI.UI_TYPE.CARD_EVOLVE:
                _btnBack.SetActive(true);
                _imgSub.gameObject.SetActive(true);
                _btnType.gameObject.SetActive(true);
                _btnOrder.gameObject.SetActive(true);
                _btnType.sprite = _spBtnGrade;
                _btnOrder.sprite = _spBtnSortingDown;
                _imgTitle.transform.localPosition = new Vector3(0, -10, 0);
                _imgTitle.sprite = _spTitleEvolve;
                _imgSub.sprite = _spSubEvolve;
                break;
            case PRUI.UI_TYPE.CARD_PET:
                _btnBack.SetActive(true);
                _imgSub.gameObject.SetActive(true);
                _btnType.gameObject.SetActive(true);
                _btnOrder.gameObject.SetActive(true);
                _btnType.sprite = _spBtnGrade;
                _btnOrder.sprite = _spBtnSortingDown;
                _imgTitle.transform.localPosition = new Vector3(0, -10, 0);
                _imgTitle.sprite = _spTitlePet;
                _imgSub.sprite = _spSubPetSelect;
                break;
            case PRUI.UI_TYPE.CARD_PET_EQUIP:
                _btnBack.SetActive(true);
                _imgSub.gameObject.SetActive(true);
                _btnType.gameObject.SetActive(true);
                _btnOrder.gameObject.SetActive(true);
                _btnType.sprite = _spBtnGrade;
                _btnOrder.sprite = _spBtnSortingDown;
                _imgTitle.transform.localPosition = new Vector3(0, -10, 0);
                _imgTitle.sprite = _spTitlePetEquip;
                _imgSub.sprite = _spSubPetSelect;
                break;
            case PRUI.UI_TYPE.CARD_BYE:
                _btnBack.SetActive(true);
                _imgSub.gameObject.SetActive(true);
                _btnType.gameObject.SetActive(true);
                _btnOrder.gameObject.SetActive(true);
                _btnType.sprite = _spBtnGrade;
                _btnOrder.sprite = _spBtnSortingDown;
                _imgTitle.transform.localPosition = new Vector3(0, -10, 0);
                _imgTitle.sprite = _spTitleSell;
                _imgSub.sprite = _spSubCardBye;
                break;
            case PRUI.UI_TYPE.CARD_LIST:
                _btnBack.SetActive(true);
                _imgSub.gameObject.SetActive(true);
                _btnType.gameObject.SetActive(true);
                _btnOrder.gameObject.SetActive(true);
                _btnType.sprite = _spBtnGrade;
                _btnOrder.sprite = _spBtnSortingDown;
                _imgTitle.transform.localPosition = new Vector3(0, -10, 0);
                _imgTitle.sprite = _spTitleList;
                _imgSub.sprite = _spSubCardSelect;
                break;
            case PRUI.UI_TYPE.CARD_EXCHANGE:
                _btnBack.SetActive(true);
                _imgSub.gameObject.SetActive(true);
                _btnType.gameObject.SetActive(true);
                _btnOrder.gameObject.SetActive(true);
                _btnType.sprite = _spBtnGrade;
                _btnOrder.sprite = _spBtnSortingDown;
                _imgTitle.transform.localPosition = new Vector3(0, -10, 0);
                _imgTitle.sprite = _spTitleExchange;
                _imgSub.sprite = _spSubExchange;
                break;
            // CARD_RESULT keeps the back button hidden, while CARD_RESULT_PET shows it.
            case PRUI.UI_TYPE.CARD_RESULT:
                _imgTitle.sprite = _spTitleResult;
                break;
            case PRUI.UI_TYPE.CARD_RESULT_PET:
                _btnBack.SetActive(true);
                _imgTitle.sprite = _spTitlePetDeco;
                break;
                #endregion
                #region Shop
            case PRUI.UI_TYPE.SHOP_MAIN:
                _imgTitle.sprite = _spTitleShopMain;
                break;
            case PRUI.UI_TYPE.SHOP_MUSIC:
                _btnBack.SetActive(true);
                _imgTitle.sprite = _spTitleShopSong;
                break;
            case PRUI.UI_TYPE.SHOP_ITEM:
                _btnBack.SetActive(true);
                _imgTitle.sprite = _spTitleShopItem;
                break;
            case PRUI.UI_TYPE.SHOP_COIN:
                _btnBack.SetActive(true);
                _imgTitle.sprite = _spTitleShopCoin;
                break;
            case PRUI.UI_TYPE.SHOP_GEM:
                _btnBack.SetActive(true);
                _imgTitle.sprite = _spTitleShopGem;
                break;
                #endregion
                #region Menu
            case PRUI.UI_TYPE.MENU_MAIN:
                _imgTitle.sprite = _spTitleMenuMain;
                break;
            case PRUI.UI_TYPE.MENU_COLLECT_1:
                _btnBack.SetActive(true);
                _imgTitle.sprite = _spTitleMenuCollection1;
                break;
            case PRUI.UI_TYPE.MENU_COLLECT_2:
                _btnBack.SetActive(true);
                _imgTitle.sprite = _spTitleMenuCollection2;
                break;
            // MENU_FRIEND is the only menu screen with sort buttons. Its type button uses the
            // level sprite, and since it has no subtitle the title stays at -16.
            case PRUI.UI_TYPE.MENU_FRIEND:
                _btnBack.SetActive(true);
                _btnType.gameObject.SetActive(true);
                _btnType.sprite = _spBtnLevel;
                _btnOrder.gameObject.SetActive(true);
                _btnOrder.sprite = _spBtnSortingDown;
                _imgTitle.sprite = _spTitleMenuFriend;
                break;
            case PRUI.UI_TYPE.MENU_FRIEND_SEARCH:
                _btnBack.SetActive(true);
                _imgTitle.sprite = _spTitleMenuSearch;
                break;
            case PRUI.UI_TYPE.MENU_PROFILE:
                _btnBack.SetActive(true);
                _imgTitle.sprite = _spTitleMenuProfile;
                break;
            case PRUI.UI_TYPE.MENU_NOTICE:
                _btnBack.SetActive(true);
                _imgTitle.sprite = _spTitleMenuNotice;
                break;
            case PRUI.UI_TYPE.MENU_SUPPORT:
                _btnBack.SetActive(true);
                _imgTitle.sprite = _spTitleMenuSupport;
                break;
            case PRUI.UI_TYPE.MENU_COMMUNITY:
                _btnBack.SetActive(true);
                _imgTitle.sprite = _spTitleMenuCommunity;
                break;
            case PRUI.UI_TYPE.MENU_LOGIN:
                _btnBack.SetActive(true);
                _imgTitle.sprite = _spTitleMenuLogin;
                break;
            case PRUI.UI_TYPE.MENU_LOGIN_CREATE:
                _btnBack.SetActive(true);
                _imgTitle.sprite = _spTitleMenuLoginCreate;
                break;
            case PRUI.UI_TYPE.MENU_LOGIN_FIND:
                _btnBack.SetActive(true);
                _imgTitle.sprite = _spTitleMenuLoginFind;
                break;
            case PRUI.UI_TYPE.MENU_SETTING:
                _btnBack.SetActive(true);
                _imgTitle.sprite = _spTitleMenuOption;
                break;
            case PRUI.UI_TYPE.MENU_CODE:
                _btnBack.SetActive(true);
                _imgTitle.sprite = _spTitleMenuCode;
                break;
            case PRUI.UI_TYPE.MENU_RANK:
                _btnBack.SetActive(true);
                _imgTitle.sprite = _spTitleMenuRanking;
                break;
            case PRUI.UI_TYPE.MENU_PRIVACY:
                _btnBack.SetActive(true);
                _imgTitle.sprite = _spTitleMenuPrivacy;
                break;
                #endregion
                #region Show
            case PRUI.UI_TYPE.SHOW_MAIN:
                _prTopBack.SetActive(false);
                break;
            case PRUI.UI_TYPE.SHOW_RANK:
                _btnBack.SetActive(true);
                _imgTitle.sprite = _spTitleShowRank;
                break;
            case PRUI.UI_TYPE.SHOW_FRIEND:
                _btnBack.SetActive(true);
                _imgTitle.sprite = _spTitleShowFriend;
                break;
            case PRUI.UI_TYPE.SHOW_UNIT:
                _btnBack.SetActive(true);
                _imgTitle.sprite = _spTitleShowUnit;
                break;
                #endregion
            case PRUI.UI_TYPE.RESULT:
                _btnBack.SetActive(false);
                _imgTitle.sprite = _spTitleResult;
                break;
        }
        // Both images are resized for every type, including hidden images and the cases that hide
        // the bar.
        _imgTitle.SetNativeSize();
        _imgSub.SetNativeSize();
    }

    public void setTitleSub(Sprite title, Sprite sub)
    {
        // A null argument keeps the current sprite and size, so either image can be changed on its
        // own.
        if (title != null)
        {
            _imgTitle.sprite = title;
            _imgTitle.SetNativeSize();
        }

        if (sub != null)
        {
            _imgSub.sprite = sub;
            _imgSub.SetNativeSize();
        }
    }

    /// <summary>
    /// Index 0 means the type button, and any other index is treated as the order button. The sound
    /// plays even when no delegate is set.
    /// </summary>
    public void btnSort(int index)
    {
        PRUISound.Instance.playEffect(PRUISound.Effect.Btn_sub);

        if (_sortDelegate != null)
        {
            Image pressedBtn = null;
            if (index == 0)
            {
                pressedBtn = _btnType;
            }
            else
            {
                pressedBtn = _btnOrder;
            }
            _sortDelegate.setSortType(pressedBtn, index);
        }
    }

    public void btnBackTouch()
    {
        PRUISound.Instance.playEffect(PRUISound.Effect.Btn_back, 5.0f);

        // Plays the back sound first, then has PRUI remove the current view with its animation.
        PRUI.Instance.removeAniView();
    }

    public void btnItemTouch()
    {
        PRUISound.Instance.playEffect(PRUISound.Effect.Btn_main);

        PRUI.Instance.AddPopup("PRItemPopup");
    }

    public void btnTopInfoTouch()
    {
        PRUISound.Instance.playEffect(PRUISound.Effect.Btn_main);

        PRUI.Instance.AddPopup("PRMainTopInfoPopup", false);
    }

    public void btnStaminaTouch()
    {
        PRUISound.Instance.playEffect(PRUISound.Effect.Btn_main);

        // When current stamina already reaches the maximum, this shows a notice with an empty Type
        // instead of offering a purchase, and that Type matches no branch in dialogOkTouch.
        if (PRAccount.Instance.MaximalStamina <= PRAccount.Instance.CurrentStamina)
        {
            GameObject default_popup = PRUI.Instance.AddDialog("PRDefaultDialog", this);
            PRDefaultDialog default_comp = default_popup.GetComponent<PRDefaultDialog>();
            default_comp.initDialog(string.Empty, false, "既にスタミナが最大値になりました。");
        }
        else
        {
            // The price comes from the stamina-full product and is formatted into the prompt. The
            // Stamina type sends the OK press to the purchase branch of dialogOkTouch.
            PRProduct staminaFull_Info = PRShop.Instance.GetProductStaminaFull();
            GameObject default_popup = PRUI.Instance.AddDialog("PRDefaultDialog", this);
            string str = string.Format("{0}ジェムを使用してスタミナを回復しますか？", staminaFull_Info.Price);
            PRDefaultDialog default_comp = default_popup.GetComponent<PRDefaultDialog>();
            default_comp.initDialog("PRMainBackLayout_Stamina", true, str);
        }
    }

    /// <summary>
    /// The Coin and Cash prompts only ask for confirmation; on OK, dialogOkTouch opens SHOP_COIN or
    /// SHOP_GEM.
    /// </summary>
    public void btnGoldTouch()
    {
        PRUISound.Instance.playEffect(PRUISound.Effect.Btn_main);

        GameObject default_popup = PRUI.Instance.AddDialog("PRDefaultDialog", this);
        PRDefaultDialog default_comp = default_popup.GetComponent<PRDefaultDialog>();
        default_comp.initDialog("PRMainBackLayout_Coin", true, "コインをチャージしますか？");
    }

    public void btnCashTouch()
    {
        PRUISound.Instance.playEffect(PRUISound.Effect.Btn_main);

        GameObject default_popup = PRUI.Instance.AddDialog("PRDefaultDialog", this);
        PRDefaultDialog default_comp = default_popup.GetComponent<PRDefaultDialog>();
        default_comp.initDialog("PRMainBackLayout_Cash", true, "ジェムをチャージしますか？");
    }
    
    public void btnBottomTouch(int index)
    {
        PRUISound.Instance.playEffect(PRUISound.Effect.Btn_main);

        // Tabs 1 to 5 open the card, recruit, main, shop and menu views. Any other index plays the
        // sound and does nothing.
        switch (index)
        {
            case 1:
                PRUI.Instance.AddViewWithAni(PRUI.UI_TYPE.CARD_MAIN, true);
                break;
            case 2:
                PRUI.Instance.AddViewWithAni(PRUI.UI_TYPE.RECRUIT, true);
                break;
            case 3:
                PRUI.Instance.AddViewWithAni(PRUI.UI_TYPE.MAIN, true);
                break;
            case 4:
                PRUI.Instance.AddViewWithAni(PRUI.UI_TYPE.SHOP_MAIN, true);
                break;
            case 5:
                PRUI.Instance.AddViewWithAni(PRUI.UI_TYPE.MENU_MAIN, true);
                break;
        }
    }

    /// <summary>
    /// Dispatches on dialog.Type, the string given to initDialog, so both sides must use the same
    /// text or the OK press is ignored.
    /// </summary>
    public void dialogOkTouch(dPopupDialog dialog)
    {
        if (dialog.Type == "PRMainBackLayout_Stamina")
        {
            // Fetches the product again instead of reusing the one from btnStaminaTouch, then
            // compares cash with its price. With a price of 10 and cash of 5, the else branch
            // opens a Cash-typed prompt whose OK leads to the gem shop.
            PRProduct staminaFull_Info = PRShop.Instance.GetProductStaminaFull();

            if (PRAccount.Instance.Cash >= staminaFull_Info.Price)
            {
                PRShop.Instance.BuyProductOthers(typeof(PRProduct),
                    delegate(int status, JObject json)
                    {
                        // Only status 1 shows the success notice, which has no delegate; any other
                        // status shows nothing from here.
                        if (status == 1)
                        {
                            GameObject default_popup = PRUI.Instance.AddDialog("PRDefaultDialog", null);
                            PRDefaultDialog default_comp = default_popup.GetComponent<PRDefaultDialog>();
                            default_comp.initDialog(string.Empty, false, string.Format("スタミナがチャージされました。"));
                        }
                    });
            }
            else
            {
                // Uses the Cash type so that OK on this prompt reaches the branch below and opens
                // SHOP_GEM.
                GameObject default_popup = PRUI.Instance.AddDialog("PRDefaultDialog", this);
                PRDefaultDialog default_comp = default_popup.GetComponent<PRDefaultDialog>();
                default_comp.initDialog("PRMainBackLayout_Cash", true, "ジェムが足りません。\nジェムをチャージしますか？");
            }
        }
        else if (dialog.Type == "PRMainBackLayout_Cash")
        {
             // Unlike btnBottomTouch, these branches call AddViewWithAni with a single argument.
             PRUI.Instance.AddViewWithAni(PRUI.UI_TYPE.SHOP_GEM);
        }
        else if (dialog.Type == "PRMainBackLayout_Coin")
        {
             PRUI.Instance.AddViewWithAni(PRUI.UI_TYPE.SHOP_COIN);
        }

    }

    /// <summary>
    /// Empty, so cancelling any dialog opened with this object as delegate has no effect.
    /// </summary>
    public void dialogCancelTouch(dPopupDialog dialog)
    {
    }
}
