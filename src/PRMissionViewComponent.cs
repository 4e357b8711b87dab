/*
 * Fills up to four mission panels for a track, shows crown images for the cleared stage count, and
 * shows each unfinished mission's reward. In PLAYLIST mode it shows the track's current missions.
 * In RESULT mode it first shows the missions of the stage played, preMissionStage. If the track
 * has since moved to another stage, after one second it plays a flip-start animation on the
 * panels. When the dAnimation on panel 3 reports index 1, it reloads the current missions, redraws
 * them, and plays flip-finish. Card and pet thumbnails are kept in _listThumb so each redraw can
 * destroy the previous ones.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class PRMissionViewComponent : dLayout {

	public enum ViewType {
		RESULT,
		PLAYLIST
	}

	// ミッションの表示コンポーネント
	public GameObject[] _arrViewMission;

	// 王冠画像
	public Image imgCrown1;
	public Image imgCrown2;
	public Image imgCrown3;

	PRTrack _song;
	PRTrack.Mission[] _arrMission;
	PRMissionViewComponent.ViewType _viewType;
	PRResult _resultObj;
	List<GameObject> _listThumb = new List<GameObject>();

	// 初期化の関数
	public void InitView(PRTrack song,PRMissionViewComponent.ViewType type,PRResult result) {
		this._song = song;
		this._viewType = type;
		this._resultObj = result;
		
		// Any type other than PLAYLIST, currently only RESULT, takes the result path, which reads
		// _resultObj. That object must not be null in that mode.
		if(type == ViewType.PLAYLIST) {
			initTypePlayList();
		}
		else {
			initTypeResult();
		}
	}

	void initTypePlayList() {
		this._arrMission = _song.GetMission();
		initMissionSub();
	}

	void initTypeResult() {

		// ミッション画像をフリップさせる
		this._arrMission = _song.GetMission(_resultObj.preMissionStage);
		// Only panel 3 carries the callback that triggers the second half of the flip. Panel 3 is
		// the fourth panel, so at least four panels must exist.
		_arrViewMission[3].GetComponent<dAnimation>().AniCallBack = aniCallBack;

		initMissionSub();

		// The flip runs only when the stage played differs from the track's current stage.
		if(_resultObj.preMissionStage != _song.CurMission) {
			// アンィメーションを実施して
			StartCoroutine( dTimer.Start(1f,false,delegate(int repeatCount ,dTimer runTimer) {

				nextStage();
			}));
		}
	}

	// 次のステージにフリップさせる
	void nextStage() {
		for(int i = 0; i < _arrMission.Length; i++) {
			// The i > 3 break caps the loop at panels 0 to 3, so a track with 6 missions animates
			// only 4 panels.
			if(i > 3) {
				break;
			}
			GameObject view = _arrViewMission[i];
			view.animation.Play("ani_flipStart");
		}
	}

	// コールバック
	void aniCallBack(int index) {
		if(index == 1) {
			// ミッションを更新する
			_arrMission = _song.GetMission();

			// ミッションが更新された時
			initMissionSub();

			for(int i = 0; i < _arrMission.Length; i++) {
				if(i > 3) {
					break;
				}
				GameObject view = _arrViewMission[i];
				view.animation.Play("ani_flipFinish");
			}
		}
	}

	void initMissionSub() {

		// 王冠表示
		if(_song.GetClearStageCount() == 1) {
			imgCrown1.sprite = dUtils.GetSpriteFindInTexture("Playlist/Playlist","ml_img_tiara_1");
		}
		else if(_song.GetClearStageCount() == 2) {
			imgCrown1.sprite = dUtils.GetSpriteFindInTexture("Playlist/Playlist","ml_img_tiara_1");
			imgCrown2.sprite = dUtils.GetSpriteFindInTexture("Playlist/Playlist","ml_img_tiara_1");
		}
		else if(_song.GetClearStageCount() == 3) {
			imgCrown1.sprite = dUtils.GetSpriteFindInTexture("Playlist/Playlist","ml_img_tiara_1");
			imgCrown2.sprite = dUtils.GetSpriteFindInTexture("Playlist/Playlist","ml_img_tiara_1");
			imgCrown3.sprite = dUtils.GetSpriteFindInTexture("Playlist/Playlist","ml_img_tiara_1");
		}

		// Destroys the thumbnails from the previous call so that aniCallBack's redraw does not
		// stack a second card or pet image on a panel.
		foreach(GameObject thumb in _listThumb) {
			if(thumb != null) {
				Destroy(thumb);
			}
		}
		_listThumb.Clear();

		// ミッション画像の表示
		for(int sk = 0; sk < _arrMission.Length; sk++) {

			if(sk > 3 ) {
				break;
			}

			GameObject view = _arrViewMission[sk];

			Text txtDesc = 				view.transform.FindChild("txtDesc").GetComponent<Text>();
			Image imgSuccess = 			view.transform.FindChild("mask/imgSuccess").GetComponent<Image>();
			Image imgRewardBack = 		view.transform.FindChild("mask/imgRewardBack").GetComponent<Image>();
			Image imgReward =			view.transform.FindChild("mask/imgRewardBack/imgReward").GetComponent<Image>();
			dNumber numReward =			view.transform.FindChild("mask/imgRewardBack/numCount").GetComponent<dNumber>();
			
			PRTrack.Mission mission = _arrMission[sk];
			txtDesc.text = 	mission.Descript;
			
			// A cleared mission hides its reward. An uncleared mission hides the success mark and
			// shows the reward instead.
			if(mission.Clear) {
				// プレイリストのトラック選択時には、アニメーションは表示しない
				if(_viewType == ViewType.RESULT) {
					// In RESULT mode, a mission whose UID is in arrMissionSuccess was cleared in
					// this play and plays the success animation. A mission cleared earlier just
					// has the mark enabled.
					bool hit = false;

					foreach(string missionUID in _resultObj.arrMissionSuccess) {
						if(missionUID == mission.UID) {
							imgSuccess.animation.Play();

							hit = true;
						}
					}

					if(!hit) {
						imgSuccess.enabled = true;
					}
				}
				else {
					imgSuccess.enabled = true;
				}
				imgRewardBack.gameObject.SetActive(false);
			}
			else {
				imgSuccess.enabled = false;
				imgRewardBack.gameObject.SetActive(true);
				
				PRGift.Object reward = mission.Reward;
				// Card and pet rewards hide the reward background image and spawn a thumbnail
				// object instead. The other reward types reuse imgReward with a fixed or looked-up
				// sprite.
				if(reward.Type == PRGift.Type.CARD) {
					imgRewardBack.enabled = false;

					PRCard card = PRDeck.Instance.GetConstCard(mission.Reward.GiftUID);
					_listThumb.Add(card.GetThumbnail(view.gameObject));
				}
				else if(reward.Type == PRGift.Type.PET) {
					imgRewardBack.enabled = false;

					PRPet pet = PRDeck.Instance.GetConstPet(mission.Reward.GiftUID);
					GameObject petObj = pet.GetThumbnail();
					petObj.transform.SetParent(view.transform);
					_listThumb.Add(petObj);
				}
				else if(reward.Type == PRGift.Type.STONE) {
					imgReward.sprite = PR.GetStoneSprite(reward.Stone);
				}
				else if(reward.Type == PRGift.Type.ITEM) {
					imgReward.sprite = dUtils.GetSpriteFindInTexture( "Items/Items",string.Format("item_{0}",reward.GiftUID));
					imgReward.SetNativeSize();
				}
				else if(reward.Type == PRGift.Type.GOLD) {
					imgReward.sprite = dUtils.GetSpriteFindInTexture("Common/Common","common_btn_coin_s");
				}
				else if(reward.Type == PRGift.Type.CASH) {
					imgReward.sprite = dUtils.GetSpriteFindInTexture("Common/Common","common_btn_gem_s");
				}
				else if(reward.Type == PRGift.Type.STAMINA) {
					imgReward.sprite = dUtils.GetSpriteFindInTexture("Common/Common","common_btn_stamina_s");
				}
				else if(reward.Type == PRGift.Type.FRIEND_POINT) {
					imgReward.sprite = dUtils.GetSpriteFindInTexture("Main/Main","main_img_reward_fp");
				}

				// カード以外
				if(reward.Type != PRGift.Type.CARD && reward.Type != PRGift.Type.PET) {
					numReward.initNumber(reward.Count);
				}
			}
		}
	}
}
