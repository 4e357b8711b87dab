/*
 * Plays the transition at the start of a prism jump, driven by flags on the MSGameScript
 * singleton. Start clones an entry background with three particle children into bgChangePanel and
 * keeps it hidden. When isPrismJumpEnter is set without a set effect, Update fades that background
 * in over 0.2 s through dValueTo, whose callbacks enterAlpha and enterEnd apply the alpha and then
 * hide it again. When a set effect is active and a unit name is known, Update instead hides
 * PrismLiveBG, clones the unit's set prefab, and fades the entry background out as white, one step
 * per frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class PRGameJumpEnterAni : MonoBehaviour {

    public GameObject UnitSetEffectGroup;
    public GameObject SetEffectBackGround;
    /// <summary>
    /// Live clone of SetEffectBackGround, created in the set-effect branch of Update.
    /// </summary>
    private GameObject curSetEffect;

    public GameObject bgChangePanel;

    /// <summary>
    /// True while the entry background fades out in the set-effect branch.
    /// </summary>
    bool _setEffectEnterBgAlphaToZero;

    Vector4 _setEffectEnterBgColor;

    // SetEffect Jump 사용시 제거
    GameObject PrismLiveBackGround;

    GameObject BgChangeEnterBG;
    Image imgBgChangeEnterBG;
    GameObject StartDropEffect;
    GameObject LightRaiseEffectL;
    GameObject LightRaiseEffectR;

    bool _liveEnterBgAlphaToZero;

    Vector3 _showBgTargetPos;

    Vector4 _prismLiveBgColor;

    // Use this for initialization
    void Start () {

        // Colour used for the fade-in of a plain jump entry; enterAlpha changes only its alpha.
        _prismLiveBgColor = new Vector4(0.007843138f, 0.03529412f, 0.09019608f, 1.0f);
        _setEffectEnterBgAlphaToZero = false;
        _setEffectEnterBgColor = new Vector4(1.0f, 1.0f, 1.0f, 1.0f);

        GameObject tbgChangeEnter = null;

        // Both branches load the same entry background; only the set prefab depends on
        // setUnitName.
        if (MSGameScript.Instance.setUnitName != string.Empty)
        {
            SetEffectBackGround = dAssetBundle.FindAsset<GameObject>("Game/GamePrefab/setPrefab/" + MSGameScript.Instance.setUnitName);
            tbgChangeEnter = dAssetBundle.FindAsset<GameObject>("Game/GamePrefab/g_prismlive_prefab/UnitSetSkillEnterBG");
        }
        else //없을시 프리즘 라이브 효과 사용
        {
            tbgChangeEnter = dAssetBundle.FindAsset<GameObject>("Game/GamePrefab/g_prismlive_prefab/UnitSetSkillEnterBG");
        }


        BgChangeEnterBG = (GameObject)Instantiate(tbgChangeEnter, Vector3.zero, Quaternion.identity);
        BgChangeEnterBG.transform.SetParent(bgChangePanel.transform, false);
        BgChangeEnterBG.name = "BgChangeEnterBG";
        BgChangeEnterBG.SetActive(false);
        imgBgChangeEnterBG = BgChangeEnterBG.GetComponent<Image>();

        // The prefab must have these three named children; FindChild returns null otherwise, and
        // reading .gameObject from null throws.
        StartDropEffect = BgChangeEnterBG.transform.FindChild("StarDropPS").gameObject;
        LightRaiseEffectL = BgChangeEnterBG.transform.FindChild("LightRaisePS_L").gameObject;
        LightRaiseEffectR = BgChangeEnterBG.transform.FindChild("LightRaisePS_R").gameObject;

        StartDropEffect.SetActive(false);
        LightRaiseEffectL.SetActive(false);
        LightRaiseEffectR.SetActive(false);
    }

    // Update is called once per frame
    void Update() {
        // 프리즘 환영의 강림 콘도가 없을 경우
        // 무조건 암점판을 처리하고
        // 프리즘 콘도 가 있을 경우
        // 콘도 처리 이후 기존 백판은 삭제한다.
        if (MSGameScript.Instance.isPrismJumpEnter && !MSGameScript.Instance.isSetEffectActive)
        {
            // The flag is consumed here, so each request starts the fade-in only once.
            MSGameScript.Instance.isPrismJumpEnter = false;
            BgChangeEnterBG.SetActive(true);
            // Tweens the alpha from 0 to 1 over 0.2 s linearly; the named callbacks are enterAlpha
            // for each value and enterEnd at the end, both on this object.
            BgChangeEnterBG.GetComponent<dValueTo>().ValueTo(0.0f, 1.0f, 0.2f, iTween.EaseType.linear, "enterAlpha", "enterEnd", gameObject);
            StartDropEffect.SetActive(true);
            LightRaiseEffectL.SetActive(true);
            LightRaiseEffectR.SetActive(true);
        }
        else if (MSGameScript.Instance.isPrismJumpEnter && MSGameScript.Instance.isSetEffectActive && MSGameScript.Instance.setUnitName != string.Empty)
        {
            BgChangeEnterBG.SetActive(true);
            MSGameScript.Instance.isSetEffectActive = false;
            // PrismLiveBackGround is assigned only in enterEnd, so this branch needs a plain jump
            // entry to have finished first.
            PrismLiveBackGround.SetActive(false);
            curSetEffect = (GameObject)Instantiate(SetEffectBackGround, Vector3.zero, Quaternion.identity);
            curSetEffect.transform.SetParent(UnitSetEffectGroup.transform, false);
            curSetEffect.name = MSGameScript.Instance.setUnitName;
            curSetEffect.SetActive(true);
            _setEffectEnterBgAlphaToZero = true;
        }


        // Alpha drops by 0.02 per frame from 1, so the fade lasts about 50 frames; the alpha is
        // then reset to 1 for the next use.
        if (_setEffectEnterBgAlphaToZero)
        {
            if (_setEffectEnterBgColor.w > 0.0f)
            {
                _setEffectEnterBgColor.w -= 0.02f;
                imgBgChangeEnterBG.color = _setEffectEnterBgColor;
            }
            else
            {
                BgChangeEnterBG.SetActive(false);
                _setEffectEnterBgAlphaToZero = false;
                _setEffectEnterBgColor.w = 1.0f;
            }
        }
    }


    void enterAlpha(float alpha)
    {
        _prismLiveBgColor.w = alpha;
        imgBgChangeEnterBG.color = _prismLiveBgColor;
    }

    /// <summary>
    /// GameObject.Find returns only active objects, so the sorting change is skipped while
    /// PrismLiveBG is hidden. Each call lowers its particle children by a further 10.
    /// </summary>
    void enterEnd()
    {
        PrismLiveBackGround = GameObject.Find("PrismLiveBG");
        if (PrismLiveBackGround != null)
        {
            for( int i = 0; i < PrismLiveBackGround.transform.childCount; i++)
            {
                ParticleSystem tPS = PrismLiveBackGround.transform.GetChild(i).GetComponent<ParticleSystem>();
                if(tPS != null)
                {
                    tPS.particleSystem.renderer.sortingOrder -= 10;
                }
            }
        }
        

        BgChangeEnterBG.SetActive(false);
    }

    void OnDestroy()
    {
        SetEffectBackGround = null;
        curSetEffect = null;
        BgChangeEnterBG = null;
        imgBgChangeEnterBG = null;
        PrismLiveBackGround = null;
        StartDropEffect = null;
        LightRaiseEffectL = null;
        LightRaiseEffectR = null;
    }

}
