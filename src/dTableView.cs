/*
 * Scroll-view table that asks a dTableViewDelegate for a cell rect, a cell count and the cells
 * themselves. It adds cells under the ScrollRect's content until the built extent covers the
 * visible area. Start reads the content's layout group to choose vertical, horizontal or grid
 * filling; invalidate clears the content and arms building, which Update then performs. With
 * _isFlip set, the table acts as a pager: a drag end picks a page, Update eases the content to it,
 * the delegate is told the focused index, and indicator images mark the current page. Delegate
 * must be set before Start, which otherwise returns without setting anything up.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.Collections.Generic;

public class dTableView : dLayout , IDragHandler,IEndDragHandler{

	#region

	/// <summary>
	/// Turns on page snapping and the page indicator row.
	/// </summary>
	public bool _isFlip;

	public Sprite _indicate;

	public Sprite _indicateSelect;

	public Color _indicateSelectColor;

	public float _indicateSpacing;

	public float _indicatePosY;

	/// <summary>
	/// 0 means as many indicators as fit; larger values are capped to that number.
	/// </summary>
	public int _indicateMaxCount;

	public INDICATE_OPTIONS _indicateOption;

	#endregion

	#region variable
	private dTableViewDelegate _deleagte = null;
	
	/// <summary>
	/// 容器底部 以viewpoint為依歸
	/// </summary>
	private GameObject _content = null;
	private RectTransform _contentRectTrans;
	
	/// <summary>
	/// 目前處於哪種layout筒
	/// </summary>
	private TableViewType _tableType;
	
	/// <summary>
	/// viewpoint大小
	/// </summary>
	private Rect _maskRect;
	
	/// <summary>
	/// 已創的cell大小
	/// </summary>
	private Rect _createdRect;

	/// <summary>
	/// cell大小
	/// </summary>
	private Rect _cellRect;

	/// <summary>
	/// 捲動筒
	/// </summary>
	private ScrollRect _scrollRect;
	
	/// <summary>
	/// 刷新裡面的cell
	/// </summary>
	private bool _invalidate = false;
	
	/// <summary>
	/// cell 創建的數目
	/// </summary>
	private int _curAddCount = 0;
	
	/// <summary>
	/// cell 的總數
	/// </summary>
	private int _maxCellCount = 0;


	/// <summary>
	/// grid 橫列的cell數
	/// </summary>
	private int _gridCellCount = 0;


	/// <summary>
	/// While true, Update eases the content toward _targetH.
	/// </summary>
	private bool _lerpH = false;

	/// <summary>
	/// Page index recorded at the first OnDrag of a gesture.
	/// </summary>
	private int _dragStartNearest;

	private Vector2 _targetH;

	private List<GameObject> _arrIndicate;

	private bool _isVertical = true;

	private bool _first = true;

	private bool _dragInit = true;

	private Vector3 _contentPosOri = Vector3.zero;

	private bool _enableAni = false;

	private bool _runAnifirst = false;
	#endregion
	
	#region set/get

	public dTableViewDelegate Delegate{
		get{return _deleagte;}
		set{ _deleagte = value; }
	}

	public bool EnableAni{
		get{return _enableAni;}
		set{ _enableAni = value; }
	}
	
	#endregion
	
	#region public method
	// Use this for initialization
	void Start () {
		if(_deleagte == null)
			return;

		_cellRect = _deleagte.GetCellRect ();
		_arrIndicate = new List<GameObject>();
		_createdRect = new Rect(0, 0, 0, 0);
		_scrollRect = this.gameObject.GetComponent<ScrollRect>();
		_scrollRect.inertia = true;
		_isVertical = _scrollRect.vertical;

		_content = _scrollRect.content.gameObject;
		_contentRectTrans = _content.GetComponent<RectTransform> ();
		_contentPosOri = _contentRectTrans.localPosition;

		if (_isFlip) {
			// Zero deceleration stops the content as soon as the drag ends, leaving the snap in
			// Update to place it.
			_scrollRect.decelerationRate = 0;
		}

		_tableType = TableViewType.NONE;
		VerticalLayoutGroup vertical = _content.GetComponent<VerticalLayoutGroup>();
		if(vertical != null)
			_tableType = TableViewType.VERTICAL_ONE;
		
		// Checks run vertical, then horizontal, then grid, so when several groups are present the
		// last match wins.
		HorizontalLayoutGroup horizontal = _content.GetComponent<HorizontalLayoutGroup>();
		if(horizontal != null)
			_tableType = TableViewType.HORIZONTAL_ONE;

		GridLayoutGroup grid = _content.GetComponent<GridLayoutGroup>();
		if (grid != null) {
			// constraintCount sets how many cells complete one row or column in the fill loops
			// below.
			_gridCellCount = grid.constraintCount;
			_tableType = TableViewType.GRID;
		}


		
		dLog.Debug("gridLayout count : " + _gridCellCount);
		dLog.Debug("maxcell count : " + _maxCellCount);
	}
	
	/// ..裡面刷新
	public void invalidate(){
		_runAnifirst = true;
		// Building happens in Update; this method only arms it and removes old cells, which
		// Destroy removes at the end of the frame.
		_invalidate = true;
		
		if(_content != null){
			foreach(Transform c in _content.transform){
				Destroy(c.gameObject);
				_curAddCount = 0;
				_createdRect.width = 0;
				_createdRect.height = 0;
			}
		}
	}
	
	
	// Update is called once per frame
	void Update () {
		if(_deleagte == null)
			return;
		
		if (_isFlip) {
			if (_lerpH) {
				// A Lerp factor of 10*deltaTime closes about that fraction of the gap each frame;
				// the snap ends once x is approximately equal to the target.
				_contentRectTrans.anchoredPosition = Vector2.Lerp (_contentRectTrans.anchoredPosition, _targetH, 10f * Time.deltaTime);
				if (Mathf.Approximately (_contentRectTrans.anchoredPosition.x, _targetH.x)) {
					_lerpH = false;
				}
			
			}
		}



		if(_invalidate)
		{
			// The count is reread on every building pass; once every cell exists, building stops
			// until the next invalidate.
			_maxCellCount = _deleagte.GetCellCount();

			if(_curAddCount >= _maxCellCount) {
				_invalidate = false;
				return;
			}
			
			bool runTime = false;
			switch(_tableType)
			{
			case TableViewType.VERTICAL_ONE:
				
				// Cells are added while the built height is below the scroll offset plus the
				// viewport height. The viewport height stays zero until addIndicate first reads
				// the viewport rect.
				while(_createdRect.height < (_contentRectTrans.anchoredPosition.y + _maskRect.height) )
				{
					GameObject cell = _deleagte.GetCell(_curAddCount);
					runTime = setCell(cell);
					
					_curAddCount++;
					_createdRect.height +=_cellRect.height;
						
					if(_curAddCount >= _maxCellCount) { return; }
				}

				break;
			case TableViewType.HORIZONTAL_ONE:
				// Horizontal content scrolls toward negative x, so mask width minus x is the right
				// edge of what is visible.
				while(_createdRect.width < ( _maskRect.width - _contentRectTrans.anchoredPosition.x ))
				{
					GameObject cell = _deleagte.GetCell(_curAddCount);
					setCell(cell);
					
					_curAddCount++;
					_createdRect.width += _cellRect.width;
						
					if(_curAddCount >= _maxCellCount) { return; }
				}
				break;
			case TableViewType.GRID:
				if(_isVertical){
					while(_createdRect.height < (_contentRectTrans.anchoredPosition.y + _maskRect.height) )
					{
						GameObject cell = _deleagte.GetCell(_curAddCount);
						runTime = setCell(cell);
						
						_curAddCount++;

						// Height grows once per full row: with three cells per row, it grows after
						// cells 3, 6 and 9.
						if (_curAddCount % _gridCellCount == 0)
						{
							_createdRect.height += _cellRect.height;

						}
						
						if(_curAddCount >= _maxCellCount) { return; }
					}
				}else{
					while(_createdRect.width < (_maskRect.width - _contentRectTrans.anchoredPosition.x) )
					{
						GameObject cell = _deleagte.GetCell(_curAddCount);
						setCell(cell);
						_curAddCount++;
					
						if (_curAddCount % _gridCellCount == 0)
						{
							_createdRect.width += _cellRect.width;
						}
							
						if(_curAddCount >= _maxCellCount) { return; }
					}
				}
				break;
				
			case TableViewType.NONE:
				dLog.Debug("layout group not find!!");
				break;
			}
			if (runTime && _runAnifirst) {
				_runAnifirst = false;

				if(_enableAni){
					// Unrestricted lets the content sit a viewport height below its rest position
					// without being pulled back while the tween plays.
					_scrollRect.movementType = ScrollRect.MovementType.Unrestricted;
					_contentRectTrans.localPosition = new Vector3(0, this._contentPosOri.y - _maskRect.height,0);
					dAnimation anim = _content.AddComponent<dAnimation>();
					// runAniStep is passed by name together with this object, and it sets the
					// movement type back to Elastic.
					anim.MoveTo(0.5f, _contentPosOri, iTween.LoopType.none, iTween.EaseType.easeInOutCirc, "runAniStep", this.gameObject, 0, 1);
				}
			}
			//last run
			if (_first) {
				_first = false;
				addIndicate ();
				_deleagte.FocusCellIndex (0);
			}
		}
	}

	private void runAniStep(int step){
		_scrollRect.movementType = ScrollRect.MovementType.Elastic;
	}

	private void addIndicate(){
		// The viewport rect is read here on the first pass and used by later fill loops.
		_maskRect = this.gameObject.GetComponent<RectTransform>().rect;
		if (_isFlip && _indicate) {
			Rect indicateRect = _indicate.rect;
			if(_indicateSpacing < indicateRect.width){
				_indicateSpacing = indicateRect.width;
			}

			// For example, indicators 20 wide with spacing 20, 10 cells and a 300-wide viewport
			// give a row 380 wide, so only 300/40 = 7 fit.
			float indicateMaxWidth = indicateRect.width * _maxCellCount +  _indicateSpacing * (_maxCellCount-1);
			int iMaxCount;
			if(indicateMaxWidth > _maskRect.width){
				iMaxCount = (int)_maskRect.width / (int)(indicateRect.width + _indicateSpacing);
			}else{
				iMaxCount = _maxCellCount;
			}

			if(_indicateMaxCount == 0 || _indicateMaxCount > iMaxCount){
				_indicateMaxCount = iMaxCount;
			}

			dLog.Debug("indicateMaxWidth : " + indicateMaxWidth+ "    "+indicateRect.width);
			
			
			float ww = _indicateMaxCount * indicateRect.width + (_indicateMaxCount-1)*_indicateSpacing;
			// Centres the row: seven indicators span 7*20 + 6*20 = 260, so startX is (300-260)/2 =
			// 20.
			float startX = (_maskRect.width - ww)/2;
			
			dLog.Debug("x : " + startX);
			for(int i = 0;i < _indicateMaxCount;i++){
				GameObject indicate =  new GameObject();
				indicate.AddComponent<Image>();
				indicate.GetComponent<Image>().sprite = _indicate;
				indicate.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(_indicate.rect.width,_indicate.rect.height);
				
				// -- set property
				indicate.name = _content.name +" indicate at (" + i +")";
				indicate.transform.SetParent(this.gameObject.transform, false);
				
				float performX = startX + i* (_indicateSpacing + indicateRect.width);
				indicate.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(performX,_indicatePosY);
				indicate.GetComponent<RectTransform>().anchorMin = new Vector2(0, 0);
				indicate.GetComponent<RectTransform>().anchorMax = new Vector2(0, 0);
				indicate.GetComponent<RectTransform>().pivot = new Vector2(0, 0);
				_arrIndicate.Add(indicate);
			}
			GameObject tIndicate = _arrIndicate[0];
			switch(_indicateOption){
				case INDICATE_OPTIONS.ColorTint:
					tIndicate.GetComponent<Image>().color = _indicateSelectColor;
					break;
				case INDICATE_OPTIONS.SpriteSwap:
					tIndicate.GetComponent<Image>().sprite = _indicateSelect;
					break;
			}
		}
	}
	
	/// 塞cell到 content 裡
	private bool setCell(GameObject cell){
		cell.name = _content.name +" item at (" + _curAddCount +")";
		cell.transform.SetParent(_content.transform, false);
		// Every cell must carry a dTableViewCell, which receives this table and the cell's index.
		cell.GetComponent<dTableViewCell>().SetInit(this, _curAddCount);

		return true;
	}
	
	/// 存取裡面的cell
	public dTableViewCell[] GetCell(){
		dTableViewCell[] template = null;
		if(_content != null){
			template = _content.GetComponentsInChildren<dTableViewCell>();
		}
		return template;
	}
	
	
	public void OnDrag(PointerEventData eventData) {
		if (!_isFlip)
			return;
		if (_dragInit) {
			// Page under the content: with cells 400 wide and x at -750, -(-850)/400 gives page 2,
			// and the 100 shifts the boundary between pages.
			_dragStartNearest = -(int)(_contentRectTrans.anchoredPosition.x - 100) / (int)_cellRect.width;
			_dragInit=false;
		}


		_lerpH = false;
		
	}

	
	public void OnEndDrag(PointerEventData eventData) {
		if (!_isFlip)
			return;

		int n = -(int)(_contentRectTrans.anchoredPosition.x-100) / (int)_cellRect.width;

		// A drag that ends on its starting page still turns one page when the content is moving:
		// leftward velocity goes forward, and rightward velocity above 1 goes back.
		if (n == _dragStartNearest) {
			if (_scrollRect.velocity.x < 0) {
				n =  _dragStartNearest +1;

			}
			else if (_scrollRect.velocity.x > 1) {
				n =   _dragStartNearest -1;


			}
		}

		if (n < 0) {
			n = 0;
		}

		// At either end of the scroll range, no snap, focus or indicator change happens.
		if (_scrollRect.horizontalNormalizedPosition > 0 && _scrollRect.horizontalNormalizedPosition <1){
			_targetH = new Vector2 (-(n * _cellRect.width), _contentRectTrans.anchoredPosition.y);
			_lerpH = true;

			_deleagte.FocusCellIndex (n);

			if (n < _arrIndicate.Count && _dragStartNearest < _arrIndicate.Count) {
				_arrIndicate [_dragStartNearest].GetComponent<Image> ().color = Color.white;
				_arrIndicate [_dragStartNearest].GetComponent<Image> ().sprite = _indicate;
				switch (_indicateOption) {
				case INDICATE_OPTIONS.ColorTint:
					_arrIndicate [n].GetComponent<Image> ().color = _indicateSelectColor;
					break;
				case INDICATE_OPTIONS.SpriteSwap:
					_arrIndicate [n].GetComponent<Image> ().sprite = _indicateSelect;
					break;
				}
			}

		}
		_dragInit = true;

	}

	#endregion

}
