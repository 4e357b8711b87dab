/*
 * Fills a table cell with a stone's sprite and a count drawn by dNumber. setInfo takes a stone and
 * count pair: for null it hides the image, otherwise it calls setStone and then setCount. setStone
 * chooses the sprite by stone family and size, sets the number style of the count to match the
 * family, and resizes the image to its sprite. The maximum is set only through setMax, which
 * setInfo never calls.
 */
using UnityEngine;
using UnityEngine.UI;

public class PRStoneImage : dTableViewCell {
	[Space(10)]
	public GameObject _img;
	public dNumber _count;
	public dNumber _max;

	[Space(20)]
	public Sprite[] _lovely = new Sprite[3];
	public Sprite[] _pop = new Sprite[3];
	public Sprite[] _cool = new Sprite[3];
	public Sprite[] _feminin = new Sprite[3];
	public Sprite[] _ethnic = new Sprite[3];
	public Sprite[] _sexy = new Sprite[3];
	public Sprite[] _star = new Sprite[3];

	public void setInfo(Pair<PR.Stone, int> stone) {
		// An empty cell only hides the image and returns, so _count and _max keep their earlier
		// values.
		if (stone == null) {
			_img.SetActive (false);
			return;
		}

		// setStone runs first, so _count._type already matches the stone's family when setCount
		// calls initNumber.
		setStone (stone.First);
		setCount (stone.Second);
	}

	/// <summary>
	/// Every size of a family shares one number type, for example POP_SMALL, POP_MEDIUM and
	/// POP_LARGE all use "number_type_pop". A stone with no case keeps the previous sprite and
	/// type.
	/// </summary>
	public void setStone (PR.Stone stone) {
		switch (stone) {
		case PR.Stone.LOVELY_SMALL:
			_img.GetComponent<Image>().sprite = _lovely [0];
			_count._type = "number_type_lovely";
			break;
		case PR.Stone.LOVELY_MEDIUM:
			_img.GetComponent<Image>().sprite = _lovely [1];
			_count._type = "number_type_lovely";
			break;
		case PR.Stone.LOVELY_LARGE:
			_img.GetComponent<Image>().sprite = _lovely [2];
			_count._type = "number_type_lovely";
			break;
		case PR.Stone.POP_SMALL:
			_img.GetComponent<Image>().sprite = _pop [0];
			_count._type = "number_type_pop";
			break;
		case PR.Stone.POP_MEDIUM:
			_img.GetComponent<Image>().sprite = _pop [1];
			_count._type = "number_type_pop";
			break;
		case PR.Stone.POP_LARGE:
			_img.GetComponent<Image>().sprite = _pop [2];
			_count._type = "number_type_pop";
			break;
		case PR.Stone.COOL_SMALL:
			_img.GetComponent<Image>().sprite = _cool [0];
			_count._type = "number_type_cool";
			break;
		case PR.Stone.COOL_MEDIUM:
			_img.GetComponent<Image>().sprite = _cool [1];
			_count._type = "number_type_cool";
			break;
		case PR.Stone.COOL_LARGE:
			_img.GetComponent<Image>().sprite = _cool [2];
			_count._type = "number_type_cool";
			break;
		case PR.Stone.FEMININ_SMALL:
			_img.GetComponent<Image>().sprite = _feminin [0];
			_count._type = "number_type_feminin";
			break;
		case PR.Stone.FEMININ_MEDIUM:
			_img.GetComponent<Image>().sprite = _feminin [1];
			_count._type = "number_type_feminin";
			break;
		case PR.Stone.FEMININ_LARGE:
			_img.GetComponent<Image>().sprite = _feminin [2];
			_count._type = "number_type_feminin";
			break;
		case PR.Stone.ETHNIC_SMALL:
			_img.GetComponent<Image>().sprite = _ethnic [0];
			_count._type = "number_type_ethnic";
			break;
		case PR.Stone.ETHNIC_MEDIUM:
			_img.GetComponent<Image>().sprite = _ethnic [1];
			_count._type = "number_type_ethnic";
			break;
		case PR.Stone.ETHNIC_LARGE:
			_img.GetComponent<Image>().sprite = _ethnic [2];
			_count._type = "number_type_ethnic";
			break;
		case PR.Stone.SEXY_SMALL:
			_img.GetComponent<Image>().sprite = _sexy [0];
			_count._type = "number_type_sexy";
			break;
		case PR.Stone.SEXY_MEDIUM:
			_img.GetComponent<Image>().sprite = _sexy [1];
			_count._type = "number_type_sexy";
			break;
		case PR.Stone.SEXY_LARGE:
			_img.GetComponent<Image>().sprite = _sexy [2];
			_count._type = "number_type_sexy";
			break;
		case PR.Stone.STAR_SMALL:
			_img.GetComponent<Image>().sprite = _star [0];
			_count._type = "number_type_star";
			break;
		case PR.Stone.STAR_MEDIUM:
			_img.GetComponent<Image>().sprite = _star [1];
			_count._type = "number_type_star";
			break;
		case PR.Stone.STAR_LARGE:
			_img.GetComponent<Image>().sprite = _star [2];
			_count._type = "number_type_star";
			break;
		}

		// Resizes the image to the chosen sprite's own pixel size, so small, medium and large
		// stones get different sizes. This also runs for a stone with no case.
		_img.GetComponent<Image>().SetNativeSize();
	}

	public void setCount (int count) {
		_count.initNumber(count);
	}

	/// <summary>
	/// Separate from setInfo, so a caller that shows a maximum must call this itself.
	/// </summary>
	public void setMax (int max) {
		_max.initNumber(max);
	}
}
