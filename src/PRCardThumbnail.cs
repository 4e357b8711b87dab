/*
 * Draws a card thumbnail from fields that SetCard fills from a PRCard: the picture, the pet
 * picture, brand outlines, a row of grade stars and a level number. SetCard only stores the data
 * and InitDisplay paints it, so callers run SetCard and then InitDisplay. Start paints once with
 * whatever the fields hold at that point. The status methods share one overlay image and swap its
 * sprite and visibility.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This script manages the display of the card, along with
/// its grade stars, level and status overlays. 
/// </summary>
public class PRCardThumbnail : MonoBehaviour 
{
	public Texture2D ThisCardImage = null;
	public Sprite ThisCardPet = null;

	[Header("Common")]
	[Space(10)]
	public Sprite Star_On= null;
	public Sprite Star_Off = null;
	public Sprite Star_Max = null;

	public Image Outline = null;
	public Image Pet_Outline = null;
	public Image Pet_Image = null;
	public RawImage CardImage = null;
	public Image Tenchou = null;
	public dNumber Level = null;

	public Image Disable_Image = null;
	public Sprite S_Disable_Selected = null;
	public Sprite S_Disable_Used = null;
	public Sprite S_Disable_Equipped = null;
	public Sprite S_Disable_MaxLevel = null;

	public PR.Brand ThisCardType = PR.Brand.COOL;
	public PR.Grade ThisCardGrade = PR.Grade.NORMAL;
	/// <summary>
	/// Needs at least 7 elements, because InitDisplay touches indices up to 6.
	/// </summary>
	public Image[] Star_Sprite = new Image[7];

	public Sprite[] Level_Image = new Sprite[10];

	[Space(10)]
	[Header("Sprites")]
	public Sprite[] S_Outline = new Sprite[7];
	/// <summary>
	/// InitDisplay indexes this and S_Outline by the brand's enum value minus 1.
	/// </summary>
	public Sprite[] S_Pet_Outline = new Sprite[7];

	/// <summary>
	/// Shown by InitDisplay until SetCard replaces it, so a thumbnail painted before SetCard
	/// displays 99.
	/// </summary>
	private int _level = 99;
	public bool hasPet = true;
	private bool isTenchou = true;

	private void Start ()
	{
		InitDisplay();
	}

	public void InitDisplay () 
	{



		// All stars are hidden first so that a grade with fewer stars leaves none from a previous
		// grade showing.
		for (int i = 0; i < Star_Sprite.Length; i++) {
			Star_Sprite[i].gameObject.SetActive(false);
		}

		Tenchou.gameObject.SetActive(isTenchou);
		Pet_Image.gameObject.SetActive(hasPet);

		// Brand values are taken as starting at 1: a brand with value 1 picks element 0 of each
		// outline array, and a value of 0 would index -1 and throw.
		int uiIndex = ((int)ThisCardType - 1);

		CardImage.texture = ThisCardImage;
		Pet_Image.sprite = ThisCardPet;
		Outline.sprite = S_Outline[uiIndex];
		Pet_Outline.sprite = S_Pet_Outline[uiIndex];


		// Grades with no trailing Off and Max pair fill every star they show. NORMAL, RARE2 and
		// SUPERRARE2 end in one Off star and one Max star; RARE2, for example, shows On, On, On,
		// Off, Max. Grades not listed show no stars.
		switch (ThisCardGrade)
		{
		case PR.Grade.NORMAL:
			// 1 filled star
			for (int i = 0; i < 3; i++) {
				Star_Sprite[i].gameObject.SetActive(true);
			}
			Star_Sprite[0].sprite = Star_On;
			Star_Sprite[1].sprite = Star_Off;
			Star_Sprite[2].sprite = Star_Max;
			break;
		case PR.Grade.RARE:
			// 2 stars
			for (int i = 0; i < 2; i++) {
				Star_Sprite[i].gameObject.SetActive(true);
				Star_Sprite[i].sprite = Star_On;
			}
			break;
		case PR.Grade.RARE2:
			// 3 stars
			for (int i = 0; i < 5; i++) {
				Star_Sprite[i].gameObject.SetActive(true);
				Star_Sprite[i].sprite = Star_On;
		}
			Star_Sprite[3].sprite = Star_Off;
			Star_Sprite[4].sprite = Star_Max;
			break;
		case PR.Grade.SUPERRARE:
			// 4 stars
			for (int i = 0; i < 4; i++) {
				Star_Sprite[i].gameObject.SetActive(true);
				Star_Sprite[i].sprite = Star_On;
		}
			break;
		case PR.Grade.SUPERRARE2:
			// 7 stars
			for (int i = 0; i < 7; i++) {
				Star_Sprite[i].gameObject.SetActive(true);
				Star_Sprite[i].sprite = Star_On;
			}
			Star_Sprite[5].sprite = Star_Off;
			Star_Sprite[6].sprite = Star_Max;
			break;
		case PR.Grade.PRETTYRARE:
			// 6 stars
			for (int i = 0; i < 6; i++) {
				Star_Sprite[i].gameObject.SetActive(true);
				Star_Sprite[i].sprite = Star_On;
		}
			break;
		case PR.Grade.PRETTYRARE2:
			// 7 stars
			for (int i = 0; i < 7; i++) {
				Star_Sprite[i].gameObject.SetActive(true);
				Star_Sprite[i].sprite = Star_On;
		}
			break;
		default:
			break;
		}

		// Applies the stored level, so a card at level 0 hides the Level child.
		SetLevel(_level);
	}

	/// <summary>
	/// A null card returns without changes and leaves the previous data in place for the next
	/// InitDisplay.
	/// </summary>
	public void SetCard(PRCard card) {
		if(card == null) {
			return;
		}
		ThisCardGrade = card.Grade;
		ThisCardType = card.Brand;
		_level = card.Level;

		hasPet = card.EquipPet != null;

		isTenchou = card.IsTenchou();

		// Both images are looked up in the asset bundle under Cards/ by the card's URLs.
		ThisCardImage = dAssetBundle.FindAsset<Texture2D>("Cards/", card.ThumbURL);
		ThisCardPet = dAssetBundle.FindAsset<Sprite>("Cards/", card.PetURL);
	}

	/// <summary>
	/// Level 0 hides the child named Level; any other value is drawn by Level with the Level_Image
	/// sprites. The child is found by name, so it must keep that name in the prefab.
	/// </summary>
	public void SetLevel(int level) {
		if(level == 0) {
			transform.FindChild("Level").gameObject.SetActive(false);
		}
		else {
			transform.FindChild("Level").gameObject.SetActive(true);
			Level.initNumber((ulong)level, Level_Image, false);
		}
	}

	public void SetCollect() {
		Pet_Outline.gameObject.SetActive(false);
	}

	/// <summary>
	/// SetSelected, SetUsed, SetEquipped and SetIsMaxLevel share Disable_Image and its parent, so
	/// the last call wins: SetUsed(false) after SetSelected(true) hides the selected overlay too.
	/// </summary>
	public void SetSelected(bool isSelected) {
		Disable_Image.transform.parent.gameObject.SetActive(isSelected);
		Disable_Image.sprite = S_Disable_Selected;
		Disable_Image.enabled = isSelected;
	}

	public void SetUsed(bool isUsed) {
		Disable_Image.transform.parent.gameObject.SetActive(isUsed);
		Disable_Image.sprite = S_Disable_Used;
		Disable_Image.enabled = isUsed;
	}

	public void SetEquipped(bool isEquipped) {
		Disable_Image.transform.parent.gameObject.SetActive(isEquipped);
		Disable_Image.sprite = S_Disable_Equipped;
		Disable_Image.enabled = isEquipped;
	}

	public void SetIsMaxLevel(bool isMaxLevel) {
		Disable_Image.transform.parent.gameObject.SetActive(isMaxLevel);
		Disable_Image.sprite = S_Disable_MaxLevel;
		Disable_Image.enabled = isMaxLevel;
	}

	/// <summary>
	/// With true the overlay's parent is shown while the image itself stays hidden; with false the
	/// parent is hidden.
	/// </summary>
	public void SetEnable(bool enable) {
		Disable_Image.transform.parent.gameObject.SetActive(enable);
		Disable_Image.enabled = !enable;
	}
}
