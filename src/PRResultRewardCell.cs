/*
 * Draws one reward row of the result table: an icon and count for coin or rank experience, a stone
 * sprite and count, or a pet thumbnail scaled to fit. When the account has an active item that
 * boosts that kind of reward, a multiplier badge is picked from the item's magnification and
 * animated.
 */
using UnityEngine;
using UnityEngine.UI;

public class PRResultRewardCell : dTableViewCell
{
	public Image imgReward;
	public Image imgBooster;
	public Text txtCount;
	
	#region Data

	public void SetCell(Pair<string, int> reward)
	{

		// Keys are the strings set in PRResultScoreView.initReward; any other key keeps the prefab
		// icon but still shows the count.
		if( reward.First == "COIN" )
		{
			imgReward.sprite = dUtils.GetSpriteFindInTexture("Common/Common", "common_btn_coin_s");

			PR.Item item = PR.Item.Allinone_1;
			long endTime = -1;
			// Only the listed boost items show a badge; any other active item, or none, leaves the
			// badge unset.
			if (PRAccount.Instance.TryGetEnableItem(out item, out endTime))
			{
				switch( item ) 
				{
				case PR.Item.Allinone_1:
				case PR.Item.Allinone_2:
				case PR.Item.Coin_Boost_1:
				case PR.Item.Coin_Boost_2:
					imgBooster.sprite = dUtils.GetSpriteFindInTexture("GameResult/GameResult", string.Format("gr_img_item_{0}", PR.GetItemMagnification(item)));

					// TWEEN
					StartCoroutine(dTimer.Start(1, false, delegate(int repeatCount, dTimer runTimer) {

						// aNI
						imgBooster.animation.Play();
						imgBooster.GetComponent<dAnimation>().FadeTo(0.42f, 0, iTween.EaseType.linear, "", null, 0.18f);
					}));

					break;
				}
			}
		}
		else if( reward.First == "RANKEXP" )
		{
			imgReward.sprite = dUtils.GetSpriteFindInTexture("GameResult/GameResult", "gr_icon_rankexp");
		}

		txtCount.text = reward.Second.ToString();
	}

	public void SetCell(Pair<PR.Stone, int> reward)
	{
		imgReward.sprite = PR.GetStoneSprite(reward.First);
		txtCount.text = reward.Second.ToString();

		PR.Item item = PR.Item.Allinone_1;
		long endTime = -1;
		if (PRAccount.Instance.TryGetEnableItem(out item, out endTime))
		{
			switch( item ) 
			{
			case PR.Item.Allinone_1:
			case PR.Item.Allinone_2:
			case PR.Item.Stone_Boost_1:
			case PR.Item.Stone_Boost_2:
				imgBooster.sprite = dUtils.GetSpriteFindInTexture("GameResult/GameResult", string.Format("gr_img_item_{0}", PR.GetItemMagnification(item)));
				
				// TWEEN
				StartCoroutine(dTimer.Start(1, false, delegate(int repeatCount, dTimer runTimer) {
					
					// aNI
					imgBooster.animation.Play();
					imgBooster.GetComponent<dAnimation>().FadeTo(0.42f, 0, iTween.EaseType.linear, "", null, 0.18f);
				}));
				
				break;
			}
		}
	}
	
	public void SetCell(PRPet pet)
	{
		GameObject thumbnail = pet.GetThumbnail();
		thumbnail.transform.SetParent(imgReward.transform, false);

		RectTransform layoutRT = imgReward.GetComponent<RectTransform>();
		RectTransform thumRT = thumbnail.GetComponent<RectTransform>();
		Rect thumRect = thumRT.rect;

		// Scale to fit by taking the smaller axis ratio. For example, a 100x100 slot and a 200x100
		// thumbnail give 0.5 and 1.0, so a scale of 0.5 yields 100x50 inside the slot.
		float width = layoutRT.rect.width / thumRect.width;
		float height =  layoutRT.rect.height / thumRect.height;

		float idx = (width < height) ? width : height;
		thumRT.localScale = new Vector2(idx, idx);
		// Disables only the slot's own Image component; the thumbnail was parented under it, and
		// pets show no count.
		imgReward.enabled = false;
		
		txtCount.text = "";
	}

	#endregion

	#region Event Listener

	public override void onClick()
	{
	}
	
	#endregion
}
