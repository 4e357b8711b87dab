/*
 * Fills one row of the stone table. Row index 0 to 6 picks a stone family, and the row shows the
 * player's count of that family's small, medium and large stones using the family's number style.
 * It also sets the family name sprite and the three stone icons. Each of the three buttons opens a
 * PRStoneDescDialog for the stone stored in the matching slot of _stone.
 */
using System;
using static PR;

using UnityEngine;
using UnityEngine.UI;

public class PRStoneCell : dTableViewCell{
	
	Image imgStoneTxt;

	/// <summary>
	/// Holds this row's stones in small, medium, large order. btnTouch indexes this array, so the
	/// buttons must pass 0, 1 or 2.
	/// </summary>
	Stone[] _stone = new Stone[3];
	public void SetCell(int index)
	{
		Image imgBg = transform.FindChild ("imgBg").GetComponent<Image>();
		// Rows alternate: even rows hide imgBg, and odd rows tint it. For example, row 3 is tinted
		// and row 4 has no background.
		if(index % 2 == 0)
		{
			imgBg.gameObject.SetActive(false);
		}
		else
		{
			//배경색
			imgBg.color = new Color(0.957f, 0.867f, 0.957f, 1);
		}

		//stone name
		imgStoneTxt = transform.FindChild ("imgStoneTxt").GetComponent<Image>();

		dNumber ps1 = transform.FindChild ("btn1/numCount").GetComponent<dNumber> ();
		dNumber ps2 = transform.FindChild ("btn2/numCount").GetComponent<dNumber> ();
		dNumber ps3 = transform.FindChild ("btn3/numCount").GetComponent<dNumber> ();

		Image spr1 = transform.FindChild ("btn1").GetComponent<Image>();
		Image spr2 = transform.FindChild ("btn2").GetComponent<Image> ();
		Image spr3 = transform.FindChild ("btn3").GetComponent<Image>();

		// If the index is outside 0 to 6, type stays empty, the name sprite is looked up as
		// "ps_txt_", and _stone keeps whatever it held before.
		string type = string.Empty;

		if(index == 0)
		{
			type = "lovely";
			// Each count goes through ToString and Convert.ToInt32, so it must print as a 32-bit
			// integer. It is then cast to ulong for initNumber.
			ps1.initNumber((ulong)Convert.ToInt32(PRAccount.Instance.GetPrismStone(Stone.LOVELY_SMALL).ToString()), "number_type_lovely", false, false);
			ps2.initNumber((ulong)Convert.ToInt32(PRAccount.Instance.GetPrismStone(Stone.LOVELY_MEDIUM).ToString()) , "number_type_lovely", false, false);
			ps3.initNumber((ulong)Convert.ToInt32(PRAccount.Instance.GetPrismStone(Stone.LOVELY_LARGE).ToString()) , "number_type_lovely", false, false);

			_stone [0] = Stone.LOVELY_SMALL;
			_stone [1] = Stone.LOVELY_MEDIUM;
			_stone [2] = Stone.LOVELY_LARGE;
		}
		else if(index == 1)
		{
			type = "pop";
			ps1.initNumber((ulong)Convert.ToInt32(PRAccount.Instance.GetPrismStone(Stone.POP_SMALL).ToString()),"number_type_pop", false, false);
			ps2.initNumber((ulong)Convert.ToInt32(PRAccount.Instance.GetPrismStone(Stone.POP_MEDIUM).ToString()) , "number_type_pop", false, false);
			ps3.initNumber((ulong)Convert.ToInt32(PRAccount.Instance.GetPrismStone(Stone.POP_LARGE).ToString()) , "number_type_pop", false, false);

			_stone [0] = Stone.POP_SMALL;
			_stone [1] = Stone.POP_MEDIUM;
			_stone [2] = Stone.POP_LARGE;
		}
		else if(index == 2)
		{
			type = "cool";
			ps1.initNumber((ulong)Convert.ToInt32(PRAccount.Instance.GetPrismStone(Stone.COOL_SMALL).ToString()),"number_type_cool", false, false);
			ps2.initNumber((ulong)Convert.ToInt32(PRAccount.Instance.GetPrismStone(Stone.COOL_MEDIUM).ToString()),"number_type_cool", false, false);
			ps3.initNumber((ulong)Convert.ToInt32(PRAccount.Instance.GetPrismStone(Stone.COOL_LARGE).ToString()),"number_type_cool", false, false);

			_stone [0] = Stone.COOL_SMALL;
			_stone [1] = Stone.COOL_MEDIUM;
			_stone [2] = Stone.COOL_LARGE;
		}
		else if(index == 3)
		{
			type = "feminin";
			ps1.initNumber((ulong)Convert.ToInt32(PRAccount.Instance.GetPrismStone(Stone.FEMININ_SMALL).ToString()),"number_type_feminin", false, false);
			ps2.initNumber((ulong)Convert.ToInt32(PRAccount.Instance.GetPrismStone(Stone.FEMININ_MEDIUM).ToString()),"number_type_feminin", false, false);
			ps3.initNumber((ulong)Convert.ToInt32(PRAccount.Instance.GetPrismStone(Stone.FEMININ_LARGE).ToString()),"number_type_feminin", false, false);
			
			_stone [0] = Stone.FEMININ_SMALL;
			_stone [1] = Stone.FEMININ_MEDIUM;
			_stone [2] = Stone.FEMININ_LARGE;
;
		}
		else if(index == 4)
		{
			type = "ethnic";
			ps1.initNumber((ulong)Convert.ToInt32(PRAccount.Instance.GetPrismStone(Stone.ETHNIC_SMALL).ToString()),"number_type_ethnic", false, false);
			ps2.initNumber((ulong)Convert.ToInt32(PRAccount.Instance.GetPrismStone(Stone.ETHNIC_MEDIUM).ToString()),"number_type_ethnic", false, false);
			ps3.initNumber((ulong)Convert.ToInt32(PRAccount.Instance.GetPrismStone(Stone.ETHNIC_LARGE).ToString()),"number_type_ethnic", false, false);
			
			_stone [0] = Stone.ETHNIC_SMALL;
			_stone [1] = Stone.ETHNIC_MEDIUM;
			_stone [2] = Stone.ETHNIC_LARGE;
		}
		else if(index == 5)
		{
			type = "sexy";
			ps1.initNumber((ulong)Convert.ToInt32(PRAccount.Instance.GetPrismStone(Stone.SEXY_SMALL).ToString()),"number_type_sexy", false, false);
			ps2.initNumber((ulong)Convert.ToInt32(PRAccount.Instance.GetPrismStone(Stone.SEXY_MEDIUM).ToString()),"number_type_sexy", false, false);
			ps3.initNumber((ulong)Convert.ToInt32(PRAccount.Instance.GetPrismStone(Stone.SEXY_LARGE).ToString()),"number_type_sexy", false, false);

			_stone [0] = Stone.SEXY_SMALL;
			_stone [1] = Stone.SEXY_MEDIUM;
			_stone [2] = Stone.SEXY_LARGE;
		}
		else if(index == 6)
		{
			type = "star";
			ps1.initNumber((ulong)Convert.ToInt32(PRAccount.Instance.GetPrismStone(Stone.STAR_SMALL).ToString()),"number_type_star", false, false);
			ps2.initNumber((ulong)Convert.ToInt32(PRAccount.Instance.GetPrismStone(Stone.STAR_MEDIUM).ToString()),"number_type_star", false, false);
			ps3.initNumber((ulong)Convert.ToInt32(PRAccount.Instance.GetPrismStone(Stone.STAR_LARGE).ToString()),"number_type_star", false, false);

			_stone [0] = Stone.STAR_SMALL;
			_stone [1] = Stone.STAR_MEDIUM;
			_stone [2] = Stone.STAR_LARGE;
		}


		// The sprite name is built from the family type, for example row 2 gives "ps_txt_cool".
		// SetNativeSize then resizes the image to that sprite's own size.
		imgStoneTxt.sprite = dUtils.GetSpriteFindInTexture ("Common/Common", "ps_txt_" + type );
		imgStoneTxt.SetNativeSize ();

		// Icons are taken from _stone in the same order, so button n shows and describes
		// _stone[n-1].
		spr1.sprite = PR.GetStoneSprite(_stone[0]);
		spr2.sprite = PR.GetStoneSprite(_stone[1]);
		spr3.sprite = PR.GetStoneSprite(_stone[2]);

	}

	/// <summary>
	/// Left empty; clicks on this row are handled per button by btnTouch.
	/// </summary>
	public override void onClick()
	{

	}

	/// <summary>
	/// Opens the description dialog with no delegate, for the stone in slot index.
	/// </summary>
	public void btnTouch(int index){
		GameObject dialog = PRUI.Instance.AddDialog ("PRStoneDescDialog",null);
		PRStoneDescDialog comp = dialog.GetComponent<PRStoneDescDialog> ();
		comp.InitView (_stone[index]);
	}

	
}
