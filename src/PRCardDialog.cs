/*
 * Builds one multi-purpose card/pet popup whose layout is picked by an INFO_TYPE value: setType
 * creates a shared PRCardPetInfoView (except for name changes), turns on one sub-panel, sizes the
 * main panel and chooses which buttons act as btnOk and btnCancel, then calls init(). The close
 * handler and finishDialogAni both hand the dialog's tuple to PRUI.removeDialog; when _closeAni is
 * false, finishDialogAni rewires the chosen buttons so OK passes true and cancel passes false.
 * Start and the close handler also step the tutorial when one is running.
 */
using UnityEngine;
using UnityEngine.UI;

public class PRCardDialog : dPopupDialog
{
    [Header(" Sub")]
    public GameObject _mainPan;
    public GameObject _panDefault;
    public GameObject _panCardInfo;
    public GameObject _panPetInfo;
    public GameObject _panEquip;
    public GameObject _panSell;
    public GameObject _panExchange;
    public GameObject _panChangeName;

    public INFO_TYPE _dialog_type;

    /// <summary>
    /// When set to false through CloseAni, finishDialogAni replaces the listeners on btnOk and
    /// btnCancel; when true it leaves them as they are.
    /// </summary>
    bool _closeAni = true;

    public bool CloseAni
    {
        set{ _closeAni = value;}
    }

    public string UnitName
    {
        // Reads the text of the first InputField found under the change-name panel, so it only
        // holds user input after a CHANGE_NAME dialog.
        get{ return _panChangeName.GetComponentInChildren<InputField>().text;}
    }

    void Start()
    {
        // A TutorialStep of -1 skips the tutorial hook; any other value advances the tutorial
        // animation as soon as the dialog starts.
        if(PRAccount.Instance.TutorialStep != -1)
        {
            PRTutorialScene.Instance.NextAnimation();
        }
    }

    public enum INFO_TYPE{
        CARD_INFO,
        CARD_EXCHANGE,
        CARD_RESULT,
        CARD_SELL,  
        CARD_EVOLVE,
        CARD_DETAIL,
        CARD_DETAIL_2,
        PET_RESULT,
        PET_INFO,
        PET_EQUIP,
		PET_CHANGE,
		PET_SELL,
        PET_DETAIL_1,
        PET_DETAIL_2,
        CHANGE_NAME,
        STONE_RESULT,
    }

    /// <summary>
    /// The info view is created, parented with worldPositionStays false and filled before the
    /// switch, so each case only has to position and rename it. For example, CARD_SELL and PET_SELL
    /// both show _panSell, size the main panel to 690x600, place the view at (0, 280) and bind
    /// Btn_Sell as btnOk.
    /// </summary>
    public void setType<T>(INFO_TYPE type, T target)
    {
        _dialog_type = type;

        GameObject target_obj = null;

        // CHANGE_NAME shows no card or pet, so target_obj stays null and only the CHANGE_NAME
        // case, which never touches it, runs with it.
        if (type != PRCardDialog.INFO_TYPE.CHANGE_NAME) 
		{
            target_obj = getGameObject ("PRCardPetInfoView");
			target_obj.transform.SetParent (_mainPan.transform, false);
			target_obj.GetComponent<PRCardPetInfoView> ().setInfo<T> (type, target);
		}
        switch (type)
		{
		case INFO_TYPE.PET_DETAIL_1:
			{
				_panDefault.SetActive (true);
				_mainPan.GetComponent<RectTransform> ().sizeDelta = new Vector2 (690, 454);
                target_obj.name = "(pet) info";
				target_obj.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (0, 186);
			}
			break;
        case INFO_TYPE.CARD_DETAIL:
            {
                _panDefault.SetActive(true);
                _mainPan.GetComponent<RectTransform>().sizeDelta = new Vector2(690, 540);
                target_obj.name = "(card) info";
                target_obj.GetComponent<RectTransform>().anchoredPosition = new Vector2(-13, 245);
            }
            break;
        case INFO_TYPE.CARD_DETAIL_2:
			{
				_panDefault.SetActive (true);
				_mainPan.GetComponent<RectTransform> ().sizeDelta = new Vector2 (690, 500);
				target_obj.name = "(card) info";
				target_obj.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (0, 186);
			}
            break;
		case INFO_TYPE.PET_DETAIL_2:
			{
				_panDefault.SetActive (true);
				_mainPan.GetComponent<RectTransform> ().sizeDelta = new Vector2 (690, 500);
                target_obj.name = "(pet) info";
				target_obj.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (0, 186);
			}
			break;
        case INFO_TYPE.CARD_INFO:
            {
                _panCardInfo.SetActive(true);
                _mainPan.GetComponent<RectTransform>().sizeDelta = new Vector2(690, 540);
                btnOk = _panCardInfo.transform.FindChild("Btn_Select").GetComponent<Button>();
                target_obj.name = "(card) info";
                target_obj.GetComponent<RectTransform>().anchoredPosition = new Vector2(-13, 245);
            }
            break;
        case INFO_TYPE.PET_INFO:
            {
                _panPetInfo.SetActive(true);
                _mainPan.GetComponent<RectTransform>().sizeDelta = new Vector2(690, 422);
                // If the pet already has a card equipped, the Equip button is disabled, but it is
                // still assigned to btnOk below.
                if ((target as PRPet).EquippedCard != null)
                {
                    _panPetInfo.transform.FindChild ("Btn_Equip").GetComponent<UnityEngine.UI.Button> ().interactable = false;
                }
                btnOk = _panPetInfo.transform.FindChild("Btn_Equip").GetComponent<Button>();
                // PET_INFO is the only case that also assigns btnCancel, using Btn_Deco.
                btnCancel = _panPetInfo.transform.FindChild("Btn_Deco").GetComponent<Button>();
                target_obj.name = "(pet) info";
                target_obj.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 170);
            }
            break;
        case INFO_TYPE.PET_EQUIP:
            {
                _panEquip.SetActive(true);
                _mainPan.GetComponent<RectTransform>().sizeDelta = new Vector2(690, 545);
                btnOk = _panEquip.transform.FindChild("Btn_OK").GetComponent<Button>();
                target_obj.name = "(pet) equip";
                target_obj.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 282);
            }
            break;
        case INFO_TYPE.CARD_SELL:
        case INFO_TYPE.PET_SELL:
            {
                _panSell.SetActive(true);
                _mainPan.GetComponent<RectTransform>().sizeDelta = new Vector2(690, 600);
                btnOk = _panSell.transform.FindChild("Btn_Sell").GetComponent<Button>();
                target_obj.name = "(sell) target";
                target_obj.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 280);
            }
            break;
        case INFO_TYPE.CARD_EXCHANGE:
            {
                _panExchange.SetActive(true);
                _mainPan.GetComponent<RectTransform>().sizeDelta = new Vector2(690, 600);
                btnOk = _panExchange.transform.FindChild("Btn_Exchange").GetComponent<Button>();
                target_obj.name = "(exchange) target";
                target_obj.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 280);
            }
            break;
		case INFO_TYPE.STONE_RESULT:
			{
				_panDefault.SetActive (true);
				_mainPan.GetComponent<RectTransform> ().sizeDelta = new Vector2 (690, 500);
				target_obj.name = "(stone) info";
				target_obj.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (0, 182);
			}
			break;
        case INFO_TYPE.CHANGE_NAME:
            {
                _panChangeName.SetActive(true);
                _mainPan.GetComponent<RectTransform>().sizeDelta = new Vector2(690, 400);
                btnOk = _panChangeName.transform.FindChild("Btn_Select").GetComponent<Button>();
            }
            break;
        // PET_CHANGE activates no panel and leaves the main panel size unchanged; only the info
        // view set up above and init() apply.
        case INFO_TYPE.PET_CHANGE:
            {
            
            }
            break;
        case INFO_TYPE.CARD_EVOLVE:
            {
                _panDefault.SetActive(true);
                _mainPan.GetComponent<RectTransform>().sizeDelta = new Vector2(690, 500);
                target_obj.name = "(card) info";
                target_obj.GetComponent<RectTransform>().anchoredPosition = new Vector2(-13, 245);
            }
            break;
        }
        // Runs after the switch, once btnOk and btnCancel have been picked for the chosen layout.
        init();
    }

    public void onClickedClose()
    {
        // Nulling Second, the dPopupDialogDelegate slot, means removeDialog gets the tuple without
        // a delegate, and the dialog is removed with false.
        Tuple<dPopupDialog, dPopupDialogDelegate, bool> tuple = gameObject.GetComponent<dPopupDialog>().GetDialog();
        tuple.Second = null;
        PRUI.Instance.removeDialog(tuple, false);

        if(PRAccount.Instance.TutorialStep != -1)
        {
            switch(PRAccount.Instance.TutorialStep)
            {
                // Only tutorial step 11 advances the animation on close; other steps do nothing.
                case 11:
                    {
                        PRTutorialScene.Instance.NextAnimation();
                    }
                    break;
            }
        }
    }

    public void EndEdit(string text)
    {
    }

    public override void finishDialogAni()
    {
        if(!_closeAni)
        {
            Tuple<dPopupDialog, dPopupDialogDelegate, bool> tuple = GetDialog ();
            // A new tuple is used so that Third can be false without changing the dialog's own
            // tuple; First and Second are copied across.
            Tuple<dPopupDialog, dPopupDialogDelegate, bool> result_tuple = new Tuple<dPopupDialog, dPopupDialogDelegate, bool> ();
            result_tuple.First = tuple.First;
            result_tuple.Second = tuple.Second;
            result_tuple.Third = false;
            if(btnOk != null)
            {
                // Existing listeners are cleared first, so each button calls removeDialog once,
                // with true for OK and false for cancel.
                btnOk.onClick.RemoveAllListeners ();
                btnOk.onClick.AddListener (() => {
                    PRUI.Instance.removeDialog (result_tuple, true);
                });
            }
            if(btnCancel != null)
            {
                btnCancel.onClick.RemoveAllListeners ();
                btnCancel.onClick.AddListener (() => {
                    PRUI.Instance.removeDialog (result_tuple, false);
                });
            }
        }
    }
}
