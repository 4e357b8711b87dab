/*
 * Keeps the top bar's stamina, level, coin, cash and experience gauge in step with PRAccount by
 * polling every frame and redrawing only the values that changed.
 */
using UnityEngine;
using UnityEngine.UI;

public class PRTopBarView : dLayout
{
    public dNumber numStamina;
    public dNumber numMaxStamina;
    public dNumber numCoin;
    public dNumber numCash;
    public dNumber numLevel;
    public GameObject imgGage;
    public GameObject imgRank;

	int stamina, maxStamina, level, coin, cash;
	int exp;
	
	PR.Brand curBrand = PR.Brand.LOVELY;
	
    // Use this for initialization
    
    void Start()
    {
		// -1 makes the first Update draw these values unless the account itself holds -1. exp is
		// not reset here and starts at 0.
		level = stamina = maxStamina = coin = cash = -1;
    }
	
	void Update()
	{
		if(stamina != PRAccount.Instance.CurrentStamina || maxStamina != PRAccount.Instance.MaximalStamina)
		{
			stamina = PRAccount.Instance.CurrentStamina;
			maxStamina = PRAccount.Instance.MaximalStamina;

            numMaxStamina.initNumber ( maxStamina );
            numStamina.initNumber ( stamina );
            
		}	
		
		if(level != PRAccount.Instance.Level)
		{
			level = PRAccount.Instance.Level;
            
            numLevel.initNumber( level );
		}

        // As used below, First is the current level's lowest exp and Second is its highest.
        int levelMaxExp = PRAccount.Instance.GetLevelByExtremeValue().Second;
        int levelMinExp = PRAccount.Instance.GetLevelByExtremeValue().First;
        
        if ( exp != PRAccount.Instance.Exp )
        {
            exp = PRAccount.Instance.Exp;
            
            float currentExp = exp - levelMinExp;
            float maxExp = levelMaxExp - levelMinExp;
                // The fill is the progress within the current level: min 100, max 300 and exp 150
                // give 50 / 200 = 0.25.
                imgGage.GetComponent<Image>().fillAmount = currentExp / maxExp;
        }
		
		if(coin != PRAccount.Instance.Coin)
		{
			coin = PRAccount.Instance.Coin;
			
            numCoin.initNumber ( coin );

        }

		if(cash != PRAccount.Instance.Cash)
		{
			cash = PRAccount.Instance.Cash;	
			
            numCash.initNumber ( cash );
         }
    }
	
	void setRankImg()
	{
        // Both sprite paths use the brand name that PR.GetBrand returns for curBrand, which starts
        // as LOVELY.
        string bgPngName = string.Format("Common/common_img_userrank_{0}_bg", PR.GetBrand(curBrand));        
        string gaugePngName = string.Format("Common/common_img_userrank_{0}_gauge", PR.GetBrand(curBrand));
        
        // Resources.Load returns null when no sprite exists at the path.
        imgRank.GetComponent<Image>().sprite = Resources.Load<Sprite>(bgPngName);
        imgGage.GetComponent<Image>().sprite = Resources.Load<Sprite>(gaugePngName);
	}

    void endProgress()
    {
        Debug.Log("endProgress");
    }


}
