/*
 * Song list screen for one catalog group and difficulty. It asks PRCatalog for matching tracks and
 * feeds them to a dTableView, acting as that table's delegate. It also updates the difficulty
 * buttons, the group label sprite and the per-difficulty new-track marks. Awake restores group and
 * difficulty from the track in the current game data and registers InitTrack as PRCatalog's
 * refresh callback; OnDestroy unregisters it. The catalog popup opened from btnSpecialTouch
 * receives this view as its Parent.
 */
using UnityEngine;
using UnityEngine.UI;


public class PRShowView : dLayout, dTableViewDelegate
{
	
	public Image _viewButton;
	public GameObject _txtEmptyEvent;
	/// <summary>
	/// Indexed by MS.Difficulty; only EASY, NORMAL and HARD (0–2) are used, so the array needs at
	/// least three entries.
	/// </summary>
	public GameObject[] _arrImgNew;

	private PRTrack[] _arrSong = null;

	private MS.Difficulty _curDifficulty = MS.Difficulty.EASY;
	private MS.CatalogGroup _curGroup = MS.CatalogGroup.NORMAL;

	#region View_Volume
	[Space(5)]
	[Header("TableView")]
	public dTableView _tblView;
	public GameObject _cell;
	#endregion

	/// <summary>
	/// Only stores the group; the screen reflects it once InitCatalog and InitTrack run.
	/// </summary>
	public MS.CatalogGroup CurGroup
	{
		set { 
			_curGroup = value; 
		}
	}

	void Awake()
	{
		if(PRCatalog.Instance.GameData != null)
		{
			PRTrack track = PRCatalog.Instance.GameData.Track;
			_curDifficulty = track.Difficulty;
			_curGroup = track.Group;
		}

		// Starts looping ping-pong fades on the three new-track marks; InitCatalog later decides
		// which of them are visible.
		_arrImgNew[(int)MS.Difficulty.EASY].GetComponent<dAnimation>().FadeTo(0.7f, 0.3f, iTween.LoopType.pingPong, iTween.EaseType.linear, string.Empty, null);
		_arrImgNew[(int)MS.Difficulty.NORMAL].GetComponent<dAnimation>().FadeTo(0.7f, 0.3f, iTween.LoopType.pingPong, iTween.EaseType.linear, string.Empty, null);
		_arrImgNew[(int)MS.Difficulty.HARD].GetComponent<dAnimation>().FadeTo(0.7f, 0.3f, iTween.LoopType.pingPong, iTween.EaseType.linear, string.Empty, null);

		PRCatalog.Instance.AddDelegate(this, InitTrack);

		// initDifficulty already calls InitTrack, so during Awake the track list is built twice,
		// the second time after InitCatalog.
		initDifficulty((int)_curDifficulty);

		InitCatalog();
		InitTrack();
	}

	public void InitTrack()
	{
		_arrSong = PRCatalog.Instance.GetTracks(_curGroup, _curDifficulty);

		_tblView.Delegate = this;
		_tblView.EnableAni = true;
		_tblView.invalidate();

		// The empty-event text appears only for the EVENT group with zero tracks; other empty
		// groups just show an empty table.
		if(_curGroup == MS.CatalogGroup.EVENT && _arrSong.Length == 0)
		{
			_txtEmptyEvent.SetActive(true);
		}else
		{
			_txtEmptyEvent.SetActive(false);
		}
	}

	void OnDestroy()
	{
		PRCatalog.Instance.RemoveDelegate(this);
	}

	#region dTableViewDelegate implementation
	public int GetCellCount()
	{
		if(null == _arrSong)
		{
			return 0;
		}
		return _arrSong.Length;
	}
	
	public Rect GetCellRect()
	{
		return _cell.GetComponent<RectTransform>().rect;
	}

	/// <summary>
	/// Instantiates a fresh copy of the _cell template for each requested index. While a tutorial
	/// is running (step not -1), building cell 0 advances the tutorial animation.
	/// </summary>
	public GameObject GetCell(int index)
	{
		GameObject cell = GameObject.Instantiate (_cell) as GameObject;
		PRShowCell showCell = cell.GetComponent<PRShowCell> ();

		showCell.SetCell (_arrSong [index]);

		if (index == 0 && PRAccount.Instance.TutorialStep != -1) {
			PRTutorialScene.Instance.NextAnimation ();
		}

		return cell;
	}

	public void FocusCellIndex(int index)
	{
	}

	public void onCellClicked(dTableViewCell cell, int index){
	}
	#endregion
	
	/// <summary>
	/// Buttons call this with the difficulty as an int. The chosen difficulty's button is disabled
	/// so it reads as current; EXTREME matches no branch and leaves the button states as they were.
	/// The button sound plays even when Awake is the caller.
	/// </summary>
	public void initDifficulty(int selectDifficulty)
	{
		PRUISound.Instance.playEffect(PRUISound.Effect.Btn_sub);

		_curDifficulty = (MS.Difficulty)selectDifficulty;

		Button btnEasy = _viewButton.transform.FindChild ("btnEasy").GetComponent<Button>();
		Button btnNormal = _viewButton.transform.FindChild ("btnNormal").GetComponent<Button>();
		Button btnHard = _viewButton.transform.FindChild ("btnHard").GetComponent<Button>();

		if (_curDifficulty == MS.Difficulty.EASY) {
			btnEasy.interactable = false;
			btnNormal.interactable = true;
			btnHard.interactable = true;
		}else if(_curDifficulty == MS.Difficulty.NORMAL)
		{
			btnEasy.interactable = true;
			btnNormal.interactable = false;
			btnHard.interactable = true;
		}else if(_curDifficulty == MS.Difficulty.HARD)
		{
			btnEasy.interactable = true;
			btnNormal.interactable = true;
			btnHard.interactable = false;
		}

		InitTrack();
	}

	public void InitCatalog(){
		Image tex = _viewButton.transform.FindChild ("btnSpecial/imgSpecial").GetComponent<Image>();
		if(_curGroup == MS.CatalogGroup.NORMAL){
			tex.sprite = dUtils.GetSpriteFindInTexture("Playlist/Playlist", "pl_txt_normal");
		}else if(_curGroup == MS.CatalogGroup.EVENT){
			tex.sprite = dUtils.GetSpriteFindInTexture("Playlist/Playlist", "pl_txt_event");
		}else if(_curGroup == MS.CatalogGroup.PAID){
			tex.sprite = dUtils.GetSpriteFindInTexture("Playlist/Playlist", "pl_txt_paid");
		}else if(_curGroup == MS.CatalogGroup.DAILY){
			tex.sprite = dUtils.GetSpriteFindInTexture("Playlist/Playlist", "pl_txt_daily");
		}

		// New-track state comes from MSCatalog, while the list itself comes from PRCatalog.
		bool newTrack = MSCatalog.Instance.HasNewTrack (_curGroup, MS.Difficulty.EASY);
		_arrImgNew[(int)MS.Difficulty.EASY].SetActive(newTrack);

		newTrack = MSCatalog.Instance.HasNewTrack (_curGroup, MS.Difficulty.NORMAL);
		_arrImgNew[(int)MS.Difficulty.NORMAL].SetActive(newTrack);

		newTrack = MSCatalog.Instance.HasNewTrack (_curGroup, MS.Difficulty.HARD);
		_arrImgNew[(int)MS.Difficulty.HARD].SetActive(newTrack);
	}

	public void btnSpecialTouch()
	{
		PRUISound.Instance.playEffect(PRUISound.Effect.Btn_sub);

		GameObject obj = PRUI.Instance.AddPopup ("PRShowCatalogPopup");
		obj.GetComponent<PRShowCatalogPopup> ().Parent = this;
	}

	public void btnBackTouch()
	{
		PRUISound.Instance.playEffect (PRUISound.Effect.Btn_back);
		
		PRUI.Instance.removeAniView ();
	}
}
