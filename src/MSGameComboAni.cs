/*
 * Shows the current combo count as up to four digit images, with each digit's sprite taken from
 * arrComboNumSprites by its value 0–9. Every frame setComboAni compares the combo held by
 * MSGameScript with the last one seen. When the combo changes to a non-zero value, it counts the
 * digits and writes each digit's sprite; while the combo is zero, it shows 0 in all four places.
 * Start must run first, because it caches the Image components that the digit writes use.
 */
using UnityEngine;
using UnityEngine.UI;

public class MSGameComboAni : MonoBehaviour {

	public GameObject _comboText;
	public GameObject _comboEffect;
	public GameObject[] _cntComboText;
	public Image[]		_cntComboTextImage;

	public Sprite[] arrComboNumSprites = new Sprite[10];
	private float alphaVal;
	private int _store_combo;
	private int _maxComboSize = 1;
	public int Combo;

	private Vector4 changeColor;

	// Use this for initialization
	void Start () 
	{	
		changeColor = new Vector4(1.0f, 1.0f, 1.0f, 1.0f);

		for(int i=0; i<_cntComboText.Length; i++)
		{
			// The images are cached from the array set in the inspector, before initCntComboValue
			// replaces that array with four objects found by name, so _cntComboTextImage must be
			// at least as long as the inspector array.
			_cntComboTextImage[i] = _cntComboText[i].GetComponent<Image>();
		}
		initComboValue();
		initCntComboValue();

		Debug.Log(string.Empty + arrComboNumSprites.Length.ToString());

		setComboAni (true);		
	}

	private void initComboValue()
	{
		_comboText = GameObject.FindWithTag ("comboText");
		alphaVal = 0;
		_store_combo = MSGameScript.Instance.msGameValueStoreData.CntCombo;
	}	
	private void initCntComboValue()
	{
		_cntComboText = new GameObject[4];
		_cntComboText[0] = GameObject.Find("One");
		_cntComboText[1] = GameObject.Find("Ten");
		_cntComboText[2] = GameObject.Find("Hundred");
		_cntComboText[3] = GameObject.Find("Thousand");
	}
	
	// Update is called once per frame
	void Update () {
		setComboAni (false);
	}

	private void setComboAni(bool isStart)
	{
		// && binds tighter than ||, so this reads: at start, or when the combo has changed and is
		// not zero.
		if (isStart || _store_combo != MSGameScript.Instance.msGameValueStoreData.CntCombo && MSGameScript.Instance.msGameValueStoreData.CntCombo != 0)
		{
			_store_combo = MSGameScript.Instance.msGameValueStoreData.CntCombo;
			Combo = _store_combo;

			// Combo 자리수 파악

			setMaxComboSize ();
			
			// The loop runs i from 0 to the digit count. i = 0 always yields 0 and is only written
			// when there is one digit, where i = 1 then overwrites it with the ones digit.
			for (int i=0 ; i< _maxComboSize + 1; i++)
			{
				int pivot 	= powi_Combo(10, i);
				// (combo % 10^i) * 10 / 10^i gives the i-th digit from the right, counting the
				// ones digit as 1. For 345 with i = 2: 45 * 10 = 450, and 450 / 100 = 4.
				int cntCom 	= _store_combo % pivot * 10 ;						
				cntCom /= pivot;	
				int result = cntCom;			

				// Image 0 holds the ones digit, image 1 the tens, and so on. A combo of five or
				// more digits matches no branch and leaves the images as they were.
				if (_maxComboSize == 1)
				{
					setChangeCntComboSprite(0, result);
				}
				else if (_maxComboSize == 2)
				{
					if (i == 1)
					{
						setChangeCntComboSprite(0, result);
					}
					else if (i==2)
					{
						setChangeCntComboSprite(1, result);
					}
				}
				else if (_maxComboSize == 3)
				{
					if (i == 1)
					{
						setChangeCntComboSprite(0, result);
					}
					else if (i==2)
					{
						setChangeCntComboSprite(1, result);
					}
					else if (i==3)
					{
						setChangeCntComboSprite(2, result);
					}
				}
				else if (_maxComboSize == 4)
				{
					if (i == 1)
					{
						setChangeCntComboSprite(0, result);
					}
					else if (i==2)
					{
						setChangeCntComboSprite(1, result);
					}
					else if (i==3)
					{
						setChangeCntComboSprite(2, result);
					}
					else if (i==4)
					{
						setChangeCntComboSprite(3, result);
					}
				}
			}			
		}
		else if (MSGameScript.Instance.msGameValueStoreData.CntCombo == 0)
		{
			//comboAnim함수 끝날 때  Combo가 0일 경우, 
			_store_combo = MSGameScript.Instance.msGameValueStoreData.CntCombo;
			Combo = _store_combo;
			for(int i=0 ; i<4 ; i++)
			{
				_cntComboTextImage[i].sprite = arrComboNumSprites[0];
			}
		}
	}

	private void setChangeCntComboSprite(int idx, int result)
	{
		_cntComboTextImage[idx].sprite = arrComboNumSprites[result];
	}
	private int powi_Combo(int numbase, int cntCombo)
	{
		int result = 1;
		for ( int ii = 0 ; ii < cntCombo ; ii++)
		{
			result *= numbase;
		}						
		return result;
	}

	private void setMaxComboSize()
	{
		if (_store_combo != 0) 
		{
			// Digit count example: log10(345) = 2.54, which is truncated to 2, plus 1 gives 3.
			_maxComboSize = (int)(Mathf.Log10 (_store_combo)) + 1;			
		} 
		else 
		{
			_maxComboSize = 1;
		}
	}

	private void onChangeComboAlpha()
	{
		setChangeAlpha(alphaVal);
	}

	private void setChangeAlpha(float alpha)
	{
		changeColor.w = alpha;
	}
	
	void OnDestroy(){
		_comboText = null;
		_comboEffect = null;
		for(int i =0; i<_cntComboText.Length; i++)
		{
			_cntComboText[i]=null;
			_cntComboTextImage[i] = null;
		}
		for(int i = 0; i< arrComboNumSprites.Length; i++)
		{
			arrComboNumSprites[i]=null;		
		}
	}
}
