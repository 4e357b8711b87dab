/*
 * Table cell for one deck unit: three card slots, each with a card cell, experience and intimacy
 * bars and a main stat, plus the first card's skill name and description. Awake builds the slot
 * objects once, and setCell fills them from a unit and can be called again to refresh them.
 * Tapping a slot opens the card selection view for that slot.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class PRCardUnitTableViewCell : dTableViewCell {
	[Space(5)]
	public Text _txtSkillName;
	public Text _txtSkillDesc;
	
	private PRDeck.Unit _unit;
	
	[Space(10)]
	public GameObject[] _unitCell = new GameObject[3];
	private List<GameObject> _arrCardCell = new List<GameObject>();
	private List<GameObject> _arrStat = new List<GameObject>();
	
	private void Awake() {
		for(int i = 0; i < 3; i++) {
			
			GameObject go = getGameObject("PRCardTableViewCell");
			go.name = "unit " + i;
			go.transform.SetParent(_unitCell[i].transform, false);
			go.GetComponent<RectTransform>().anchoredPosition = new Vector2(105.8f, -103.7f);
			go.GetComponent<RectTransform>().localScale = new Vector3(0.9f, 0.9f, 0.9f);

			_arrCardCell.Add(go);
			
			GameObject stat = getGameObject("PRStatImage_1");
			stat.name = "imgStat";
			stat.transform.SetParent(_unitCell[i].transform, false);
			stat.GetComponent<PRStatImage>().setPosition(new Vector2(-50, -170));
			
			_arrStat.Add(stat);
		}
	}
	
	public void setCell(PRDeck.Unit unit) {
		_unit = unit;

		PRCard card = unit.Deck[0];

		if(card != null) {
			string text = card.Skill.Name;
			// The skill name's lines are joined with three spaces after each one: "A\nB" becomes
			// "A   B   ". A null first card leaves the previous skill texts in place.
			string[] words = text.Split("\n"[0]); 
			string skillName = string.Empty;
			foreach(string word in words) 
			{ 
				skillName += word + "   "; 
			}
			_txtSkillName.text = skillName;
			_txtSkillDesc.text = card.Skill.Descript;
		}
		
		int i = 0;
		foreach(GameObject cardObj in _arrCardCell) {
			PRCard c = unit.Deck[i];
			cardObj.GetComponent<PRCardTableViewCell>().setCell(c);

			Image expImg = _unitCell[i].transform.FindChild("Pan_Exp").transform.FindChild("Prs").GetComponent<Image>();
			Image intimacyImg = _unitCell[i].transform.FindChild("Pan_Intimacy").transform.FindChild("Prs").GetComponent<Image>();
				
			if(c != null) {
				var exp = c.GetLevelByExtremeValue();
				// With exp.First and exp.Second as the level's bounds, the fill is progress within
				// that level: bounds 100 and 300 with Exp 150 give 50/200 = 0.25. A null card
				// leaves both bars at their previous fill.
				expImg.fillAmount = (float)(c.Exp - exp.First)/(float)(exp.Second - exp.First);
				intimacyImg.fillAmount = (float)c.Intimacy/(float)c.GetMaxIntimacy();
			}
			
			// Each slot gets a lambda with a constant index. Capturing i would give every lambda
			// its final value, 3, because i is declared outside the loop and incremented.
			switch(i++) {
			case 0:
				cardObj.GetComponent<PRCardTableViewCell>().addBtnDelegate( () => { unitTouch(0); });
				break;
			case 1:
				cardObj.GetComponent<PRCardTableViewCell>().addBtnDelegate( () => { unitTouch(1); });
				break;
			case 2:
				cardObj.GetComponent<PRCardTableViewCell>().addBtnDelegate( () => { unitTouch(2); });
				break;
			}
		}
		
		i = 0;
		foreach(GameObject stat in _arrStat) {
			PRCard c = unit.Deck[i++];
			
			if(c != null) {
				PR.Status s = c.GetMainStatus();
				stat.GetComponent<PRStatImage>().setInfo(s.Brand, s.Value);
			} else {
				stat.GetComponent<PRStatImage>().setEmpty();
			}
		}
	}
	
	public void unitTouch(int index) {
		PRUISound.Instance.playEffect( PRUISound.Effect.Btn_sub );
		
		
		// Passes the slot index and this unit to the selection view once it is added.
		PRUI.Instance.AddViewWithAni(PRUI.UI_TYPE.CARD_UNIT_SELECT, delegate(GameObject addView) {
			PRCardListLayout d = addView.GetComponent<PRCardListLayout>();
			d.setType(PRUI.UI_TYPE.CARD_UNIT_SELECT);
			d.UnitCardPos = index;
			d.SelectUnit = _unit;
		});
		
	}
}
