/*
 * Builds a card's on-screen frame from its brand and grade, then animates it according to the
 * grade. SetCard copies a PRCard's grade and brand and loads its art through dAssetBundle. Start
 * loads the particle textures and runs InitDisplay once, so SetCard and DisableFrame only change
 * the layout if they are called before Start. InitDisplay picks per-brand sprites from the
 * seven-slot arrays, hides every frame piece, and then turns on the pieces and stars for the
 * grade. FixedUpdate then either cycles a hue on the Mask material or keeps spawning rising
 * particles under Card_BG, which particleUpdate spins and destroys.
 */
using UnityEngine;
using UnityEngine.UI;

public class PRCardImage : MonoBehaviour
{
	public Sprite ThisCardName;
	public Texture2D ThisCardImage;
	public Texture2D ThisCardBackground;
	public Sprite ThisCardPet;

	/// <summary>
	/// The integer value minus one indexes every seven-slot array below, so brands map to slots 0
	/// to 6.
	/// </summary>
	public PR.Brand ThisCardType = PR.Brand.LOVELY;
	public PR.Grade ThisCardGrade = PR.Grade.NORMAL;
	/// <summary>
	/// Needs at least seven entries, because the SUPERRARE2 and PRETTYRARE2 branches of InitDisplay
	/// use indexes 0 to 6.
	/// </summary>
	public UnityEngine.UI.Image[] Star_Sprite = new UnityEngine.UI.Image[7];
	[Header("Common")][Space(10)]
	public Sprite Star_On;
	public Sprite Star_Off;
	public Sprite Star_Max;
	public Image Outline;
	public Image Pet_Outline;
	public Image Pet_Image;

	public Image NameTag;
	public Image Name;

	public Image Grade;

	[Space(10)][Header("Normal")]
	public Image[] Edge = new Image[2];

	[Header("Rare")][Space(10)]
	public Image[] Edge2 = new Image[2];
	public Image[] TopBottom = new Image[2];

	[Header("SuperRare")][Space(10)]
	public Image[] LeftRight = new Image[2];
	
	[Header("PrismRare")][Space(10)]
	public Image[] Edge3 = new Image[2];
	public Image[] LeftRight2 = new Image[2];
	public Image[] TopBottom2 = new Image[2];
	public RawImage CardImage;
	public RawImage Mask;
	public Image Card_BG;
	public GameObject Card_Particle;
	public Texture S_Card_Particle;
	[Header("Sprites")][Space(10)]
	public Sprite[] S_Outline = new Sprite[7];
	public Sprite[] S_Edge_LeftTop = new Sprite[7];
	public Sprite[] S_Edge_RightTop = new Sprite[7];
	public Sprite[] S_Edge_LeftBottom = new Sprite[7];
	public Sprite[] S_Edge_RightBottom = new Sprite[7];
	public Sprite[] S_NameTag = new Sprite[7];
	public Sprite[] S_Edge_LeftTop2 = new Sprite[7];
	public Sprite[] S_LeftRight = new Sprite[7];
	public Sprite[] S_LeftRight2 = new Sprite[7];
	public Sprite[] S_TopBottom = new Sprite[7];
	public Sprite[] S_TopBottom2 = new Sprite[7];

	public Sprite[] S_Grade_N = new Sprite[7];
	public Sprite[] S_Grade_R = new Sprite[7];
	public Sprite[] S_Grade_SR = new Sprite[7];
	public Sprite[] S_Grade_PR = new Sprite[7];

	
	public Sprite[] S_Pet_Outline = new Sprite[7];

	public Sprite[] S_Card_BG = new Sprite[7];

	public Texture[] S_Card_Particle2 = new Texture[7];
	
	public Color[] C_Card_Color_1 = new Color[7];
	public Color[] C_Card_Color_2 = new Color[7];
	public Color[] C_Card_Color_3 = new Color[7];

	/// <summary>
	/// Only Start reads this, so DisableFrame has no effect once Start has run.
	/// </summary>
	private bool disableFrame = false;
	/// <summary>
	/// SetCard sets this from whether the card has an equipped pet, and InitDisplay shows or hides
	/// Pet_Image from it.
	/// </summary>
	private bool hasPet = true;
	/// <summary>
	/// The hue sent to the Mask material. FixedUpdate sweeps it from -1 up past 1 and then wraps it
	/// back to -1.
	/// </summary>
	private float _hueValue = -1.0f;
	
	/// <summary>
	/// Counts FixedUpdate calls between trickle spawns once the initial fill is done.
	/// </summary>
	private int curParticle = 0;
	/// <summary>
	/// True only for the first particle pass, which fills Card_BG up to the cap at random heights.
	/// After that pass it is false, and each spawn adds one pair from the bottom.
	/// </summary>
	private bool immCreate = true;
	// Use this for initialization
	void Start ()
	{
		// Start runs before the first FixedUpdate, so these textures are in place before any
		// particle uses them. The order of slots 0 to 6 must match the brand index that
		// InitDisplay and FixedUpdate compute.
		S_Card_Particle = dAssetBundle.FindAsset<Texture>("Game/PrismLiveAni/Texture/gauge_light");
		S_Card_Particle2[0] = dAssetBundle.FindAsset<Texture>("Game/SkillEffectParticle/Skill_Effect/effect/lovely");
		S_Card_Particle2[1] = dAssetBundle.FindAsset<Texture>("Game/SkillEffectParticle/Skill_Effect/effect/pop");
		S_Card_Particle2[2] = dAssetBundle.FindAsset<Texture>("Game/SkillEffectParticle/Skill_Effect/effect/cool");
		S_Card_Particle2[3] = dAssetBundle.FindAsset<Texture>("Game/SkillEffectParticle/Skill_Effect/effect/sexy");
		S_Card_Particle2[4] = dAssetBundle.FindAsset<Texture>("Game/SkillEffectParticle/Skill_Effect/effect/femi");
		S_Card_Particle2[5] = dAssetBundle.FindAsset<Texture>("Game/SkillEffectParticle/Skill_Effect/effect/ethnic");
		S_Card_Particle2[6] = dAssetBundle.FindAsset<Texture>("Game/SkillEffectParticle/Skill_Effect/effect/star");

		InitDisplay();

		// Runs after InitDisplay, so it overrides whatever the grade switched on. It hides every
		// direct child except the one named Mask, whether or not the grade enabled Mask.
		if(disableFrame)
		{
			for(int i=0;i<transform.childCount;i++)
			{
				Transform t = transform.GetChild(i);
				if(t.name != "Mask")
					t.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Clears every inspector reference and array slot. The loops use fixed counts of 2 and 7, so
	/// any array serialized shorter than that would throw here.
	/// </summary>
	void OnDestroy()
	{
		ThisCardName = null;
		ThisCardImage = null;
		ThisCardBackground = null;
		Star_On = null;
		Star_Off = null;
		Star_Max = null;
		Outline = null;
		Pet_Outline = null;
		Pet_Image = null;
		NameTag = null;
		Name = null;
		Grade = null;
		Mask = null;
		CardImage = null;
		Card_BG = null;
		Card_Particle = null;

		for(int i=0;i<2;i++)
		{
			Edge[i] = null;
			Edge2[i] = null;
			Edge3[i] = null;
			TopBottom[i] = null;
			LeftRight[i] = null;
			LeftRight2[i] = null;
			TopBottom2[i] = null;		
		}
			
		for(int i=0;i<7;i++)
		{
			Star_Sprite[i] = null;
			S_Outline[i] = null;
			S_Edge_LeftTop[i] = null;
			S_Edge_RightTop[i] = null;
			S_Edge_LeftBottom[i] = null;
			S_Edge_RightBottom[i] = null;
			S_NameTag[i] = null;
			S_Edge_LeftTop2[i] = null;
			S_LeftRight[i] = null;
			S_LeftRight2[i] = null;
			S_TopBottom[i] = null;
			S_TopBottom2[i] = null;

			S_Grade_N[i] = null;
			S_Grade_R[i] = null;
			S_Grade_SR[i] = null;
			S_Grade_PR[i] = null;
		
			S_Pet_Outline[i] = null;
			S_Card_BG[i] = null;
			S_Card_Particle2[i] = null;
		}

		S_Card_Particle = null;
	}

	void InitDisplay()
	{
        CardImage.texture = ThisCardImage;
		Name.sprite = ThisCardName;
		Pet_Image.sprite = ThisCardPet;

		// Example: a brand with integer value 1 reads slot 0. A value of 0 would give -1 and throw
		// on the first array read.
		int typeNum = (int)ThisCardType-1;
		Outline.sprite = S_Outline[typeNum];
		NameTag.sprite = S_NameTag[typeNum];

		// Every piece gets its sprite regardless of grade. The switch below decides which pieces
		// are visible.
		Edge[0].sprite = S_Edge_LeftTop[typeNum];
		Edge[1].sprite = S_Edge_RightBottom[typeNum];

		Edge2[0].sprite = S_Edge_LeftBottom[typeNum];
		Edge2[1].sprite = S_Edge_RightTop[typeNum];

		Edge3[0].sprite = S_Edge_LeftTop2[typeNum];
		Edge3[1].sprite = S_Edge_LeftTop2[typeNum];

		TopBottom[0].sprite = S_TopBottom[typeNum];
		TopBottom[1].sprite = S_TopBottom[typeNum];

		TopBottom2[0].sprite = S_TopBottom2[typeNum];
		TopBottom2[1].sprite = S_TopBottom2[typeNum];

		LeftRight[0].sprite = S_LeftRight[typeNum];
		LeftRight[1].sprite = S_LeftRight[typeNum];

		LeftRight2[0].sprite = S_LeftRight2[typeNum];
		LeftRight2[1].sprite = S_LeftRight2[typeNum];

		Pet_Outline.sprite = S_Pet_Outline[typeNum];
		Card_BG.sprite = S_Card_BG[typeNum];

		// Everything optional starts hidden, so each grade case only has to switch on its own
		// pieces and stars.
		for(int i = 0; i < Star_Sprite.Length; i ++)
		{
			Star_Sprite[i].gameObject.SetActive(false);
		}

		for(int i=0;i<Edge.Length;i++)
		{
			Edge[i].gameObject.SetActive(false);
		}

		for(int i=0;i<Edge2.Length;i++)
		{
			Edge2[i].gameObject.SetActive(false);
		}

		for(int i=0;i<TopBottom.Length;i++)
		{
			TopBottom[i].gameObject.SetActive(false);
		}

		for(int i=0;i<TopBottom2.Length;i++)
		{
			TopBottom2[i].gameObject.SetActive(false);
		}

		for(int i=0;i<LeftRight.Length;i++)
		{
			LeftRight[i].gameObject.SetActive(false);
		}

		for(int i=0;i<Edge3.Length;i++)
		{
			Edge3[i].gameObject.SetActive(false);
		}

		for(int i=0;i<LeftRight2.Length;i++)
		{
			LeftRight2[i].gameObject.SetActive(false);
		}
		Mask.gameObject.SetActive (false);
		Card_BG.gameObject.SetActive(true);
		// A grade with no case here leaves every piece and star hidden and keeps the previous
		// Grade sprite.
		switch(ThisCardGrade)
		{
		case PR.Grade.NORMAL:
			for(int i=0;i<3;i++)
			{
				Star_Sprite[i].gameObject.SetActive(true);
			}
			// NORMAL shows three stars, set to on, off and max.
			Star_Sprite[0].sprite = Star_On;
			Star_Sprite[1].sprite = Star_Off;
			Star_Sprite[2].sprite = Star_Max;

			for(int i=0;i<Edge.Length;i++)
			{
				Edge[i].gameObject.SetActive(true);
			}
			Grade.sprite = S_Grade_N[typeNum];
			break;

		case PR.Grade.RARE:
			for(int i=0;i<2;i++)
			{
				Star_Sprite[i].gameObject.SetActive(true);
				Star_Sprite[i].sprite = Star_On;
			}
			for(int i=0;i<Edge.Length;i++)
			{
				Edge[i].gameObject.SetActive(true);
			}
			for(int i=0;i<Edge2.Length;i++)
			{
				Edge2[i].gameObject.SetActive(true);
			}
			for(int i=0;i<TopBottom.Length;i++)
			{
				TopBottom[i].gameObject.SetActive(true);
			}

			Grade.sprite = S_Grade_R[typeNum];
			break;

		case PR.Grade.RARE2:
			for(int i=0;i<5;i++)
			{
				Star_Sprite[i].gameObject.SetActive(true);
				Star_Sprite[i].sprite = Star_On;
			}
			// Slots 0 to 2 stay on, and slots 3 and 4 become off and max, giving five visible
			// stars.
			Star_Sprite[3].sprite = Star_Off;
			Star_Sprite[4].sprite = Star_Max;

			for(int i=0;i<Edge.Length;i++)
			{
				Edge[i].gameObject.SetActive(true);
			}
			for(int i=0;i<Edge2.Length;i++)
			{
				Edge2[i].gameObject.SetActive(true);
			}
			for(int i=0;i<TopBottom.Length;i++)
			{
				TopBottom[i].gameObject.SetActive(true);
			}
			Grade.sprite = S_Grade_R[typeNum];
			break;

		case PR.Grade.SUPERRARE:
			for(int i=0;i<4;i++)
			{
				Star_Sprite[i].gameObject.SetActive(true);
				Star_Sprite[i].sprite = Star_On;
			}
			for(int i=0;i<Edge.Length;i++)
			{
				Edge[i].gameObject.SetActive(true);
			}
			for(int i=0;i<Edge2.Length;i++)
			{
				Edge2[i].gameObject.SetActive(true);
			}
			for(int i=0;i<TopBottom2.Length;i++)
			{
				TopBottom2[i].gameObject.SetActive(true);
			}
			for(int i=0;i<LeftRight.Length;i++)
			{
				LeftRight[i].gameObject.SetActive(true);
			}

			Grade.sprite = S_Grade_SR[typeNum];
			break;

		case PR.Grade.SUPERRARE2:
			for(int i=0;i<7;i++)
			{
				Star_Sprite[i].gameObject.SetActive(true);
				Star_Sprite[i].sprite = Star_On;
			}
			// Slots 0 to 4 stay on, and slots 5 and 6 become off and max.
			Star_Sprite[5].sprite = Star_Off;
			Star_Sprite[6].sprite = Star_Max;
			for(int i=0;i<Edge.Length;i++)
			{
				Edge[i].gameObject.SetActive(true);
			}
			for(int i=0;i<Edge2.Length;i++)
			{
				Edge2[i].gameObject.SetActive(true);
			}
			for(int i=0;i<TopBottom2.Length;i++)
			{
				TopBottom2[i].gameObject.SetActive(true);
			}
			for(int i=0;i<LeftRight.Length;i++)
			{
				LeftRight[i].gameObject.SetActive(true);
			}

			Grade.sprite = S_Grade_SR[typeNum];
			break;

		case PR.Grade.PRETTYRARE:
			// These grades hide the plain background and show Mask, whose material FixedUpdate
			// animates.
			Card_BG.gameObject.SetActive(false);
			for(int i=0;i<6;i++)
			{
				Star_Sprite[i].gameObject.SetActive(true);
				Star_Sprite[i].sprite = Star_On;
			}
			for(int i=0;i<Edge.Length;i++)
			{
				Edge[i].gameObject.SetActive(true);
			}
			for(int i=0;i<Edge3.Length;i++)
			{
				Edge3[i].gameObject.SetActive(true);
			}
			for(int i=0;i<Edge2.Length;i++)
			{
				Edge2[i].gameObject.SetActive(true);
			}
			for(int i=0;i<LeftRight2.Length;i++)
			{
				LeftRight2[i].gameObject.SetActive(true);
			}

			Grade.sprite = S_Grade_PR[typeNum];
			Mask.gameObject.SetActive (true);
			break;

		case PR.Grade.PRETTYRARE2:
			Card_BG.gameObject.SetActive(false);
			for(int i=0;i<7;i++)
			{
				Star_Sprite[i].gameObject.SetActive(true);
				Star_Sprite[i].sprite = Star_On;
			}
			for(int i=0;i<Edge.Length;i++)
			{
				Edge[i].gameObject.SetActive(true);
			}
			for(int i=0;i<Edge3.Length;i++)
			{
				Edge3[i].gameObject.SetActive(true);
			}
			for(int i=0;i<Edge2.Length;i++)
			{
				Edge2[i].gameObject.SetActive(true);
			}
			for(int i=0;i<LeftRight2.Length;i++)
			{
				LeftRight2[i].gameObject.SetActive(true);
			}

			Grade.sprite = S_Grade_PR[typeNum];
			Mask.gameObject.SetActive (true);
			break;
		}

		// Sizes the image to the sprite chosen in the switch, so this call must come after it.
		Grade.SetNativeSize ();
		Pet_Image.gameObject.SetActive (hasPet);
	}

	public void SetCard( PRCard card )
	{
		ThisCardGrade = card.Grade;
		ThisCardType = card.Brand;
		// Only sets fields here. The visuals are built by InitDisplay, which runs only from Start.
		ThisCardImage = dAssetBundle.FindAsset<Texture2D> ("Cards/", card.ImageURL);
		ThisCardName = dAssetBundle.FindAsset<Sprite> ("Cards/", card.NameURL);
		ThisCardBackground = dAssetBundle.FindAsset<Texture2D> ("Cards/", card.BackgroundURL);
		ThisCardPet = dAssetBundle.FindAsset<Sprite> ("Cards/", card.PetURL);
		hasPet = card.EquipPet != null;
	}

	void FixedUpdate()
	{
		// Depends on the order of the grade enum. PRETTYRARE and later values take the hue branch,
		// values from SUPERRARE up to just below PRETTYRARE take the particle branch, and lower
		// grades do nothing here.
		if (ThisCardGrade >= PR.Grade.PRETTYRARE) 
		{
			Material m = Mask.material;

			if (m != null)
			{
				m.SetTexture("_Texture0", ThisCardBackground);
				m.SetFloat("_HueValue", _hueValue);

				// Below zero the hue climbs at a third of the rate. Going from -1 to 0 takes about
				// three seconds and from 0 to 1 about one, a four-second cycle before it wraps to
				// -1.
				if (_hueValue < 0)
					_hueValue += Time.deltaTime / 3.0f;
				else
					_hueValue += Time.deltaTime;

				if (_hueValue > 1)
					_hueValue = -1;
			}
		}
		else if (ThisCardGrade >= PR.Grade.SUPERRARE) 
		{
			var maxparticle = 200;

			// The child count includes both particle kinds and anything else under Card_BG. Each
			// pass adds two, so the initial fill can end at 201.
			while (Card_BG.transform.childCount < maxparticle)
			{
				if (!immCreate)
				{
					// After the fill, curParticle goes from 0 to 4 with a break on each call. On
					// the sixth call it reads 5, passes the check and is reset, so one pair spawns
					// every sixth FixedUpdate while the count is under the cap.
					if (curParticle++ < 5)
						break;
				}

				curParticle = 0;

				GameObject img = Instantiate(Card_Particle.gameObject) as GameObject;
				img.name = "light";
				var raw = img.GetComponent<RawImage>();
				raw.texture = S_Card_Particle;
				raw.SetNativeSize ();

				img.transform.SetParent(Card_BG.transform, false);
				// Index 0 draws the light behind the brand particles, which are appended last.
				img.transform.SetSiblingIndex(0);
				// During the fill, particles are scattered over the full height. Later ones start
				// at the bottom edge, -575.
				img.transform.localPosition = new Vector3(Random.Range(-320f, 320f), immCreate? Random.Range(-575f, 575f) : -575f, 0);
				img.transform.localRotation = Quaternion.Euler(0, 0, Random.Range(0f, 320f));
				img.transform.localScale = new Vector3(1, 1, 1);

				// The target y of 1200 lies past the 575 line where particleUpdate destroys the
				// object, so particles are removed before the tween ends.
				iTween.MoveTo(img, iTween.Hash("y", 1200, "speed", Random.Range(16f, 20f), "islocal", true, "onupdate", "particleUpdate", "onupdatetarget", gameObject, "onupdateparams", img));

				var colIdx = (int)ThisCardType - 1;

				img = Instantiate(Card_Particle.gameObject) as GameObject;
				img.name = "" + ThisCardType;
				raw = img.GetComponent<RawImage>();
				raw.texture = S_Card_Particle2[colIdx];
				
				// Random.Range with int arguments excludes the maximum, so this picks 0, 1 or 2,
				// one for each colour array.
				int rndNum = Random.Range (0, 3);

				if (rndNum == 0)
					raw.color = C_Card_Color_1 [colIdx];
				else if (rndNum == 1)
					raw.color = C_Card_Color_2 [colIdx];
				else
					raw.color = C_Card_Color_3 [colIdx];

				img.transform.SetParent(Card_BG.transform, false);
				img.transform.SetSiblingIndex(Card_BG.transform.childCount);
				img.transform.localPosition = new Vector3(Random.Range(-320f, 320f), immCreate? Random.Range(-575f, 575f) : -575f, 0);
				img.transform.localRotation = Quaternion.Euler(0, 0, Random.Range(0f, 320f));
				img.transform.localScale = new Vector3(0.25f, 0.25f, 0.25f);	
				
				iTween.MoveTo(img, iTween.Hash("y", 1200, "speed", Random.Range(10f, 12f), "islocal", true, "onupdate", "particleUpdate", "onupdatetarget", gameObject, "onupdateparams", img));

				// Outside the fill, each call makes at most one pair.
				if (!immCreate)
					break;
			}

			immCreate = false;
		}
	}

	/// <summary>
	/// iTween calls this on every update of a particle's tween, passing that particle as the
	/// parameter.
	/// </summary>
	void particleUpdate (Object o)
	{
		GameObject obj = (GameObject)o;

		float delta = Time.deltaTime;
		
		// Only light particles carry this name. They spin 50 times as fast: about 50 degrees per
		// second against one.
		if (obj.name == "light")
			delta *= 50.0f;
		obj.transform.Rotate (Vector3.forward, delta);
		
		// Matches the top of the spawn range, so particles live between -575 and 575.
		if (obj.transform.localPosition.y >= 575)
			Destroy(obj);
	}

	public void DisableFrame(bool var)
	{
		disableFrame = var;
	}
}
