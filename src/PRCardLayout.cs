/*
 * Card menu screen that plays tutorial animations at set steps and opens card sub-views on button
 * presses. Awake starts a tutorial script at steps 4 and 7, onResume advances it at step 9, and a
 * step of -1 skips both.
 */
using UnityEngine;

public class PRCardLayout : dLayout {

	void Awake()
	{
		if( PRAccount.Instance.TutorialStep != -1 )
		{
			switch( PRAccount.Instance.TutorialStep )
			{
			case 4:
				PRTutorialScene.Instance.StartAnimation("script_deco");
				break;
			case 7:
				PRTutorialScene.Instance.StartAnimation("script_pet");
				break;
			}
		}
	}
	override public void onResume()
	{
		if( PRAccount.Instance.TutorialStep != -1 )
		{
			switch( PRAccount.Instance.TutorialStep )
			{
			case 9:
				PRTutorialScene.Instance.NextAnimation();
				break;
			}
		}
	}
	public void addCard()
	{

	}

	/// <summary>
	/// Plays the button sound, then opens the view for an index from 0 to 6; any other index only
	/// plays the sound. Every case except 1 passes a callback that gives the new view's
	/// PRCardListLayout the same UI type it was opened with, so that shared list screen knows which
	/// mode to show.
	/// </summary>
	public void onBtnTouch(int index)
	{
		PRUISound.Instance.playEffect (PRUISound.Effect.Btn_main);

		switch(index)
		{
		case 0:
			PRUI.Instance.AddViewWithAni (PRUI.UI_TYPE.CARD_EXCHANGE, delegate(GameObject addView) {
				addView.GetComponent<PRCardListLayout>().setType(PRUI.UI_TYPE.CARD_EXCHANGE);
			});
			break;
		case 1:
			PRUI.Instance.AddViewWithAni (PRUI.UI_TYPE.CARD_UNIT);
			break;
		case 2:
			PRUI.Instance.AddViewWithAni (PRUI.UI_TYPE.CARD_DECO, delegate(GameObject addView) {
				addView.GetComponent<PRCardListLayout>().setType(PRUI.UI_TYPE.CARD_DECO);
			});
			break;
		case 3:
			PRUI.Instance.AddViewWithAni (PRUI.UI_TYPE.CARD_EVOLVE, delegate(GameObject addView) {
				addView.GetComponent<PRCardListLayout>().setType(PRUI.UI_TYPE.CARD_EVOLVE);
			});
			break;
		case 4:
			PRUI.Instance.AddViewWithAni (PRUI.UI_TYPE.CARD_PET, delegate(GameObject addView) {
				addView.GetComponent<PRCardListLayout>().setType(PRUI.UI_TYPE.CARD_PET);
			});
			break;
		case 5:
			PRUI.Instance.AddViewWithAni (PRUI.UI_TYPE.CARD_BYE, delegate(GameObject addView) {
				addView.GetComponent<PRCardListLayout>().setType(PRUI.UI_TYPE.CARD_BYE);
			});
			break;
		case 6:
			PRUI.Instance.AddViewWithAni (PRUI.UI_TYPE.CARD_LIST, delegate(GameObject addView) {
				addView.GetComponent<PRCardListLayout>().setType(PRUI.UI_TYPE.CARD_LIST);
			});
			break;
		}
	}

}
