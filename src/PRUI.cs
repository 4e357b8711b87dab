/*
 * Runs a single stack-based screen navigator for the game's menu UI, plus a separate layer for
 * popups and dialogs. Full-screen views are built from layouts named by UI_TYPE, placed under
 * MainBack's content area and pushed onto _arrViewStack; only the top entry is kept active.
 * Animated moves switch off the EventSystem and slide views with dAnimation, which calls back into
 * methods on MainBack's GameObject by name when each tween ends. AddViewWithAni and ChangeGameView
 * store a pending handler in _addViewHandler, and AddViewWithAni2 later calls it with the new view
 * and clears it. Popups and dialogs go on a lazily built popup canvas whose shared background is
 * kept just beneath the newest child.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PRUI : dAdapter {
    /// <summary>
    /// Receives the view that was just added, or null when RemoveViewWithAni clears everything for
    /// a scene change.
    /// </summary>
    public delegate void ResponseHandler(GameObject addView);


    public enum UI_TYPE { 
		MAIN,	RECRUIT,	CARD_MAIN,		CARD_UNIT,		CARD_UNIT_SELECT,		CARD_DECO,		CARD_DECO2,		CARD_EVOLVE,		CARD_PET,		CARD_PET_EQUIP,
		CARD_BYE,		CARD_LIST,		CARD_EXCHANGE,		CARD_RESULT,		CARD_RESULT_PET,		SHOP_MAIN,		SHOP_MUSIC,		SHOP_ITEM,
		SHOP_COIN,		SHOP_GEM,		MENU_MAIN,		MENU_COLLECT_1,		MENU_COLLECT_2,		MENU_FRIEND,		MENU_FRIEND_SEARCH,		MENU_PROFILE,
		MENU_NOTICE,		MENU_SUPPORT,		MENU_COMMUNITY,		MENU_LOGIN,		MENU_LOGIN_CREATE,		MENU_LOGIN_FIND,		MENU_SETTING,		MENU_CODE,		MENU_RANK,		MENU_PRIVACY,		
		SHOW_MAIN,  SHOW_RANK, SHOW_FRIEND, SHOW_UNIT,
        RESULT
	};

    /// <summary>
    /// Lazily created with new on first access to Instance, so there is one shared navigator and
    /// not a scene component.
    /// </summary>
    private static PRUI _instance;
    public static PRUI Instance
    {
        get { if (_instance == null) _instance = new PRUI(); return _instance; }
    }

    /// <summary>
    /// Built on first use by the Popup getter, then reused.
    /// </summary>
    private PRPopupCanvas _popup;
    private PRCanvas _canvas;
    private EventSystem _eventSystem;

    private PRMainBackLayout _mainBack;
    private ResponseHandler _addViewHandler;
    /// <summary>
    /// Navigation history; the last element is the visible view and every view below it is set
    /// inactive.
    /// </summary>
    private List<GameObject> _arrViewStack = new List<GameObject>();

    public PRMainBackLayout MainBack
    {
        get { return _mainBack; }
        set { _mainBack = value; }
    }
    
    /// <summary>
    /// Built once from the PRPopupCanvas prefab and placed as the sibling right after the child
    /// named "PRCanvas" under dCanvas.main. For example, if "PRCanvas" is child 2, the popup canvas
    /// goes to index 3. If no such child exists, nIndex stays at childCount and the popup canvas
    /// ends up last.
    /// </summary>
    public PRPopupCanvas Popup
    {
        get {
            if(_popup == null)
            {
                Canvas dCanvas = global::dCanvas.main;

                int nIndex = dCanvas.transform.childCount;
                for (int i = 0 ; i < dCanvas.transform.childCount ; i++)
                {
                    Transform child = dCanvas.transform.GetChild(i);

                    if (child.name == "PRCanvas")
                    {
                        nIndex = i + 1;
                        break;
                    }
                }

                GameObject objPopupCanvas = Resources.Load<GameObject>("Prefab/PRPopupCanvas");
                objPopupCanvas = Object.Instantiate(objPopupCanvas) as GameObject;
                objPopupCanvas.transform.SetParent(global::dCanvas.main.transform, false);
                objPopupCanvas.transform.SetSiblingIndex(nIndex);
                _popup = objPopupCanvas.GetComponent<PRPopupCanvas>();
            }

            // Reached only when the instantiated prefab has no PRPopupCanvas component; null is
            // still returned.
            if (_popup == null)
            {
                dLog.Error("PRPopupCanvas is Null. Not Found PRCanvas");
            }

          
            return _popup; 
        }
    }

    public PRCanvas MainCanvas
    {
        get
        {
            if (_canvas == null)
            {
                // The search runs only while nothing is cached, so later calls return the same
                // instance.
                _canvas = Object.FindObjectOfType<PRCanvas>();
            }
            return _canvas;
        }
    }
	
	public static void Integrate(){
		Instance.Integration ();
	}
	
	/// <summary>
	/// Only forgets the stacked views; it does not destroy their GameObjects.
	/// </summary>
	public void Integration(){				
		this._arrViewStack.Clear();
	}
	
	public void setMainback(PRMainBackLayout main) {
		this._mainBack = main;
	}

    public void SetUITouch(bool isTouch)
    {
        // The EventSystem is looked up again on every call. Disabling it blocks all UI input,
        // which is how the animated moves below keep taps out while a tween runs.
        _eventSystem = Object.FindObjectOfType<EventSystem>();
        _eventSystem.enabled = isTouch;
    }

	public void SetTopBack(PRSortDelegate Delegate, PRUI.UI_TYPE type) {
		MainBack.setTopBack(Delegate, type);
	}

    public void SetTitleSub(Sprite title, Sprite sub)
    {
        MainBack.setTitleSub(title, sub);
    }

    /// <summary>
    /// Hides the current top before building the new view, even when isAddStack is false. In that
    /// case the new view is not tracked, so the stack-based remove methods can never reveal or
    /// destroy it.
    /// </summary>
    public GameObject AddView(string viewName, bool isAddStack)
    {
        if (this._arrViewStack.Count > 0)
        {
            GameObject view = this._arrViewStack[this._arrViewStack.Count - 1];
            view.SetActive(false);
        }

		GameObject objView = PRApplication.Instance.GetLayout (viewName);
		GameObject objAddView = MainBack.AddLayout(MainBack.mainContent.gameObject, objView);
		// Marks the object so that GetArrView can find it later.
		objAddView.AddComponent<PRViewComponent> ();
		objAddView.name = viewName;
        MainBack.InitBgImg(objAddView);

        if (isAddStack)
        {
            _arrViewStack.Add(objAddView);
        }
		return objAddView;
    }

    /// <summary>
    /// Unlike the string overload, this stores the type on PRViewComponent, wires the top bar, and
    /// always pushes the view.
    /// </summary>
    public GameObject AddView(UI_TYPE type)
    {
        if (this._arrViewStack.Count > 0)
        {
            GameObject view = this._arrViewStack[this._arrViewStack.Count - 1];
            view.SetActive(false);
        }
        
        GameObject objView = PRApplication.Instance.GetLayout(GetviewName(type));
        GameObject objAddView = MainBack.AddLayout(MainBack.mainContent.gameObject, objView);
        objAddView.AddComponent<PRViewComponent>();
        objAddView.GetComponent<PRViewComponent>().Type = type;
        objAddView.name = GetviewName(type);

        PRSortDelegate view_delegate = null;

        // The first component that implements PRSortDelegate becomes the top bar's delegate. If
        // there is none, null is passed.
        MonoBehaviour[] arrView = objAddView.GetComponents<MonoBehaviour>();
        foreach (MonoBehaviour mono in arrView)
        {
            view_delegate = mono as PRSortDelegate;
            if (view_delegate != null)
            {
                break;
            }
        }

        PRUI.Instance.SetTopBack(view_delegate, objAddView.GetComponent<PRViewComponent>().Type);
        MainBack.InitBgImg(objAddView);
        _arrViewStack.Add(objAddView);
   

        return objAddView;
    }

    public void AddViewWithAni(UI_TYPE type)
    {
        AddViewWithAni(type, false, null);
    }

    public void AddViewWithAni(UI_TYPE type, bool allRemove)
    {
        AddViewWithAni(type, allRemove, null);
    }

    public void AddViewWithAni(UI_TYPE type, ResponseHandler addView)
    {
        AddViewWithAni(type, false, addView);
    }


    /// <summary>
    /// Does nothing on an empty stack or when the top view already has the requested type. It only
    /// starts the slide-out; building the next view is left to the named callback, which receives
    /// type as its parameter.
    /// </summary>
    public void AddViewWithAni(UI_TYPE type, bool allRemove, ResponseHandler addViewHandler)
    {
        if (this._arrViewStack.Count > 0)
        {
            // Stored before the same-type check, so it stays pending until AddViewWithAni2 or
            // RemoveViewWithAni calls it.
            _addViewHandler = addViewHandler;

            GameObject view = this._arrViewStack[this._arrViewStack.Count - 1];

            if(view.GetComponent<PRViewComponent>().Type == type)
            {
                return;
            }

            // Input stays off here; nothing in this method turns it back on.
            SetUITouch(false);

            MainBack.imgBg2.gameObject.SetActive(true);

            MainBack.aniImgBg2.FadeTo(0.5f, 0.8f, iTween.EaseType.linear, "", null, 0f);

            string method = "aniAddView";
            if (allRemove)
            {
                method = "aniAddViewWithRemove";
            }

            // Assumes the top view already carries a dAnimation component. Views pushed by
            // AddViewWithAni2 with a type other than MAIN get one added.
            dAnimation animation = view.GetComponent<dAnimation>();
            // Slides the current view 1000 units right over 0.5 s. When the tween ends, the chosen
            // method name is invoked on MainBack's GameObject with type.
            animation.MoveTo(0.5f, new Vector3(1000f, 0f, 0f), iTween.LoopType.none, iTween.EaseType.easeInBack, method, MainBack.gameObject, 0f, type);

            // An inactive top bar is snapped off-screen instead of tweened, so it starts from the
            // same x = -1000 either way.
            if (MainBack._aniTopback.gameObject.activeSelf)
            {
                MainBack._aniTopback.MoveTo(0.5f, new Vector3(-1000f, 0f, 0f), iTween.EaseType.easeInBack, "", null, 0f);
            }
            else
            {
                MainBack._aniTopback.transform.localPosition = new Vector3(-1000, 0f, 0f);
            }
        }
    }

    /// <summary>
    /// Second half of an animated push. It optionally clears the whole stack, then builds the view
    /// the same way as AddView(UI_TYPE).
    /// </summary>
    public void AddViewWithAni2(UI_TYPE type, bool allRemove)
    {
        if (allRemove)
        {
            removeAllView();
        }

        if (this._arrViewStack.Count > 0)
        {
            GameObject view = this._arrViewStack[this._arrViewStack.Count - 1];
            view.SetActive(false);
        }

        GameObject objView = PRApplication.Instance.GetLayout(GetviewName(type));
        GameObject objAddView = MainBack.AddLayout(MainBack.mainContent.gameObject, objView);
        objAddView.AddComponent<PRViewComponent>();
        objAddView.GetComponent<PRViewComponent>().Type = type;
        objAddView.name = GetviewName(type);

        PRSortDelegate view_delegate = null ;

        MonoBehaviour[] arrView = objAddView.GetComponents<MonoBehaviour>();
        foreach(MonoBehaviour mono in arrView)
        {
            view_delegate = mono as PRSortDelegate;
            if (view_delegate != null)
            {
                break;
            }
        }
        
        PRUI.Instance.SetTopBack(view_delegate, type);

        MainBack.InitBgImg(objAddView);


        // MAIN appears in place, with no slide. Input is restored and the dim background hidden at
        // once, because no "aniFinish" callback is scheduled for it.
        if(type != UI_TYPE.MAIN)
        {
            // Other views start off-screen at x = 1000 and tween to 0 while the top bar returns to
            // 0. A dAnimation is added first if the prefab lacks one.
            objAddView.transform.localPosition = new Vector3(1000f, 0f, 0f);
            MainBack._aniTopback.MoveTo(0.5f, new Vector3(0f, 0f, 0f), iTween.EaseType.easeInBack, "", null, 0f);

            dAnimation animation = objAddView.GetComponent<dAnimation>();
            if (animation == null)
                animation = objAddView.AddComponent<dAnimation>();


            animation.MoveTo(0.5f, new Vector3(0f, 0f, 0f), iTween.EaseType.easeInBack, "aniFinish", MainBack.gameObject, 0f);
        }
        else
        {
            SetUITouch(true);
            MainBack.imgBg2.gameObject.SetActive(false);
        }

        _arrViewStack.Add(objAddView);

        // The pending handler fires once with the new view and is then cleared, so a later push
        // does not call it again.
        if (_addViewHandler != null)
        {
            _addViewHandler(objAddView);
            _addViewHandler = null;
        }
    }

    /// <summary>
    /// With changeScene, every view is destroyed and the pending handler is called with null but
    /// not cleared; the stack is then empty, so the pop below is skipped.
    /// </summary>
    public void RemoveViewWithAni(bool changeScene)
    {
        if (changeScene)
        {
            removeAllView();

            if (_addViewHandler != null)
            {
                _addViewHandler(null);
            }
        }

        // Pops the top view. This requires at least two entries, because the element below is read
        // right after the removal.
        if (this._arrViewStack.Count > 0)
        {
			GameObject objView = this._arrViewStack[this._arrViewStack.Count - 1];
			Object.Destroy(objView);
			// Object.Destroy only takes effect at the end of the frame, so the list entry is
			// removed explicitly to keep the stack accurate at once.
			this._arrViewStack.Remove(objView);
            
			objView = this._arrViewStack[this._arrViewStack.Count - 1];
            objView.SetActive(true);
            
            PRSortDelegate view_delegate = null;

            MonoBehaviour[] arrView = objView.GetComponents<MonoBehaviour>();
            foreach (MonoBehaviour mono in arrView)
            {
                view_delegate = mono as PRSortDelegate;
                if (view_delegate != null)
                {
                    break;
                }
            }

            PRUI.Instance.SetTopBack(view_delegate, objView.GetComponent<PRViewComponent>().Type);
            

            MainBack.InitBgImg(objView);
			// Lets every dLayout in the revealed view refresh after being hidden, including nested
			// layouts.
			dLayout[] arrLayout = objView.GetComponentsInChildren<dLayout> ();
			foreach (dLayout layout in arrLayout) {
				layout.onResume ();
			}

            // Tweens to x = 0 so that a view slid out earlier comes back into place. "aniFinish"
            // is invoked on MainBack when it ends.
            MainBack._aniTopback.MoveTo(0.5f, new Vector3(0f, 0f, 0f), iTween.EaseType.easeInBack, "", null, 0f);
            dAnimation animation = objView.GetComponent<dAnimation>();
            animation.MoveTo(0.5f, new Vector3(0f, 0f, 0f), iTween.EaseType.easeInBack, "aniFinish", MainBack.gameObject, 0f);
        }
    }
    /// <summary>
    /// Returns string.Empty for any type without a case. Several types share a layout name, for
    /// example each of CARD_UNIT_SELECT, CARD_DECO and CARD_LIST maps to "PRCardListLayout", so the
    /// name alone does not identify the type.
    /// </summary>
    public string GetviewName(UI_TYPE type)
    {
        string viewName = string.Empty;

        switch (type)
        {
            case UI_TYPE.MAIN:
                viewName = "PRMainView";
                break;
            case UI_TYPE.RECRUIT:
                viewName = "PRRecruitView";
                break;
            case UI_TYPE.CARD_MAIN:
                viewName = "PRCardLayout";
                break;
            case UI_TYPE.CARD_UNIT:
                viewName = "PRCardUnitLayout";
                break;
            case UI_TYPE.CARD_UNIT_SELECT:
                viewName = "PRCardListLayout";
                break;
            case UI_TYPE.CARD_DECO:
                viewName = "PRCardListLayout";
                break;
            case UI_TYPE.CARD_DECO2:
                viewName = "PRCardDecoView";
                break;
            case UI_TYPE.CARD_EVOLVE:
                viewName = "PRCardListLayout";
                break;
            case UI_TYPE.CARD_PET:
                viewName = "PRCardListLayout";
                break;
            case UI_TYPE.CARD_PET_EQUIP:
                viewName = "PRCardListLayout";
                break;
            case UI_TYPE.CARD_BYE:
                viewName = "PRCardListLayout";
                break;
            case UI_TYPE.CARD_LIST:
                viewName = "PRCardListLayout";
                break;
            case UI_TYPE.CARD_EXCHANGE:
                viewName = "PRCardListLayout";
                break;
            case UI_TYPE.CARD_RESULT:
                viewName = "PRCardResultView";
                break;
            case UI_TYPE.CARD_RESULT_PET:
                viewName = "PRCardResultView";
                break;
            case UI_TYPE.SHOP_MAIN:
                viewName = "PRShopView";
                break;
            case UI_TYPE.SHOP_MUSIC:
                viewName = "PRSongShopView";
                break;
            case UI_TYPE.SHOP_ITEM:
                viewName = "PRItemShopView";
                break;
            case UI_TYPE.SHOP_COIN:
                viewName = "PRGoldView";
                break;
            case UI_TYPE.SHOP_GEM:
                viewName = "PRCashView";
                break;
            case UI_TYPE.MENU_MAIN:
                viewName = "PRMenuView";
                break;
            case UI_TYPE.MENU_COLLECT_1:
                viewName = "PRCardCollectionView";
                break;
            case UI_TYPE.MENU_COLLECT_2:
                viewName = "PRCardCollectionView2";
                break;
            case UI_TYPE.MENU_FRIEND:
                viewName = "PRFriendView";
                break;
            case UI_TYPE.MENU_FRIEND_SEARCH:
                viewName = "PRFriendSearchView";
                break;
            case UI_TYPE.MENU_PROFILE:
                viewName = "PRProfileDialog";
                break;
            case UI_TYPE.MENU_NOTICE:
                viewName = "PRWebView";
                break;
            case UI_TYPE.MENU_SUPPORT:
                viewName = "PRWebView";
                break;
            case UI_TYPE.MENU_COMMUNITY:
                viewName = "PRWebView";
                break;
            case UI_TYPE.MENU_LOGIN:
                viewName = "PRGameSaveCreateView";
                break;
            case UI_TYPE.MENU_LOGIN_CREATE:
                viewName = "PRGameSaveCreateShakeView";
                break;
            case UI_TYPE.MENU_LOGIN_FIND:
                viewName = "PRGameSaveFindView";
                break;
            case UI_TYPE.MENU_SETTING:
                viewName = "PRSettingView";
                break;
            case UI_TYPE.MENU_CODE:
                viewName = "PRCodeView";
                break;
            case UI_TYPE.MENU_RANK:
                viewName = "PRMemberRankView";
                break;
            case UI_TYPE.MENU_PRIVACY:
                viewName = "PRPrivacyView";
                break;
            case UI_TYPE.SHOW_MAIN:
                viewName = "PRShowView";
                break;
            case UI_TYPE.SHOW_RANK:
                viewName = "PRShowRankView";
                break;
            case UI_TYPE.SHOW_FRIEND:
                viewName = "PRShowFriendView";
                break;
            case UI_TYPE.SHOW_UNIT:
                viewName = "PRShowUnitView";
                break;
            case UI_TYPE.RESULT:
                viewName = "PRResultLayout";
                break;
        }

        return viewName;
    }

    /// <summary>
    /// GetComponentsInChildren without includeInactive skips inactive objects, so views hidden
    /// lower in the stack are left out. Views added with isAddStack false are included when active.
    /// </summary>
    public List<GameObject> GetArrView()
    {
		PRViewComponent[] arrView = this._mainBack.mainContent.GetComponentsInChildren<PRViewComponent>();
		List<GameObject> listView = new List<GameObject>();
		foreach (PRViewComponent view in arrView) {
			listView.Add(view.gameObject);
		}

        return listView;
    }

    /// <summary>
    /// Matches the GameObject name set when the view was added and returns the first hit, or null
    /// if none matches. Views that share a layout name are not told apart.
    /// </summary>
    public GameObject GetView(string name)
    {
        List<GameObject> listView = this.GetArrView();
        GameObject findView = null;

        foreach (GameObject view in listView)
        {
            if (view.name == name)
            {
		        findView = view;
                break;
            }
        }

        return findView;
    }

    /// <summary>
    /// Needs at least two stacked views. It slides the top one out and invokes "aniRemoveView" with
    /// true, keeping addViewHandler pending for a later push.
    /// </summary>
    public void ChangeGameView(ResponseHandler addViewHandler)
    {
        if (this._arrViewStack.Count > 1)
        {
            _addViewHandler = addViewHandler;

            SetUITouch(false);

            MainBack.imgBg2.gameObject.SetActive(true);

            GameObject view = this._arrViewStack[this._arrViewStack.Count - 1];

            MainBack.aniImgBg2.FadeTo(0.5f, 0.8f, iTween.EaseType.linear, "", null, 0f);

            // A dAnimation is added if missing, so this path does not depend on the prefab having
            // one.
            dAnimation animation = view.GetComponent<dAnimation>();
            if (animation == null)
                animation = view.AddComponent<dAnimation>();

            animation.MoveTo(0.5f, new Vector3(1000, 0f, 0f), iTween.LoopType.none, iTween.EaseType.easeInBack, "aniRemoveView", MainBack.gameObject, 0f, true);

            if (MainBack._aniTopback.gameObject.activeSelf)
            {
                MainBack._aniTopback.MoveTo(0.5f, new Vector3(-1000f, 0f, 0f), iTween.EaseType.easeInBack, "", null, 0f);
            }
            else
            {
                MainBack._aniTopback.transform.localPosition = new Vector3(-1000, 0f, 0f);
            }

        }
    }

    /// <summary>
    /// Iterates from the top down and removes each entry as it is destroyed, leaving the stack
    /// empty.
    /// </summary>
    public void removeAllView()
    {
        if (this._arrViewStack.Count > 0)
        {
            for (int i = _arrViewStack.Count - 1; i >= 0; i--)
            {
                GameObject view = _arrViewStack[i];
                Object.Destroy(view);
                this._arrViewStack.Remove(view);
            }
        }
    }

    public void removeAniView()
    {
        removeAniView(1);
    }

    /// <summary>
    /// Requires that at least one view remain below the removed ones (Count - removeCount &gt; 0).
    /// The top view is animated out, and the removeCount - 1 views directly below it are destroyed
    /// at once.
    /// </summary>
    public void removeAniView(int removeCount)
    {


        if (this._arrViewStack.Count - removeCount > 0)
        {
            SetUITouch(false);

            MainBack.imgBg2.gameObject.SetActive(true);

            GameObject view = this._arrViewStack[this._arrViewStack.Count - 1];

            MainBack.aniImgBg2.FadeTo(0.5f, 0.8f, iTween.EaseType.linear, "", null, 0f);

            dAnimation animation = view.GetComponent<dAnimation>();

            // The false argument, against true in ChangeGameView, is what "aniRemoveView" receives
            // to tell the two cases apart.
            animation.MoveTo(0.5f, new Vector3(1000, 0f, 0f), iTween.LoopType.none, iTween.EaseType.easeInBack, "aniRemoveView", MainBack.gameObject, 0f, false);
            
            if (MainBack._aniTopback.gameObject.activeSelf)
            {
                MainBack._aniTopback.MoveTo(0.5f, new Vector3(-1000f, 0f, 0f), iTween.EaseType.easeInBack, "", null, 0f);
            }
            else
            {
                MainBack._aniTopback.transform.localPosition = new Vector3(-1000, 0f, 0f);
            }

            // Example: with stack [A,B,C,D] and removeCount 3, index 4-3=1 removes B, leaving
            // [A,C,D]. Then index 3-2=1 removes C, leaving [A,D]. The loop stops, and A sits under
            // D while D slides away.
            for (; removeCount > 1; removeCount--)
            {
                GameObject removeView = _arrViewStack[_arrViewStack.Count - removeCount];
                Object.Destroy(removeView);
                this._arrViewStack.Remove(removeView);
            }
        }
    }

    /// <summary>
    /// An instant pop with no animation that keeps at least one view. Unlike RemoveViewWithAni, it
    /// does not rewire the top bar for the revealed view.
    /// </summary>
    public void removeView()
    {
        if (this._arrViewStack.Count > 1)
        {
            GameObject view = this._arrViewStack[this._arrViewStack.Count - 1];
			Object.Destroy(view);
			this._arrViewStack.Remove(view);
            
            view = this._arrViewStack[this._arrViewStack.Count - 1];
            
            view.SetActive(true);

            MainBack.InitBgImg(view);

            dLayout[] arrLayout = view.GetComponentsInChildren<dLayout>();
            foreach (dLayout layout in arrLayout)
            {
                layout.onResume();
            }
        }
    }


    public GameObject AddDialog(string childName)
    {
        return AddDialog(childName, null);
    }

    public GameObject AddDialog(string childName, dPopupDialogDelegate delegateView)
    {
        return AddDialog(childName, delegateView, false);
    }

    /// <summary>
    /// Needs a prefab with a dPopupDialog component. Unlike views, the layout comes from
    /// dApplication.Instance.GetLayout.
    /// </summary>
    public GameObject AddDialog(string childName, dPopupDialogDelegate delegateView, bool isAni)
    {
        Popup.gameObject.SetActive(true);

        GameObject objView = dApplication.Instance.GetLayout(childName);
        GameObject objChild = Object.Instantiate(objView) as GameObject;
        objChild.transform.SetParent(Popup.transform, false);
        objChild.name = childName;
        dPopupDialog dialog = objChild.GetComponent<dPopupDialog>();
        dialog.EnableAni = isAni;
        dialog.Type = childName;
        dialog.Delegate = delegateView;

        // Called by the dialog when it is removed, so the popup canvas can hide itself or move its
        // background.
        dialog._componentDelegate = FinishRemovePopup;

        // The new child is the last sibling, so moving _viewBg to one index below it leaves the
        // background directly beneath the newest dialog.
        Popup._viewBg.transform.SetSiblingIndex(objChild.transform.GetSiblingIndex() - 1);

        if (isAni)
        {
            objChild.transform.localPosition = new Vector3(1000f, 0, 0f);

            dAnimation animation = objChild.AddComponent<dAnimation>();
            // The dialog starts at x = 1000 and slides in. Input is switched off here and is not
            // restored by this method; "aniFinshDialog" receives the dialog.
            animation.MoveTo(0.5f, new Vector3(0f, 0f, 0f), iTween.EaseType.easeInBack, "aniFinshDialog", this.MainBack.gameObject, 0.0f, dialog);

            SetUITouch(false);
        }


        return objChild;
    }

    /// <summary>
    /// The tuple holds the dialog, its delegate, and whether it should animate out. The animated
    /// path swaps the third item for isOk so that "aniRemovePopup" knows which answer to deliver.
    /// </summary>
    public void removeDialog(Tuple<dPopupDialog, dPopupDialogDelegate, bool> dialog, bool isOk)
    {
        PRUISound.Instance.playEffect(PRUISound.Effect.Btn_sub);

        GameObject objView = dialog.First.gameObject;
        dPopupDialogDelegate view_delegate = dialog.Second;

        if (dialog.Third)
        {
            Tuple<dPopupDialog, dPopupDialogDelegate, bool> tuple = new Tuple<dPopupDialog, dPopupDialogDelegate, bool>();
            tuple.First = dialog.First;
            tuple.Second = dialog.Second;
            tuple.Third = isOk;

            dAnimation animation = objView.AddComponent<dAnimation>();
            animation.MoveTo(0.5f, new Vector3(1000, 0f, 0f), iTween.EaseType.easeInBack, "aniRemovePopup", this.MainBack.gameObject, 0.0f, tuple);
        }
        else
        {
            // The delegate is told before Destroy, so it can still read the dialog's state.
            if (view_delegate != null)
            {
                if (isOk)
                {
                    view_delegate.dialogOkTouch(dialog.First);
                }
                else
                {
                    view_delegate.dialogCancelTouch(dialog.First);
                }
            }

            Object.Destroy(dialog.First.gameObject);
        }
    }

    public GameObject AddPopup(string childName)
    {
        return AddPopup(childName, false);
    }
    /// <summary>
    /// Same placement as AddDialog, but the PRPopupComponent is added at runtime, so any prefab can
    /// be shown. It is this component that GetArrPopup and GetPopup look for.
    /// </summary>
    public GameObject AddPopup(string childName, bool isAni)
    {
        Popup.gameObject.SetActive(true);

        GameObject objView = dApplication.Instance.GetLayout(childName);
        GameObject objChild = Object.Instantiate(objView) as GameObject;
        objChild.transform.SetParent(Popup.transform, false);
        objChild.name = childName;
        PRPopupComponent popup = objChild.AddComponent<PRPopupComponent>();
        popup._componentDelegate = FinishRemovePopup;
        popup.EnableAni = isAni;

        Popup._viewBg.transform.SetSiblingIndex(objChild.transform.GetSiblingIndex() - 1);

        if (isAni)
        {
            objChild.transform.localPosition = new Vector3(1000f, 0, 0f);

            dAnimation animation = objChild.AddComponent<dAnimation>();
            animation.MoveTo(0.5f, new Vector3(0f, 0f, 0f), iTween.EaseType.easeInBack, "aniFinish", this.MainBack.gameObject, 0.0f);

            SetUITouch(false);
        }


        return objChild;
    }

    public List<PRPopupComponent> GetArrPopup()
    {
        // Only active objects carrying PRPopupComponent are returned, in hierarchy order, so the
        // last element is the topmost popup.
        PRPopupComponent[] arrPopup = Popup.GetComponentsInChildren<PRPopupComponent>();

        return new List<PRPopupComponent>(arrPopup);
    }

    public GameObject GetPopup(string name)
    {
        List<PRPopupComponent> listPopup = GetArrPopup();
        GameObject findView = null;

        foreach (PRPopupComponent view in listPopup)
        {
            if (view.gameObject.name == name)
            {
                findView = view.gameObject;
                break;
            }
        }

        return findView;
    }

    

    /// <summary>
    /// Destroys every tracked popup and hides the canvas. Touching Popup here builds the canvas if
    /// it does not exist yet.
    /// </summary>
    public void removeAllPopup()
    {
        List<PRPopupComponent> listPopup = GetArrPopup();

        if (listPopup.Count > 0)
        {

            for (int i = listPopup.Count - 1; i >= 0; i--)
            {
                PRPopupComponent popup = listPopup[i];
                Object.Destroy(popup.gameObject);
            }
        }

        Popup.gameObject.SetActive(false);

    }

    public void removePopup(GameObject popup)
    {
        removePopup(popup, false);
    }

    /// <summary>
    /// The animated path hands both the popup and the canvas to "aniRemovePopup2", which runs after
    /// the 0.5 s slide.
    /// </summary>
    public void removePopup(GameObject popup, bool isAni)
    {
        if (isAni)
        {
            Pair<GameObject, GameObject> pair = new Pair<GameObject, GameObject>();
            pair.First = popup;
            pair.Second = Popup.gameObject;

            dAnimation animation = popup.AddComponent<dAnimation>();
            animation.MoveTo(0.5f, new Vector3(1000, 0f, 0f), iTween.EaseType.easeInBack, "aniRemovePopup2", this.MainBack.gameObject, 0.0f, pair);
        }
        else
        {
            Object.Destroy(popup);

            List<PRPopupComponent> listPopup = GetArrPopup();
            // Once no popups are found, the Image on the canvas and on its "viewBg" child is
            // enabled again and the canvas is hidden.
            if (listPopup.Count <= 0)
            {
                Popup.gameObject.GetComponent<Image>().enabled = true;
                Popup.gameObject.transform.FindChild("viewBg").GetComponent<Image>().enabled = true;

                Popup.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Completion callback given to popups and dialogs. It hides the canvas when none remain;
    /// otherwise it moves the background just below the topmost remaining popup.
    /// </summary>
    private void FinishRemovePopup()
    {
        List<PRPopupComponent> listPopup = GetArrPopup();
        if (listPopup.Count <= 0)
        {
            Popup.gameObject.SetActive(false);
        }
        else
        {
            PRPopupComponent popup = listPopup[listPopup.Count - 1];
            Popup._viewBg.transform.SetSiblingIndex(popup.transform.GetSiblingIndex() - 1);
        }
    }

}
