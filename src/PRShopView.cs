/*
 * Opens one of four shop sub-views, each with an animation, according to the button index.
 */
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;

public class PRShopView : dLayout {

	// ショップボタンのTouch処理
	public void btnShopTouch(int index) {
		PRUISound.Instance.playEffect(PRUISound.Effect.Btn_main);

		// Indexes 1 to 4 map to music, item, coin and gem. Any other index only plays the button
		// sound.
		if(index == 1) {
			PRUI.Instance.AddViewWithAni( PRUI.UI_TYPE.SHOP_MUSIC);
		}
		else if(index == 2) {
			PRUI.Instance.AddViewWithAni( PRUI.UI_TYPE.SHOP_ITEM);
		}
		else if(index == 3) {
			PRUI.Instance.AddViewWithAni( PRUI.UI_TYPE.SHOP_COIN);
		}
		else if(index == 4) {
			PRUI.Instance.AddViewWithAni( PRUI.UI_TYPE.SHOP_GEM);
		}
	}
	
}
