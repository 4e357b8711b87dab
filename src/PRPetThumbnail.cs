/*
 * Displays one pet as a thumbnail. SetPet only stores the grade, brand and level, plus the texture
 * found through dAssetBundle. InitDisplay, run from Start or called later, pushes these into the
 * outline, grade badge, image and level display. The status overlays share one Disable_Image,
 * whose parent each setter shows or hides.
 */
using static PR;

using UnityEngine;
using UnityEngine.UI;

public class PRPetThumbnail : MonoBehaviour
{
    public Texture2D ThisPetImage;

    [Header("Image")]
    [Space(10)]
    public Image Outline;
    public Image Outline2;
    public RawImage PetImage;
    public Image Grade;
    public dNumber Level;
    public Image Disable_Image;
    public Sprite S_Disable_Selected;
    public Sprite S_Disable_Used;
    public Sprite S_Disable_Equipped;
    public Sprite S_Disable_MaxLevel;

    public Brand ThisPetType = Brand.COOL;
    public PR.Grade ThisPetGrade = PR.Grade.NORMAL;

    [Header("Sprites")]
    [Space(10)]
    public Sprite[] Level_Image = new Sprite[10];
    public Sprite[] S_Outline = new Sprite[7];
    public Sprite[] S_Outline2 = new Sprite[7];
    public Sprite[] S_Grade_N = new Sprite[7];
    public Sprite[] S_Grade_R = new Sprite[7];
    public Sprite[] S_Grade_SR = new Sprite[7];
    public Sprite[] S_Grade_PR = new Sprite[7];

    /// <summary>
    /// 99 is shown until SetPet supplies the pet's level.
    /// </summary>
    private int _level = 99;

    // Use this for initialization
    void Start()
    {
        InitDisplay();
    }

    public void InitDisplay()
    {
        // The brand value minus one indexes the sprite arrays, so brand 1 uses slot 0; a brand
        // below 1 would index out of range.
        int index = (int)(ThisPetType - 1);
        Outline.sprite = S_Outline[index];
        Outline2.sprite = S_Outline2[index];
        // Paired grades share a badge, and a grade without a case keeps the previous badge.
        switch (ThisPetGrade)
        {
            case PR.Grade.NORMAL:
                Grade.sprite = S_Grade_N[index];
                break;
            case PR.Grade.RARE:
            case PR.Grade.RARE2:
                Grade.sprite = S_Grade_R[index];
                break;
            case PR.Grade.SUPERRARE:
            case PR.Grade.SUPERRARE2:
                Grade.sprite = S_Grade_SR[index];
                break;
            case PR.Grade.PRETTYRARE:
            case PR.Grade.PRETTYRARE2:
                Grade.sprite = S_Grade_PR[index];
                break;
        }

        PetImage.texture = ThisPetImage;
        SetLevel(_level);
    }

    /// <summary>
    /// Does not redraw; call InitDisplay afterwards if Start has already run.
    /// </summary>
    public void SetPet(PRPet pet)
    {
        ThisPetGrade = pet.Grade;
        ThisPetType = pet.Brand;
        _level = pet.Level;
        
        ThisPetImage = dAssetBundle.FindAsset<Texture2D>("Pets/", pet.ThumbURL);
    }

    public void SetLevel(int level)
    {
        Level.initNumber((ulong)level, Level_Image);
    }

    /// <summary>
    /// Each setter swaps the sprite even when hiding, so the last call decides which overlay
    /// appears next.
    /// </summary>
    public void SetSelected(bool isSelected)
    {
        Disable_Image.transform.parent.gameObject.SetActive(isSelected);
        Disable_Image.sprite = S_Disable_Selected;
    }

    public void SetUsed(bool isUsed)
    {
        Disable_Image.transform.parent.gameObject.SetActive(isUsed);
        Disable_Image.sprite = S_Disable_Used;
    }

    public void SetEquipped(bool isEquipped)
    {
        Disable_Image.transform.parent.gameObject.SetActive(isEquipped);
        Disable_Image.sprite = S_Disable_Equipped;
    }

    public void SetIsMaxLevel(bool isMaxLevel)
    {
        Disable_Image.transform.parent.gameObject.SetActive(isMaxLevel);
        Disable_Image.sprite = S_Disable_MaxLevel;
    }

    public void SetEnable(bool enable)
    {
        // Shows or hides the overlay without changing its sprite; true shows it.
        Disable_Image.transform.parent.gameObject.SetActive(enable);
    }
}
