/*
 * PRStoneDescDialog shows one stone's description and sprite, then starts looping animations: the
 * light pulses and spins, and the stone bobs. PRStoneTblView builds seven rows and passes each
 * row's index to PRStoneCell.SetCell.
 */
using UnityEngine;
using UnityEngine.UI;
using static PR;

public class PRStoneDescDialog : dPopupDialog {
	
	public GameObject _imgLight;
	
	public GameObject _imgStone;
	
	public Text _txtDesc;
	
	Stone _stone;
	
	public void InitView(Stone stone)
	{
		_stone = stone;
		_txtDesc.text = PR.GetStoneDesc (stone);

		_imgStone.GetComponent<Image>().sprite = PR.GetStoneSprite(stone);
		_imgStone.GetComponent<Image>().SetNativeSize ();

		_imgLight.GetComponent<dAnimation>().FadeTo(1f, 0.3f, iTween.LoopType.pingPong, iTween.EaseType.linear, string.Empty, null, 0f);
		// The light turns 720 degrees about the z axis on an endless loop.
		_imgLight.GetComponent<dAnimation>().RotateTo(5f, new Vector3(0,0,720), iTween.LoopType.loop, iTween.EaseType.linear, string.Empty, null, 0f);
		_imgStone.GetComponent<dAnimation>().MoveTo(1f, new Vector3(0,-10,0), iTween.LoopType.pingPong, iTween.EaseType.linear, string.Empty, null, 0f, null);
		
	}
	
	
}



/**
 * PRStoneTblView
 * 
 * 파매스톤 테이블뷰
 */
public class PRStoneTblView : dTableView, dTableViewDelegate
{
	
	
	[Header("TableView")]
	[Space(5)]
	public GameObject _cell;

	
	void Awake ()
	{
		this.Delegate = this;
		
		invalidate ();
	}
	
	
	public int GetCellCount()
	{
		// Fixed at 7 rows, one for each family branch (0 to 6) in PRStoneCell.SetCell.
		return 7;
	}
	
	public Rect GetCellRect()
	{
		return _cell.GetComponent<RectTransform>().rect;
	}
	
	public GameObject GetCell(int index)
	{
		GameObject obj = Instantiate (_cell) as GameObject;
		PRStoneCell cell = obj.GetComponent<PRStoneCell> ();
		
		cell.SetCell (index);

		return obj;
	}
	
	public void FocusCellIndex(int index) 
	{
	}
	
	public void onCellClicked(dTableViewCell cell, int index)
	{
	}
}
