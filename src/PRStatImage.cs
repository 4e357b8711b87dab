/*
 * Shows one brand stat as an icon sprite with a dNumber counter. setInfo picks both by brand and
 * reveals the object; later calls update or animate the number, and runAni plays the stat
 * animation after a delay.
 */
using UnityEngine;
using UnityEngine.UI;

public class PRStatImage : MonoBehaviour
{

	public Sprite _lovely;
	public Sprite _pop;
	public Sprite _cool;
	public Sprite _feminin;
	public Sprite _ethnic;
	public Sprite _sexy;
	public Sprite _star;

	[Space(10)]
	public Image _img;
	public dNumber _number;
	public Animation _aniStat;
	public dAnimation _aniSubStat;
	private Vector2 _oriPos = new Vector2(-1, -1);

	/// <summary>
	/// Does nothing while no dNumber is assigned. A brand outside the seven cases still activates
	/// the object and icon, but keeps the previous sprite and number.
	/// </summary>
	public void setInfo(PR.Brand brand, int count)
	{
		if (_number == null)
		{
			return;
		}

		gameObject.SetActive(true);

		switch (brand)
		{
			case PR.Brand.LOVELY:
				_img.sprite = _lovely;
				_number.initNumber((ulong)count, "number_type_lovely", false, false);
				break;
			case PR.Brand.POP:
				_img.sprite = _pop;
				_number.initNumber((ulong)count, "number_type_pop", false, false);
				break;
			case PR.Brand.COOL:
				_img.sprite = _cool;
				_number.initNumber((ulong)count, "number_type_cool", false, false);
				break;
			case PR.Brand.FEMININ:
				_img.sprite = _feminin;
				_number.initNumber((ulong)count, "number_type_feminin", false, false);
				break;
			case PR.Brand.ETHNIC:
				_img.sprite = _ethnic;
				_number.initNumber((ulong)count, "number_type_ethnic", false, false);
				break;
			case PR.Brand.SEXY:
				_img.sprite = _sexy;
				_number.initNumber((ulong)count, "number_type_sexy", false, false);
				break;
			case PR.Brand.STAR:
				_img.sprite = _star;
				_number.initNumber((ulong)count, "number_type_star", false, false);
				break;
		}
		_img.gameObject.SetActive(true);
	}

	public void setCount(int count)
	{
		_number.initNumber(count);
	}

	public void setPosition(Vector2 position)
	{
		_oriPos = position;
		GetComponent<RectTransform>().anchoredPosition = _oriPos;
	}

	public void setEmpty()
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Writes the value and animation flag straight into the dNumber fields, then starts it with no
	/// completion callback.
	/// </summary>
	public void changeStat(bool isAni, int stat)
	{
		_number._number = stat;
		_number._isAnimation = isAni;
		_number.startAnimation(null);
	}

	public void runAni(float delay)
	{
		// The timer runs as a coroutine on this component and plays the stat animation once delay
		// seconds have passed.
		dTimer timer = new dTimer(delay, false, new dTimer.CallBackFunc((int repeatCount, dTimer runTitmer) =>
		{
			_aniStat.Play();
		}));
		StartCoroutine(timer.Start());
	}
}
