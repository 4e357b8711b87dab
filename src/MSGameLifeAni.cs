/*
 * Drives the life bar from the life value held by MSGameScript. Each frame it calls GameEnd once,
 * with sound off, when life drops to zero or below. It also moves the bar's fill amount 0.005
 * toward life / maxLife without passing it; going from full to half takes 100 frames. The text
 * label is refreshed only on frames where the bar is still moving.
 */
using UnityEngine;
using UnityEngine.UI;


public class MSGameLifeAni : MonoBehaviour {

	public GameObject _life;
	public Image _lifeImage;
	public Text _lifeTxt;
	public float maxLife;
	public float prevLifeVal;
	public float curLifeVal;
	bool isGameEndCall;

	// Use this for initialization
	void Start () {
		_life 			= GameObject.Find("Life");
		_lifeImage = _life.GetComponent<Image>();
		_lifeImage.fillAmount = 1.0f;
		maxLife 		= MSGameScript.Instance.msGameValueStoreData.MaxLife;
		prevLifeVal 	= MSGameScript.Instance.msGameValueStoreData.Life;
		curLifeVal		= MSGameScript.Instance.msGameValueStoreData.Life;
		isGameEndCall 	= false;
		_lifeTxt.text = "Life : " + MSGameScript.Instance.msGameValueStoreData.Life;
	}
	
	// Update is called once per frame
	void Update () 
	{
		curLifeVal = MSGameScript.Instance.msGameValueStoreData.Life;		

		//---- 게임 종료--//
		if(curLifeVal<= 0  && isGameEndCall == false)
		{
			bool isSoundOnOff = false;
			MSGameScript.Instance.GameEnd(isSoundOnOff);
			// The flag keeps GameEnd from being called again on later frames while life stays at
			// or below zero.
			isGameEndCall = true;
		}

		//값이 바꼇을 경우 
		if(prevLifeVal != curLifeVal)
		{
			prevLifeVal = curLifeVal;
		}

		float targetFill	 = curLifeVal / maxLife;
		float lastVal = _lifeImage.fillAmount;

		if(targetFill < lastVal)
		{
			_lifeTxt.text = "Life : " + MSGameScript.Instance.msGameValueStoreData.Life;
			_lifeImage.fillAmount -= 0.005f;
			if(targetFill > _lifeImage.fillAmount)
			{
				_lifeImage.fillAmount = targetFill;
			}
		}
		else if(targetFill > lastVal)
		{
			_lifeTxt.text = "Life : " + MSGameScript.Instance.msGameValueStoreData.Life;
			_lifeImage.fillAmount += 0.005f;
			if(targetFill < _lifeImage.fillAmount)
			{
				_lifeImage.fillAmount = targetFill;
			}
		}
		else
		{
			_lifeImage.fillAmount = targetFill;
		}
	}
	void OnDestroy(){
		_life = null;
		_lifeImage = null;
	}
}
