/*
 * Shows a short judgement popup (perfect, great, good or miss), driven by two counters on the
 * MSGameScript singleton: judgeAniCnt and judgeAniStep. When both counters are 0, Update builds
 * fresh popup objects from the asset-bundle templates through AddJudgeObj. On every frame it then
 * looks up the alpha and scale for the current step, pushes them onto the objects through
 * ApplyJudgeEffect, and advances both counters by one. Step 12 writes -1 to both counters, and on
 * the next frame that idle state makes Update remove the objects through OnRemoveAllJudgeObj. The
 * step moves once per frame, so the popup always lasts 13 frames whatever the frame rate.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PRGameJudgeAni : MonoBehaviour {
	
	// OBJ
    public GameObject judgePanel;

    /// <summary>
    /// Templates looked up once in Start; they are only cloned by AddJudgeObj and are never shown
    /// themselves.
    /// </summary>
    GameObject judgePerfectBg;
	GameObject judgePerfect;
	GameObject judgeGreat;
	GameObject judgeGood;
	GameObject judgeMiss;


    /// <summary>
    /// Scale of the main popup before any step runs; step 0 sets the same 0.8 again.
    /// </summary>
    float initScaleValue = 0.8f;
	
	// 알파값
	Vector4 judgeAniAlpha;
	// 스케일값
	float judgeAniScaleVal;
    /// <summary>
    /// Scale applied to the main popup; only x and y are rewritten from judgeAniScaleVal each
    /// frame, while z stays at 1 from Start.
    /// </summary>
    Vector3 judgeAniScaleVec;

    /// <summary>
    /// Alpha and scale for the perfect background layer, which has separate x and y scales so it
    /// can stretch unevenly, for example 1.08 by 1.25 on steps 2 and 3.
    /// </summary>
    Vector4 judgeAniAlphaPG;
    float judgeAniScaleValPG_X;
    float judgeAniScaleValPG_Y;
    Vector3 judgeAniScaleVecPG;

    /// <summary>
    /// Three parallel lists: entry i of each refers to the same spawned object, its RectTransform
    /// and its Image. For a perfect judgement, index 0 is the background and index 1 is the text;
    /// the other judgements use index 0 only.
    /// </summary>
    private List<GameObject> judgeEffList;
    private List<RectTransform> judgeEffRTransList;
    private List<Image> judgeEffImgList;

    /// <summary>
    /// Local offsets under judgePanel for the popup and the perfect background; the background sits
    /// 0.1 lower than the text.
    /// </summary>
    private Vector3 judgeEffPos;
    private Vector3 judgePefectBgPos;

    // Use this for initialization
    void Start () {

        // Templates are resolved only here, so AddJudgeObj needs Start to have run before the
        // first judgement arrives.
        judgePerfectBg = dAssetBundle.FindAsset<GameObject>("Game/GamePrefab/g_judge_ani_prefab/_perfect_bg");
        judgePerfect = dAssetBundle.FindAsset<GameObject>("Game/GamePrefab/g_judge_ani_prefab/_perfect");
        judgeGreat = dAssetBundle.FindAsset<GameObject>("Game/GamePrefab/g_judge_ani_prefab/_great");
        judgeGood = dAssetBundle.FindAsset<GameObject>("Game/GamePrefab/g_judge_ani_prefab/_good");
        judgeMiss = dAssetBundle.FindAsset<GameObject>("Game/GamePrefab/g_judge_ani_prefab/_miss");

        // Vector4 values are turned into Image colours as RGBA, so this is white with w as the
        // alpha; alpha starts at 0, so nothing is visible before the first step.
        judgeAniAlpha = new Vector4(1.0f, 1.0f, 1.0f, 0.0f);
        judgeAniScaleVec = new Vector3(1.0f, 1.0f, 1.0f);
        judgeAniScaleVal = initScaleValue;

        judgeAniAlphaPG = new Vector4(1.0f, 1.0f, 1.0f, 0.0f);
        // The background's base scale is 1.1, but x and y are overwritten every step and only z
        // keeps 1.1.
        judgeAniScaleVecPG = new Vector3(1.1f, 1.1f, 1.0f);
        judgeAniScaleValPG_X = 0.0f;
        judgeAniScaleValPG_Y = 0.0f;

        judgeEffPos = new Vector3(0.0f, -45.0f, 0.0f);
        judgePefectBgPos = new Vector3(0.0f, -45.1f, 0.0f);

        // The lists are created empty here; until AddJudgeObj fills them, ApplyJudgeEffect and
        // OnRemoveAllJudgeObj find nothing to do.
        judgeEffList = new List<GameObject>();
        judgeEffRTransList = new List<RectTransform>();
        judgeEffImgList = new List<Image>();
        

    }

    // Update is called once per frame
    void Update () {

        // A -1 in either counter means no popup is running; that case falls to the else branch,
        // which clears leftover objects on every idle frame.
        if (MSGameScript.Instance.judgeAniCnt != -1 && MSGameScript.Instance.judgeAniStep != -1)
        {

            // Count and step both 0 mark the first frame of a new judgement, so the previous popup
            // is replaced before the step 0 values are applied.
            if (MSGameScript.Instance.judgeAniCnt == 0 && MSGameScript.Instance.judgeAniStep == 0)
            {
                AddJudgeObj();
            }

            // Keyframe table with one case per frame. The main popup's alpha goes 0.5, 0.75, holds
            // 1.0 for steps 2 to 6, then drops through 0.875, 0.75, 0.625, 0.5 and 0.25 to 0. Its
            // scale goes 0.8, 0.9, 1.0, shrinks to 0.6, and becomes 0 on the last step. The
            // perfect background is visible only on steps 2 and 3. A step value above 12 matches
            // no case and reapplies the previous frame's values.
            switch (MSGameScript.Instance.judgeAniStep)
            {
                case 0:
                    judgeAniAlpha.w = 0.5f;
                    judgeAniScaleVal = 0.8f;

                    judgeAniAlphaPG.w = 0.0f;
                    judgeAniScaleValPG_X = 0.0f;
                    judgeAniScaleValPG_Y = 0.0f;
                    break;
                case 1:
                    judgeAniAlpha.w = 0.75f;
                    judgeAniScaleVal = 0.9f;

                    judgeAniAlphaPG.w = 0.0f;
                    judgeAniScaleValPG_X = 0.0f;
                    judgeAniScaleValPG_Y = 0.0f;
                    break;
                case 2:
                    judgeAniAlpha.w = 1.0f;
                    judgeAniScaleVal = 1.0f;

                    judgeAniAlphaPG.w = 0.5f;
                    judgeAniScaleValPG_X = 1.08f;
                    judgeAniScaleValPG_Y = 1.25f;
                    break;
                case 3:
                    judgeAniAlpha.w = 1.0f;
                    judgeAniScaleVal = 0.9325f;

                    judgeAniAlphaPG.w = 0.5f;
                    judgeAniScaleValPG_X = 1.08f;
                    judgeAniScaleValPG_Y = 1.25f;
                    break;
                case 4:
                    judgeAniAlpha.w = 1.0f;
                    judgeAniScaleVal = 0.85f;

                    judgeAniAlphaPG.w = 0.0f;
                    judgeAniScaleValPG_X = 0.0f;
                    judgeAniScaleValPG_Y = 0.0f;
                    break;
                case 5:
                    judgeAniAlpha.w = 1.0f;
                    judgeAniScaleVal = 0.85f;

                    judgeAniAlphaPG.w = 0.0f;
                    judgeAniScaleValPG_X = 0.0f;
                    judgeAniScaleValPG_Y = 0.0f;
                    break;
                case 6:
                    judgeAniAlpha.w = 1.0f;
                    judgeAniScaleVal = 0.8188f;

                    judgeAniAlphaPG.w = 0.0f;
                    judgeAniScaleValPG_X = 0.0f;
                    judgeAniScaleValPG_Y = 0.0f;
                    break;
                case 7:
                    judgeAniAlpha.w = 0.875f;
                    judgeAniScaleVal = 0.7875f;

                    judgeAniAlphaPG.w = 0.0f;
                    judgeAniScaleValPG_X = 0.0f;
                    judgeAniScaleValPG_Y = 0.0f;
                    break;
                case 8:
                    judgeAniAlpha.w = 0.75f;
                    judgeAniScaleVal = 0.7250f;

                    judgeAniAlphaPG.w = 0.0f;
                    judgeAniScaleValPG_X = 0.0f;
                    judgeAniScaleValPG_Y = 0.0f;
                    break;
                case 9:
                    judgeAniAlpha.w = 0.625f;
                    judgeAniScaleVal = 0.685f;

                    judgeAniAlphaPG.w = 0.0f;
                    judgeAniScaleValPG_X = 0.0f;
                    judgeAniScaleValPG_Y = 0.0f;
                    break;
                case 10:
                    judgeAniAlpha.w = 0.5f;
                    judgeAniScaleVal = 0.6f;

                    judgeAniAlphaPG.w = 0.0f;
                    judgeAniScaleValPG_X = 0.0f;
                    judgeAniScaleValPG_Y = 0.0f;
                    break;
                case 11:
                    judgeAniAlpha.w = 0.25f;
                    judgeAniScaleVal = 0.6f;

                    judgeAniAlphaPG.w = 0.0f;
                    judgeAniScaleValPG_X = 0.0f;
                    judgeAniScaleValPG_Y = 0.0f;
                    break;
                case 12:
                    // Last frame: everything is zeroed and both counters are set to -1. This also
                    // skips the counter increment below and lets the next frame remove the
                    // objects.
                    judgeAniAlpha.w = 0.0f;
                    judgeAniScaleVal = 0.0f;

                    judgeAniAlphaPG.w = 0.0f;
                    judgeAniScaleValPG_X = 0.0f;
                    judgeAniScaleValPG_Y = 0.0f;

                    // 판정 연출 에니 종료
                    MSGameScript.Instance.judgeAniStep = -1;
                    // 판정 Obj 초기화
                    MSGameScript.Instance.judgeAniCnt = -1;
                    break;
            }

            // Scale Apply
            judgeAniScaleVec.x = judgeAniScaleVal;
            judgeAniScaleVec.y = judgeAniScaleVal;

            // ApplyJudgeEffect reads only the vectors, so the scalar keyframe values must be
            // copied into them first.
            judgeAniScaleVecPG.x = judgeAniScaleValPG_X;
            judgeAniScaleVecPG.y = judgeAniScaleValPG_Y;

            // Value Apply
            ApplyJudgeEffect();

            // 판정 연출 에니 종료 확인
            if (MSGameScript.Instance.judgeAniCnt != -1 && MSGameScript.Instance.judgeAniStep != -1)
            {
                // 판정 Obj 누적
                MSGameScript.Instance.judgeAniCnt++;
                // 연출 에니스탭 순서
                MSGameScript.Instance.judgeAniStep++;
            }

        }
        else
        {
            // Runs on every idle frame; when the lists are empty, the removal loop does nothing.
            OnRemoveAllJudgeObj();
        }

	}

	// Judge Effect
	void ApplyJudgeEffect()
	{
        // Does nothing until AddJudgeObj has filled the lists, or once the first object is gone.
        if (judgeEffList != null && judgeEffList.Count > 0 && judgeEffList[0] != null)
        {
            switch (MSGameScript.Instance.curJudgeType)
            {
                case MSGameScript.JudgeType.JT_PERFECT:
                    // Perfect drives two objects: the background at index 0 gets the background
                    // values and the text at index 1 gets the main values. With fewer than two
                    // entries, nothing is updated.
                    if (judgeEffList.Count >= 2)
                    {
                        judgeEffList[0].SetActive(true);
                        judgeEffRTransList[0].localScale = judgeAniScaleVecPG;
                        judgeEffImgList[0].color = judgeAniAlphaPG;

                        judgeEffList[1].SetActive(true);
                        judgeEffRTransList[1].localScale = judgeAniScaleVec;
                        judgeEffImgList[1].color = judgeAniAlpha;
                    }            
                    break;
                // Great, good and miss each animate a single object in the same way, using the
                // main values.
                case MSGameScript.JudgeType.JT_GREAT:
                    judgeEffList[0].SetActive(true);
                    judgeEffRTransList[0].localScale = judgeAniScaleVec;
                    judgeEffImgList[0].color = judgeAniAlpha;
                    break;
                case MSGameScript.JudgeType.JT_GOOD:
                    judgeEffList[0].SetActive(true);
                    judgeEffRTransList[0].localScale = judgeAniScaleVec;
                    judgeEffImgList[0].color = judgeAniAlpha;
                    break;
                case MSGameScript.JudgeType.JT_MISS:
                    judgeEffList[0].SetActive(true);
                    judgeEffRTransList[0].localScale = judgeAniScaleVec;
                    judgeEffImgList[0].color = judgeAniAlpha;
                    break;
            }
        }
	}

    /// <summary>
    /// Builds the objects for MSGameScript.Instance.curJudgeType after clearing any current popup.
    /// Each clone is parented to judgePanel with worldPositionStays false, so the spawn position
    /// becomes its local position, and it is added at the same index in all three lists. For
    /// perfect, the background is added before the text, which is the order ApplyJudgeEffect
    /// indexes by. A judge type not listed here leaves the lists empty, so nothing is animated.
    /// </summary>
    void AddJudgeObj()
    {

        GameObject getJudgeBgObj = null;
        GameObject getJudgeObj = null;

        // 기존 판정 연출 비우기.
        OnRemoveAllJudgeObj();

        // 판정 OBJ 생성
        switch (MSGameScript.Instance.curJudgeType)
        {
            case MSGameScript.JudgeType.JT_PERFECT:
                getJudgeBgObj = (GameObject)Instantiate(judgePerfectBg, judgePefectBgPos, Quaternion.identity);
                getJudgeBgObj.transform.SetParent(judgePanel.transform, false);
                getJudgeBgObj.name = "PefectJudgeBGObj";
                getJudgeBgObj.SetActive(true);
                judgeEffList.Add(getJudgeBgObj);
                judgeEffRTransList.Add(getJudgeBgObj.GetComponent<RectTransform>());
                judgeEffImgList.Add(getJudgeBgObj.GetComponent<Image>());

                getJudgeObj = (GameObject)Instantiate(judgePerfect, judgeEffPos, Quaternion.identity);
                getJudgeObj.transform.SetParent(judgePanel.transform, false);
                getJudgeObj.name = "PefectJudgeObj";
                getJudgeObj.SetActive(true);
                judgeEffList.Add(getJudgeObj);
                judgeEffRTransList.Add(getJudgeObj.GetComponent<RectTransform>());
                judgeEffImgList.Add(getJudgeObj.GetComponent<Image>());
                break;
            case MSGameScript.JudgeType.JT_GREAT:
                getJudgeObj = (GameObject)Instantiate(judgeGreat, judgeEffPos, Quaternion.identity);
                getJudgeObj.transform.SetParent(judgePanel.transform, false);
                getJudgeObj.name = "GreatJudgeObj";
                getJudgeObj.SetActive(true);
                judgeEffList.Add(getJudgeObj);
                judgeEffRTransList.Add(getJudgeObj.GetComponent<RectTransform>());
                judgeEffImgList.Add(getJudgeObj.GetComponent<Image>());
                break;
            case MSGameScript.JudgeType.JT_GOOD:
                getJudgeObj = (GameObject)Instantiate(judgeGood, judgeEffPos, Quaternion.identity);
                getJudgeObj.transform.SetParent(judgePanel.transform, false);
                getJudgeObj.name = "GoodJudgeObj";
                getJudgeObj.SetActive(true);
                judgeEffList.Add(getJudgeObj);
                judgeEffRTransList.Add(getJudgeObj.GetComponent<RectTransform>());
                judgeEffImgList.Add(getJudgeObj.GetComponent<Image>());
                break;
            case MSGameScript.JudgeType.JT_MISS:
                getJudgeObj = (GameObject)Instantiate(judgeMiss, judgeEffPos, Quaternion.identity);
                getJudgeObj.transform.SetParent(judgePanel.transform, false);
                getJudgeObj.name = "MissJudgeObj";
                getJudgeObj.SetActive(true);
                judgeEffList.Add(getJudgeObj);
                judgeEffRTransList.Add(getJudgeObj.GetComponent<RectTransform>());
                judgeEffImgList.Add(getJudgeObj.GetComponent<Image>());
                break;
        }        

    }

    /// <summary>
    /// Walks the lists from the end so that RemoveAt never shifts an index still to be visited.
    /// Each object is disabled and destroyed, and the entry at the same index is removed from all
    /// three lists, which keeps them parallel.
    /// </summary>
    void OnRemoveAllJudgeObj()
    {

        if (judgeEffList != null && judgeEffList.Count >= 0)
        {
            for (int i = judgeEffList.Count - 1; i >= 0; i--)
            {
                if (judgeEffList[i] != null)
                {
                    judgeEffList[i].SetActive(false);
                    Destroy(judgeEffList[i]);
                    judgeEffList[i] = null;
                }
                judgeEffList.RemoveAt(i);

                if (judgeEffImgList[i] != null)
                {
                    judgeEffRTransList[i] = null;
                }
                judgeEffRTransList.RemoveAt(i);

                if (judgeEffImgList[i] != null)
                {
                    Destroy(judgeEffImgList[i]);
                    judgeEffImgList[i] = null;
                }
                judgeEffImgList.RemoveAt(i);

            }        
        } 
    }

    /// <summary>
    /// Drops the references this component holds to the list entries, the panel and the templates.
    /// </summary>
    void OnDestroy()
    {        
        if(judgeEffList.Count == 0)
        {
            judgeEffList = null;
        }
        else
        {
            for(int i=0; i < judgeEffList.Count; i++)
            {
                judgeEffList[i] = null;
            }
        }

        judgePanel = null;
        judgePerfectBg = null;
        judgePerfect = null;
        judgeGreat = null;
        judgeGood = null;
        judgeMiss = null;

    }
}
