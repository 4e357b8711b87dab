/*
 * Recruit screen that lists three gacha rows in a dTableView and acts as that table's delegate.
 * initData reads the gacha banner image and link pairs from PRAccount.BannerTable into
 * _dictBanner, then invalidates the table. GetCell then builds each row from the _cell template
 * and passes it its type and banner. Start registers initData with PRAccount under this view and
 * runs it once, and OnDestroy removes that registration.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

using Newtonsoft.Json.Linq;

public class PRRecruitView : dLayout, dTableViewDelegate
{
	[Header("Title Sprite")]
	[Space(5)]
	public Sprite		_spPremium;
	public Sprite		_spPet;
	public Sprite		_spFPoint;
	[Space(5)]
	[Header("TableView")]
	public dTableView	_tblView;
	public GameObject	_cell;
	
	/// <summary>
	/// The values 0 to 2 double as row indices: FocusCellIndex casts the index directly, and
	/// GetCell uses the same order.
	/// </summary>
	public enum RECRUIT_TYPE
	{
		CARD_PREMIUM = 0,
		PET,
		CARD_POIN,
	}
	
	/// <summary>
	/// Keyed by recruit type. Entries come only from the card_gem, card_friend and pet keys, any
	/// other gacha key is ignored, and GetCell expects all three entries to be present.
	/// </summary>
	Dictionary<RECRUIT_TYPE, Pair<string,string>>	_dictBanner = new Dictionary<RECRUIT_TYPE, Pair<string,string>> ();
	
	void Start()
	{
		PRAccount.Instance.AddDelegate(this, initData);
		
		initData ();
	}
	
	void OnDestroy()
	{
		PRAccount.Instance.RemoveDelegate(this);
	}
	
	void initData()
	{
		_tblView.Delegate = this;
		
		// banner data (from server)
		JObject bannerTable = PRAccount.Instance.BannerTable;
		foreach( var item in bannerTable["gacha"].Value<JObject>() )
		{
			Pair<string,string> pair = new Pair<string, string>();
			pair.First = item.Value["img"].Value<string>();
			pair.Second = item.Value["link"].Value<string>();
			
			if( item.Key == "card_gem" )
			{
				// プレミアムカード
				_dictBanner[RECRUIT_TYPE.CARD_PREMIUM] = pair;
			}
			else if( item.Key == "card_friend" )
			{
				// フレンドカード
				_dictBanner[RECRUIT_TYPE.CARD_POIN] = pair;
			}
			else if( item.Key == "pet" )
			{
				_dictBanner[RECRUIT_TYPE.PET] = pair;
			}
		}
		
		_tblView.invalidate ();
	}
	
	public override void onResume()
	{
		_tblView.invalidate ();
	}
	
	public int GetCellCount ()
	{
		// Fixed at three rows, one for each RECRUIT_TYPE value.
		return 3;
	}
	
	public Rect GetCellRect()
	{
		return _cell.GetComponent<RectTransform>().rect;
	}
	
	public GameObject GetCell( int index )
	{
		GameObject ctCell = (GameObject)Instantiate(_cell);
		PRRecruitCell cell = ctCell.GetComponent<PRRecruitCell>();
		switch(index)
		{
		case 0:
			cell.SetCell(this, RECRUIT_TYPE.CARD_PREMIUM, _dictBanner[RECRUIT_TYPE.CARD_PREMIUM]);
			break;
		case 1:
			cell.SetCell(this, RECRUIT_TYPE.PET, _dictBanner[RECRUIT_TYPE.PET]);
			break;
		case 2:
			cell.SetCell(this, RECRUIT_TYPE.CARD_POIN, _dictBanner[RECRUIT_TYPE.CARD_POIN]);
			break;	
		}

        // チュートリアル用分岐
        if (index == 0) {
            // Any TutorialStep other than -1 is treated as a running tutorial, so building the
            // first row advances its animation.
            if(PRAccount.Instance.TutorialStep != -1) {
                // シーンに遷移したらアニメーション開始
                PRTutorialScene.Instance.NextAnimation();
            }
        }

		return ctCell;
	}
	
	public void FocusCellIndex( int index )
	{
		switch((RECRUIT_TYPE)index)
		{
		case RECRUIT_TYPE.CARD_PREMIUM:
			PRUI.Instance.SetTitleSub(_spPremium, null);
			break;
		case RECRUIT_TYPE.CARD_POIN:
			PRUI.Instance.SetTitleSub(_spFPoint, null);
			break;
		case RECRUIT_TYPE.PET:
			PRUI.Instance.SetTitleSub(_spPet, null);
			break;
		}
	}
	
	public void	onCellClicked(dTableViewCell cell, int index)
	{
	}
	
	
}
