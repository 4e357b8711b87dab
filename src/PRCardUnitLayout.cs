/*
 * Screen listing the deck units from PRDeck in a dTableView, with the focused unit's name, main
 * badge and seven stat images. It serves as the table's delegate for cell count, cell creation and
 * focus, and as the delegate of the dialogs it opens. _unitIndex follows the focused cell and
 * selects the unit for every action. Units are sent back with PRDeck.SetUnit on resume, on
 * destroy, and before a rename or main change.
 */
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;

public class PRCardUnitLayout : dLayout, dPopupDialogDelegate, dTableViewDelegate {
	private PRStatImage[] _arrStoneStat = new PRStatImage[7];
	
	[Space(10)]
	public GameObject _panStat;
	public Text _lblUnitName;
	public GameObject _imgMain;
	
	[Header (" Table")]
	[Space(10)]
	public dTableView _unitTable;
	public GameObject _unitTableCell;
	/// <summary>
	/// Taken from PRDeck.Instance.Units in Awake; cells and info are built from it by index.
	/// </summary>
	private PRDeck.Unit[] _unit;
	private int _unitIndex;
	
	
	private void Awake() {

		_unit = PRDeck.Instance.Units;
		
		_unitTable.Delegate = this;
		_unitTable.invalidate();
		
		// Seven stat images in a row, 90 apart from x 82, so the last one sits at 82 + 6*90 = 622.
		for(int i = 0; i < 7; i++) {
			GameObject obj = getGameObject("PRStatImage_2");
			obj.name = "stat ( " + i + ")";
			obj.transform.SetParent(_panStat.transform, false);
			obj.GetComponent<RectTransform>().anchoredPosition = new Vector2(82 + i*90, -35);
			_arrStoneStat[i] = obj.GetComponent<PRStatImage>();
		}
	}
	private void OnDestroy() {
		Debug.Log ("OnDestroy  PRCardUnitLayout");
		// The result of this save is ignored.
		PRDeck.Instance.SetUnit( (int status, JObject json) => {

		});
	}

	private void refreshInfo() {
		PRDeck.Unit unit = _unit[_unitIndex];
		
		_lblUnitName.text = unit.Name;
		
		int i = 0;
		// Fills slots in the order GetUnitStatus yields pairs. More than 7 pairs would overrun
		// _arrStoneStat, and slots past the count keep their previous values.
		foreach(Pair<PR.Brand, int> stat in unit.GetUnitStatus()) {
			_arrStoneStat[i++].setInfo(stat.First, stat.Second);
		}
		
		if(unit.IsMain()) {
			_imgMain.SetActive(true);
		} else {
			_imgMain.SetActive(false);
		}
	}
	
	public void onClicked(int type) {	
		PRUISound.Instance.playEffect( PRUISound.Effect.Btn_sub );	

		GameObject p = null;
		
		switch(type) {
		case 0:
			p = PRUI.Instance.AddPopup("PRCardAutoUnitView", true);
			p.GetComponent<PRCardAutoUnitView> ().CardUnitLayout = this;
			p.GetComponent<PRCardAutoUnitView> ().Unit = _unit [_unitIndex];
			break;
		case 1:
			{
				// A unit with no first card, or one that is already main, cannot be made main. The
				// dialog id set below is matched in dialogOkTouch.
				if (PRDeck.Instance.Units [_unitIndex].Deck [0] == null) {
					dLog.Warning ("First Card member is null");
					return;
				}

				if (PRDeck.Instance.Units [_unitIndex].IsMain ()) {
					return;
				}
				
				p = PRUI.Instance.AddDialog ("PRDefaultDialog", this, true);
				PRDefaultDialog dialog = p.GetComponent<PRDefaultDialog> ();

				dialog.initDialog ("PRCardUniLayout_SetMain", true, "このユニットをメインにしますか？");
				break;
			}
		case 2:
			p = PRUI.Instance.AddDialog ("PRCardDialog", this, true);
			p.GetComponent<PRCardDialog>().setType<string> (PRCardDialog.INFO_TYPE.CHANGE_NAME, string.Empty);
			break;
		}
	}
	
	
	
	public override void onResume() {
		int i = 0;
		// Assumes the table returns its cells in unit order, one per unit.
		foreach(dTableViewCell cell in _unitTable.GetCell()) {
			PRCardUnitTableViewCell c = cell as PRCardUnitTableViewCell;
			if(c != null) {
				c.setCell(_unit[i++]);
			}
		}

		refreshInfo();

		PRDeck.Instance.SetUnit( (int status, JObject json) => {
			
		});
	}

	public int GetCellCount() {
		return _unit.Length;
	}
	
	public Rect GetCellRect() {
		return _unitTableCell.GetComponent<RectTransform>().rect;
	}
	
	public GameObject GetCell(int index) {
		GameObject cell = Instantiate(_unitTableCell) as GameObject;
		cell.GetComponent<PRCardUnitTableViewCell>().setCell(_unit[index]);
		return cell;
	}

	public void FocusCellIndex(int index) {
		Debug.Log("FocusCellIndex" + index);
		_unitIndex = index;

		refreshInfo();
	}
	
	public void onCellClicked(dTableViewCell cell, int index) {
		Debug.Log ("onCellClicked : " + index);
	}
	
	public void dialogOkTouch(dPopupDialog dialog) {
		
		
		PRDeck.Instance.SetUnit( (int status, JObject json) => {

			// Status 1 or -1000 lets the follow-up request run; any other status drops it. The
			// deck save finishes before the rename or main change is sent.
			if(status == 1 || status == -1000) {
				if(dialog.Type == "PRCardDialog") {
					PRCardDialog d = dialog as PRCardDialog;
					PRDeck.Instance.SetUnitName(_unitIndex, d.UnitName, (int status2, JObject json2) => {
						if(status2 == 1) {
							_lblUnitName.text = _unit[_unitIndex].Name;
						}
					});
				} else if(dialog.Type == "PRCardUniLayout_SetMain") {
					PRDeck.Instance.SetMainUnit(_unitIndex, (int status2, JObject json2) => {
						if(status2 == 1) {
							// Redraws all cells and the info panel so the main badge moves, then
							// saves again through SetUnit.
							onResume();
						}
					});
				}
				
			}
		});
	}
	
	public void dialogCancelTouch(dPopupDialog dialog) {
		
	}
	
	
}
