/*
 * Switches the backdrop from the prism show background to the prism live background, and makes the
 * show background's pivot follow MSGameScript.Instance._V_Bend. Start clones three prefabs: the
 * visible show background, the hidden live background named PrismLiveBG, and a hidden entry
 * overlay with three particle children. When isPrismLiveEnter is set, Update slides the show
 * background down 500 units over 1.5 s and shows the overlay. The tween's moveToEnd callback then
 * swaps the backgrounds and starts a per-frame fade-out of the overlay. From then on, FixedUpdate
 * shows the logo back only while _V_Bend is nonzero.
 */
using UnityEngine;
using UnityEngine.UI;

public class PRGamePrismLiveEnterAni : MonoBehaviour {

    public GameObject prismShowBackGroundPanel;
    GameObject PrismShowBackGround;
    RectTransform backGroundRectTrans;

    public GameObject prismLiveBackGroundPanel;
    GameObject PrismLiveBackGround;
    GameObject PrismLiveLogoBack;

    public GameObject bgChangePanel;
    GameObject PrismLiveEnterBG;
    Image imgPrismLiveEnterBG;
    GameObject StartDropEffect;
    GameObject LightRaiseEffectL;
    GameObject LightRaiseEffectR;

    Vector3 _showBgTargetPos;

    Vector4 _prismLiveBgColor;
    bool _liveEnterBgAlphaToZero;

    bool _ShowEndFlag;

    /// <summary>
    /// Pivot of the show background; y stays at 0.5 and x is recomputed every frame in Update.
    /// </summary>
    Vector2 backGroundPos;
    // Use this for initialization
    void Start () {
        GameObject tPrismShowBgOrigin;
        GameObject tPrismLiveBgOrigin;
        GameObject tbgChangeEnterOrigin;

        tPrismShowBgOrigin = dAssetBundle.FindAsset<GameObject>("Game/GamePrefab/g_prism_show_bg_prefab/PrismShowBG");
        tPrismLiveBgOrigin = dAssetBundle.FindAsset<GameObject>("Game/GamePrefab/g_prismlive_prefab/PrismLiveBG");
        tbgChangeEnterOrigin = dAssetBundle.FindAsset<GameObject>("Game/GamePrefab/g_prismlive_prefab/PrismLiveEnterBG");

        // Target of the slide-out, reached when moveToEnd fires.
        _showBgTargetPos = new Vector3(0.0f, -500.0f, 0.0f);

        PrismShowBackGround = (GameObject)Instantiate(tPrismShowBgOrigin, Vector3.zero, Quaternion.identity);
        PrismShowBackGround.transform.SetParent(prismShowBackGroundPanel.transform, false);
        PrismShowBackGround.name = "PrismShowBG";
        PrismShowBackGround.SetActive(true);
        backGroundRectTrans = PrismShowBackGround.GetComponent<RectTransform>();
        backGroundPos = new Vector2(0f, 0.5f);

        PrismLiveBackGround = (GameObject)Instantiate(tPrismLiveBgOrigin, Vector3.zero, Quaternion.identity);
        PrismLiveBackGround.transform.SetParent(prismLiveBackGroundPanel.transform, false);
        PrismLiveBackGround.name = "PrismLiveBG";
        PrismLiveBackGround.SetActive(false);
        // The live background must have a child named PrismLiveBack. It starts hidden, and
        // FixedUpdate controls it once the show has ended.
        PrismLiveLogoBack = PrismLiveBackGround.transform.FindChild("PrismLiveBack").gameObject;
        PrismLiveLogoBack.SetActive(false);

        PrismLiveEnterBG = (GameObject)Instantiate(tbgChangeEnterOrigin, Vector3.zero, Quaternion.identity);
        PrismLiveEnterBG.transform.SetParent(bgChangePanel.transform, false);
        PrismLiveEnterBG.name = "PrismLiveEnterBG";
        PrismLiveEnterBG.SetActive(false);
        imgPrismLiveEnterBG = PrismLiveEnterBG.GetComponent<Image>();

        StartDropEffect = PrismLiveEnterBG.transform.FindChild("StarDropPS").gameObject;
        LightRaiseEffectL = PrismLiveEnterBG.transform.FindChild("LightRaisePS_L").gameObject;
        LightRaiseEffectR = PrismLiveEnterBG.transform.FindChild("LightRaisePS_R").gameObject;
        
        StartDropEffect.SetActive(false);
        LightRaiseEffectL.SetActive(false);
        LightRaiseEffectR.SetActive(false);

        // Overlay colour; its alpha starts at 1 and is written to the image only once the fade-out
        // begins.
        _prismLiveBgColor = new Vector4(0.007843138f, 0.03529412f, 0.09019608f, 1.0f);
        _liveEnterBgAlphaToZero = false;

        _ShowEndFlag = false;

        // Moves the live background's particle systems 10 sorting orders back; enterEnd in
        // PRGameJumpEnterAni moves them a further 10 whenever it finds PrismLiveBG active.
        for (int i = 0; i < PrismLiveBackGround.transform.childCount; i++)
        {
            ParticleSystem tPS = PrismLiveBackGround.transform.GetChild(i).GetComponent<ParticleSystem>();
            if (tPS != null)
            {
                tPS.particleSystem.renderer.sortingOrder -= 10;
            }
        }
    }
    void FixedUpdate()
    {
        // _ShowEndFlag is set only in moveToEnd, so the logo back is left alone during the show.
        if (_ShowEndFlag)
        {
            if (MSGameScript.Instance._V_Bend == 0)
            {
                PrismLiveLogoBack.SetActive(false);
            }
            else
            {
                PrismLiveLogoBack.SetActive(true);
            }
        }
    }
	// Update is called once per frame
	void Update () {
        // Turns _V_Bend into the pivot's x: 0 gives 0.5, 40 gives 1.0 and -40 gives 0.0.
        backGroundPos.x = 0.5f - 0.5f * -(MSGameScript.Instance._V_Bend / 40);
        if(backGroundRectTrans != null)
        {
            backGroundRectTrans.pivot = backGroundPos;
        }
        if (MSGameScript.Instance.isPrismLiveEnter)
        {
            // Consumed at once so the slide starts only once; moveToEnd runs on this object when
            // the slide finishes.
            MSGameScript.Instance.isPrismLiveEnter = false;
            PrismShowBackGround.GetComponent<dMoveTo>().MoveTo(1.5f, 0.0f, _showBgTargetPos, iTween.EaseType.easeInOutSine, "moveToEnd", gameObject);
            PrismLiveEnterBG.SetActive(true);

            StartDropEffect.SetActive(true);
            LightRaiseEffectL.SetActive(true);
            LightRaiseEffectR.SetActive(true);
        }

        if (_liveEnterBgAlphaToZero)
        {
            // Alpha falls by 0.02 per frame from 1. The particles are hidden once it drops below
            // 0.9, after about six frames, and the whole fade takes about 50 frames.
            if (_prismLiveBgColor.w > 0.0f)
            {
                _prismLiveBgColor.w -= 0.02f;
                imgPrismLiveEnterBG.color = _prismLiveBgColor;
                if(_prismLiveBgColor.w < 0.9f)
                {
                    StartDropEffect.SetActive(false);
                    LightRaiseEffectL.SetActive(false);
                    LightRaiseEffectR.SetActive(false);
                }
                
            }
            else
            {
                _liveEnterBgAlphaToZero = false;
                // Set to exactly 0 because the last subtraction can leave the alpha slightly below
                // zero.
                _prismLiveBgColor.w = 0.0f;
                imgPrismLiveEnterBG.color = _prismLiveBgColor;
                PrismLiveEnterBG.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Slide completion: hides the show background, reveals the live one (which lets
    /// GameObject.Find locate PrismLiveBG), and starts the overlay fade.
    /// </summary>
    void moveToEnd()
    {
        PrismShowBackGround.SetActive(false);
        PrismLiveBackGround.SetActive(true);
        _liveEnterBgAlphaToZero = true;
        _ShowEndFlag = true;
    }

    void OnDestroy()
    {
        PrismShowBackGround = null;
        PrismLiveEnterBG = null;
        PrismLiveBackGround = null;
        StartDropEffect = null;
        LightRaiseEffectL = null;
        LightRaiseEffectR = null;
    }

}
