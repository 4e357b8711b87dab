/*
 * Shows one card or pet as a table cell: setCell builds or refreshes a thumbnail object under
 * _img, and the set* methods pass flags on to whichever of PRCardThumbnail or PRPetThumbnail that
 * object carries. Clicks on _cellBtn go to the parent table's delegate with this cell's index and
 * then to onClick. TouchEnable and addBtnDelegate both clear and replace those listeners. aniStep
 * drives a blinking equip marker as a loop of fades and timers. setLevel and setEquipPet read
 * _thumbnail without a null check, so setCell must have produced a thumbnail first.
 */
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;

public class PRCardTableViewCell : dTableViewCell {
	public GameObject _img;
	public GameObject _thumbnail;

	public dAnimation _aniEquip;

	public Button _cellBtn;

	/// <summary>
	/// Both are set from the same target by as-casts; a target of neither type leaves both null.
	/// </summary>
	private PRCard _card;
	private PRPet _pet;

	/// <summary>
	/// A null second argument binds to the (T, PRDeck.Unit, float) overload because null cannot
	/// convert to float. This overload and the next therefore end with isEquip false and isCollect
	/// true.
	/// </summary>
	public void setCell<T>(T target) {
		setCell<T>(target, null, 1.0f);
	}
	
	public void setCell<T>(T target, float scale) {
		setCell<T>(target, null, scale);
	}
	
	/// <summary>
	/// The only short overload that lets the caller choose isCollect; isEquip is false.
	/// </summary>
	public void setCell<T>(T target, float scale, bool isCollect) {
		setCell<T>(target, false, null, scale, isCollect);
	}

	public void setCell<T>(T target, PRDeck.Unit unit, float scale) {
		setCell<T>(target, false, null, scale,true);
	}

	/// <summary>
	/// Forwards isEquip and fixes isCollect to true.
	/// </summary>
	public void setCell<T>(T target, bool isEquip, PRDeck.Unit unit, float scale) {
		setCell<T>(target, isEquip, null, scale,true);
	}

	public void setCell<T>(T target, bool isEquip, PRDeck.Unit unit, float scale,bool isCollect) {



		_card = target as PRCard;
		_pet = target as PRPet;

		_img.GetComponent<RectTransform>().localScale = new Vector3(scale, scale, scale);

		// Entering at step 2 fades the marker in first, so it is visible before the loop starts
		// fading it out.
		if(isEquip && _pet != null && _pet.IsPetEquipable()) {
			_aniEquip.gameObject.SetActive(true);
			aniStep(2);
		}
		// A preset _thumbnail is reused: its components get the new data and are redrawn, and no
		// new object is made. A null card makes SetCard return early, so InitDisplay repaints the
		// previous card's values.
		if(_thumbnail != null && isCollect) {
			// Collect diaglog thumbnail
			PRCardThumbnail thumbnail = _thumbnail.GetComponent<PRCardThumbnail>();
			if (thumbnail != null) {
				thumbnail.SetCard(_card);
				thumbnail.InitDisplay();
			}
			
			PRPetThumbnail thumbnailP = _thumbnail.GetComponent<PRPetThumbnail>();
			if (thumbnailP != null) {
				thumbnailP.SetPet(_pet);
				thumbnailP.InitDisplay();
			}
		} else{
			// This branch also runs with isCollect false; then no thumbnail is created and an
			// existing _thumbnail is just reparented below.
			if(_card != null && isCollect) {
				_thumbnail = _card.GetThumbnail();
				_thumbnail.name = "thumnail";
			}
			
			if(_pet != null && isCollect) {
				_thumbnail = _pet.GetThumbnail();
				_thumbnail.name = "thumnail";
			}
			
			// Reached when the target is neither PRCard nor PRPet and no thumbnail was preset; no
			// click listener is attached then.
			if(_thumbnail == null) {
				dLog.Warning("Thumbnail object is null");
				return;
			}


			// worldPositionStays false keeps the thumbnail's local layout, so it sits relative to
			// _img and takes the scale set above.
			_thumbnail.transform.SetParent(_img.transform, false);

			_cellBtn.onClick.AddListener(() => {
				if(_parent != null) {
					_parent.Delegate.onCellClicked(this, _mIndex);
				}
				onClick();
			});
		}




	}

	public void setEquipPet(PRPet pet) {
		PRCardThumbnail thumbnail = _thumbnail.GetComponent<PRCardThumbnail>();
		
		if (thumbnail != null) {
			thumbnail.hasPet = true;
			thumbnail.InitDisplay();
		}
	}

	/// <summary>
	/// Steps 0 and 3 wait 0.3 s on a dTimer coroutine, then run steps 1 and 2. Steps 1 and 2 fade
	/// _aniEquip to alpha 0 or 1 over 0.3 s and give the fade aniStep with 3 or 0 as its follow-up,
	/// which yields the cycle 2, 0, 1, 3, 2. Any other step does nothing.
	/// </summary>
	public void aniStep(int step) {

		dTimer timer;



		switch(step) {
		case 0:
			timer = new dTimer(0.3f, false, delegate(int repeatCount, dTimer runTitmer){
				aniStep(1);
			});
			base.StartCoroutine(timer.Start());
			break;
		case 1:
			_aniEquip.FadeTo(0.3f, 0.0f, iTween.LoopType.none, iTween.EaseType.linear, "aniStep", this.gameObject, 0.0f, 3);
			break;
		case 2:
			_aniEquip.FadeTo(0.3f, 1.0f, iTween.LoopType.none, iTween.EaseType.linear, "aniStep", this.gameObject, 0.0f, 0);
			break;
		case 3:
			timer = new dTimer(0.3f, false, delegate(int repeatCount, dTimer runTitmer){
				aniStep(2);
			});
			base.StartCoroutine(timer.Start());
			break;	
		}
	}

	public void setLevel(int level) {
		PRCardThumbnail thumbnail = _thumbnail.GetComponent<PRCardThumbnail>();

		if (thumbnail != null) {
			thumbnail.SetLevel(level);
		}

		PRPetThumbnail thumbnailPet = _thumbnail.GetComponent<PRPetThumbnail>();
		
		if (thumbnailPet != null) {
			thumbnailPet.SetLevel(level);
		}

	}

	public override void onClick() {

		if(_parent == null) {
		} 
	}

	/// <summary>
	/// Removes every listener, including the table forwarding added by setCell or TouchEnable, so
	/// only deleate runs on click.
	/// </summary>
	public void addBtnDelegate(UnityEngine.Events.UnityAction deleate) {
		_cellBtn.onClick.RemoveAllListeners();
		_cellBtn.onClick.AddListener(deleate);
	}

	/// <summary>
	/// Touch stays on only when enable is false. setInUsed, setEquip and setMAX use the same
	/// inverse pairing; setSelect leaves touch alone.
	/// </summary>
	public void setEnable(bool enable) {
		if (_thumbnail != null) {
			PRCardThumbnail thumbnail = _thumbnail.GetComponent<PRCardThumbnail>();
			if (thumbnail != null) {
				thumbnail.SetEnable(enable);
			}
			PRPetThumbnail thumbnailPet = _thumbnail.GetComponent<PRPetThumbnail>();
			if (thumbnailPet != null) {
				thumbnailPet.SetEnable(enable);
			}
		}
		TouchEnable(!enable);
	}
	
	public void setSelect(bool select) {
		if (_thumbnail != null) {
			PRCardThumbnail thumbnail = _thumbnail.GetComponent<PRCardThumbnail>();
			if (thumbnail != null) {
				thumbnail.SetSelected(select);
			}
			PRPetThumbnail thumbnailPet = _thumbnail.GetComponent<PRPetThumbnail>();
			if (thumbnailPet != null) {
				thumbnailPet.SetSelected(select);
			}
		}
	}
	
	public void setInUsed(bool inuse) {
		if (_thumbnail != null) {
			PRCardThumbnail thumbnail = _thumbnail.GetComponent<PRCardThumbnail>();
			if (thumbnail != null) {
				thumbnail.SetUsed(inuse);
			}
			PRPetThumbnail thumbnailPet = _thumbnail.GetComponent<PRPetThumbnail>();
			if (thumbnailPet != null) {
				thumbnailPet.SetUsed(inuse);
			}
		}
		TouchEnable(!inuse);
	}
	
	public void setEquip(bool equip) {
		if (_thumbnail != null) {
			PRCardThumbnail thumbnail = _thumbnail.GetComponent<PRCardThumbnail>();
			if (thumbnail != null) {
				thumbnail.SetEquipped(equip);
			}
			PRPetThumbnail thumbnailPet = _thumbnail.GetComponent<PRPetThumbnail>();
			if (thumbnailPet != null) {
				thumbnailPet.SetEquipped(equip);
			}
		}
		TouchEnable(!equip);
	}
	
	public void setMAX(bool max) {
		if (_thumbnail != null) {
			PRCardThumbnail thumbnail = _thumbnail.GetComponent<PRCardThumbnail>();
			if (thumbnail != null) {
				thumbnail.SetIsMaxLevel(max);
			}
			PRPetThumbnail thumbnailPet = _thumbnail.GetComponent<PRPetThumbnail>();
			if (thumbnailPet != null) {
				thumbnailPet.SetIsMaxLevel(max);
			}
		}
		TouchEnable(!max);
	}

	/// <summary>
	/// Clearing the listeners also drops any addBtnDelegate handler. With true the table-forwarding
	/// listener is restored; with false the button has no listener at all.
	/// </summary>
	public void TouchEnable(bool enable) {
		SetTouchEnabled(enable);
		_cellBtn.onClick.RemoveAllListeners();
		if (enable) {
			_cellBtn.onClick.AddListener(() => {
				if(_parent != null) {
					_parent.Delegate.onCellClicked(this, _mIndex);
				}
				onClick();
			});
		}
	}


}
