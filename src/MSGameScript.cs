/*
 * Runs one play session of the three-lane rhythm game as a scene singleton. Awake reads the stored
 * session data (note groups, track brands, the player's unit and a friend's main card), builds
 * score tables, skill effects and cut-scene objects, and starts the tutorial script if one is
 * active. Each FixedUpdate then spawns note objects ahead of the play time, applies the front card
 * skill from PRCardSkillManager, fires stage jump effects and ends the game when duration reaches
 * musicLength. Touches enter through InputAction, are recorded per finger as lane paths in
 * touchPath and are judged by chkNoteTiming, which feeds onSuccessJudge or onJudgeFail to update
 * combo, life, score and per-boost judge counts in msGameValueStoreData. Skill cut scenes for the
 * left (player) and right (friend) sides are requested through flags and played in Update, and
 * both sides share one cut-scene status that serializes them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using static PR;
using static PRDeck;
using UnityEngine.UI;
using VacuumShaders.CurvedWorld;

/// <summary>
/// 노트게임 스크립트
/// </summary>

public class MSGameScript : MonoBehaviour
{
    #region GAME END EFFECT
    /// <summary>
    /// Copied from the camera's curved-world Y bend size at the end of every Update so the current
    /// bend can be watched in the Inspector; this class overwrites it each frame and never reads it
    /// back.
    /// </summary>
    public float _V_Bend;
    [Space(10)]
    [Header("GAME END EFFECT")]
    public Canvas GameEndAniCanvas;
    /// <summary>
    /// Success and failure groups are instantiated once in Awake under GameEndAniCanvas and stay
    /// hidden until GameEnd activates exactly one of them.
    /// </summary>
    GameObject gameSuccessEffectGroup;
    GameObject gameFailedEffectGroup;
    /// <summary>
    /// Child of the success group found by path in Awake; GameEnd activates it and destroys it 1.8
    /// s later instead of hiding it.
    /// </summary>
    GameObject gameSuccessParticle;

    /// <summary>
    /// Full-combo group and its particle also live inside the success group; GameEnd shows them
    /// only when CountMiss is 0 at the end of a cleared game.
    /// </summary>
    GameObject gameAllComboEffectGroup;
    GameObject gameAllComboParticle;

    #endregion

    #region UNIT SET EFFECT

    [Space(10)]
    [Header("UNIT SET EFFECT")]
    public bool isSetEffectActive;

    /// <summary>
    /// Jump number at which the unit's set effect switches on. Unit.TrySetEffect fills it together
    /// with setUnitName in Awake, and ChackingUnitEffectOn compares it with curStage - 1 each time
    /// a jump stage begins.
    /// </summary>
    int            setEffJmpCnt;
    /// <summary>
    /// When not empty, this name replaces the leader's character value in the left cut-scene image
    /// path and is required before ChackingUnitEffectOn can turn the set effect on.
    /// </summary>
    public string  setUnitName;

    #endregion

    [Space(10)]
    [Header("Jump Gauage And Text Effect")]
    public GameObject ScoreJumpGaugeEffPanel;

    /// <summary>
    /// Prefab cloned under ScoreJumpGaugeEffPanel at jumpGauageEffPos whenever a jump stage from 2
    /// to 9 is entered; the clone goes into JumpEffectPool and is destroyed with the rest of the
    /// pool about 1.2 s later.
    /// </summary>
    public GameObject ScoreJumpGaugeEff;

    /// <summary>
    /// Replaced in Awake by the jump text prefab from the asset bundle, so any Inspector value here
    /// is overwritten before first use.
    /// </summary>
    public GameObject JumpTextEff;

    [Header("ETC")]
    [Space(10)]
    public bool isPrismLiveEnter;
    /// <summary>
    /// Shared play state. While it is READY, Update keeps the note container hidden; onPause,
    /// onResume, GameEnd and the tutorial windows switch it between PLAY and PAUSE.
    /// </summary>
    public MSSound.SoundStatus curSoundStatus;
    public GameObject pauseDialog;
    public GameObject pauseButton;
    /// <summary>
    /// Rotation speeds handed to the cut-scene helper in initCutScene: the BL value is used for
    /// both big lights and the SL value for both small lights.
    /// </summary>
    public float rotateSpeedBL = 1f;
    public float rotateSpeedSL = 1.5f;
    public iTween.EaseType curInOutType = iTween.EaseType.easeInSine;
    /// <summary>
    /// Parent of every spawned note object; AddNote creates notes under it and RetryScript destroys
    /// all of its children when rewinding.
    /// </summary>
    public GameObject NoteContainer;

    /// <summary>
    /// _notes holds the note groups from the store data, one inner list per group in time order. A
    /// one-note group is judged as a single tap; a longer group is judged as a hold that finishes
    /// on its END note. Notes exposes the same list for tutorial checks.
    /// </summary>
    [Space(10)]
    [Header("Note")]
    List<List<MSNote>> _notes;
    public List<List<MSNote>> Notes { get { return _notes; } }
    /// <summary>
    /// Spawned note objects kept at the same index as their group in _notes, because AddNote
    /// appends in group order starting from 0 and RetryScript trims back to the rewind group.
    /// executeCardSkill relies on this to reach a group's object by group index.
    /// </summary>
    List<GameObject> _noteObj;

    [Space(10)]
    [Header("Data")]
    public MSStoreData msGameValueStoreData;

    [Space(10)]
    [Header("Sound")]
    public float musicLength;
    /// <summary>
    /// Current play time in seconds used for spawning and judging. This class writes it only in
    /// Awake and RetryScript; FixedUpdate ends the game once it reaches musicLength - 0.02.
    /// </summary>
    public float duration;
    public AudioClip[] TouchSound;

    private static MSGameScript instance = null;
    /// <summary>
    /// Lazy singleton. The first MSGameScript found in the scene is cached; if there is none, a new
    /// empty GameObject receives a fresh component, whose Awake runs as soon as it is added.
    /// OnDestroy resets the cache so the next scene's component is looked up again.
    /// </summary>
    public static MSGameScript Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<MSGameScript>();
                if (instance == null)
                {
                    GameObject obj = new GameObject();
                    instance = obj.AddComponent<MSGameScript>();
                }
            }

            return instance;
        }
    }

    [Space(10)]
    [HideInInspector]
    public RectTransform CanvasRect;

    /// <summary>
    /// Makes Update call NoteContainer.SetActive(true) once per change away from READY instead of
    /// on every frame.
    /// </summary>
    private bool noteContainerFlag = true;

    #region Touch Point
    /// <summary>
    /// Maps each finger id to the lanes (1 to 3) it has entered, in order. A new entry starts with
    /// a -1 placeholder that addTouchPoint drops when the first real lane arrives, and
    /// delTouchPoint removes the whole entry on release, so the key count equals the fingers still
    /// down.
    /// </summary>
    Dictionary<int, ArrayList> touchPath;
    #endregion

    /// <summary>
    /// Index of the next note group AddNote should spawn. It starts at -1, which the spawn loop
    /// skips, and RetryScript rewinds it to the first group of the repeated window.
    /// </summary>
    private int cnt;

    /// <summary>
    /// One flag per lane, rebuilt by TouchAni from the latest lane of every held finger and read
    /// each FixedUpdate by LoopTouchEffect to show or hide that lane's hold frame.
    /// </summary>
    private bool[] isLineTouch;

    #region Find Note
    /// <summary>
    /// Scan cursors for findNoteLastPos. lastCheckedNote is where the judge-window search begins
    /// and changes only in RetryScript; lastCheckedLastNote is moved forward by every search with
    /// withCheck false and only goes back when RetryScript resets it.
    /// </summary>
    private int lastCheckedNote = 0;
    private int lastCheckedLastNote = 0;
    #endregion

    /// <summary>
    /// Copy of the track's brand list; most spawned notes take a random entry from it, so it must
    /// not be empty when notes are spawned.
    /// </summary>
    private List<Brand> curSongType;

    //한번에 실행
    #region GameEnd Bool

    public bool isGameEndCall;

    #endregion

    #region Unit Brand

    /// <summary>
    /// Public value not read or written by any method of this class.
    /// </summary>
    public int curSound;

    /// <summary>
    /// Unit comes from the store data. card keeps its non-null deck cards in deck order and card[0]
    /// is used as the leader; frCard is the friend's main card. The skill, score and cut-scene
    /// setup in Awake runs only when Unit and frCard are both present.
    /// </summary>
    PRDeck.Unit Unit;
    List<PRCard> card;
    PRCard frCard;
    /// <summary>
    /// Judgement grades numbered from 1. onSuccessJudge picks PERFECT, GREAT or GOOD from the
    /// timing error, and onJudgeFail sets MISS.
    /// </summary>
    public enum JudgeType
    {
        JT_PERFECT = 1, JT_GREAT, JT_GOOD, JT_MISS,
    }


    /// <summary>
    /// Flat per-note score used for any brand in which neither the deck nor the friend card has a
    /// stat. initScoreCalculateVal converts one hundredth of the total card stat into this value,
    /// so it stays 0 if Awake skips the card setup.
    /// </summary>
    float NotMatchScore = 0f;

    /// <summary>
    /// EachBrandStat sums card stat values per brand and EachScore holds the converted base score
    /// per brand. Both are indexed by the brand's integer value minus one, which gives seven slots.
    /// </summary>
    float[] EachBrandStat = new float[7];
    float[] EachScore = new float[7];
    float totalCardStat = 0f;

    #endregion
    #region Sync
    [Space(10)]
    [Header("Sync")]
    private float preSync;
    private float noteSync;
    #endregion

    #region Judge Effect Ani

    [Space(10)]
    [Header("Judge Effect Ani")]
    [Space(10)]

    public JudgeType curJudgeType;
    /// <summary>
    /// Reset to 0 on every judgement so the judge animation restarts; Awake sets the step to -1 so
    /// it stays idle until the first judgement.
    /// </summary>
    public int judgeAniStep = 0;
    public int judgeAniCnt = 0;

    #endregion

    #region Long Touch Frame Ani

    [Space(10)]
    [Header("Long Touch Frame Ani")]
    [Space(10)]

    public GameObject[] longTouchFrameEffAni;
    /// <summary>
    /// Per-lane arrays with lanes 0 to 2: the hold frame objects are shown or hidden by
    /// LoopTouchEffect and their materials receive the animation textures.
    /// </summary>
    public MeshRenderer[] longTouchFrameEffAniMeshRenderer;

    public Texture[] _longTouchTexture;

    /// <summary>
    /// Per-lane frame counter for the hold frame animation; LoopTouchEffect cycles it through 0 and
    /// 1 while a lane is held, and onSuccessJudge resets all three to 0 on every successful
    /// judgement.
    /// </summary>
    public int[] long_te_frameIdx;

    #endregion

    #region Jump Ani

    [Space(10)]
    [Header("Jump Ani")]
    [Space(10)]

    public bool isPrismJumpEnter;

    /// <summary>
    /// Index into jumpEffect chosen from the leader card's brand in Awake; it stays 0 when there is
    /// no unit or no friend card.
    /// </summary>
    int jumpBrandIdx = 0;

    /// <summary>
    /// Spawn positions for the jump particle, the gauge flash (local to ScoreJumpGaugeEffPanel
    /// because it is parented with worldPositionStays false) and the jump text.
    /// </summary>
    Vector3 jumpEffPos = new Vector3(0f, 1.5f, 1.5f);
    Vector3 jumpGauageEffPos = new Vector3(-388.6123f, -36.50129f, 0f);
    Vector3 jumpTextEffPos = new Vector3(0f, 0f, 0f);

    /// <summary>
    /// Clones spawned when a jump stage is entered; OnStageEffect destroys all of them together
    /// once jumpEffTimerEnd passes 1.2 s and then clears the list.
    /// </summary>
    List<GameObject> JumpEffectPool;

    /// <summary>
    /// Seven jump particle prefabs in the order COOL, ETHNIC, FEMININ, LOVELY, POP, SEXY, STAR,
    /// matching the jumpBrandIdx values Awake assigns from the leader's brand.
    /// </summary>
    GameObject[] jumpEffect;
    #endregion

    #region Prism Live Ani
    [Space(10)]
    [Header("Prism Live Ani")]
    public PRGameRailSwap railSwap;
    public GameObject railNormal;
    public GameObject railPrism;

    #endregion

    #region Card Skill
    [Space(10)]
    [Header("Card Skill")]

    private GameObject[] coolSkillEff;
    /// <summary>
    /// Per-brand skill particle prefabs with four slots for grade groups (normal, rare, super rare,
    /// pretty rare). Awake fills all four slots of each array with the same prefab, so the slot
    /// chosen by grade does not change which particle appears.
    /// </summary>
    private GameObject[] ethnicSkillEff;
    private GameObject[] femininSkillEff;
    private GameObject[] lovelySkillEff;
    private GameObject[] popSkillEff;
    private GameObject[] sexySkillEff;
    private GameObject[] starSkillEff;

    /// <summary>
    /// Spawn points of the player's and the friend's skill particles, mirrored left and right of
    /// the lane center.
    /// </summary>
    private readonly Vector3 MySkillPos = new Vector3(-1.5f, 5.5f, 1.5f);
    private readonly Vector3 FrSkillPos = new Vector3(1.5f, 5.5f, 1.5f);
    /// <summary>
    /// Created only when both the unit and the friend card exist. While it is null, Update skips
    /// both cut scenes and executeCardSkill does nothing, so no card skill takes effect.
    /// </summary>
    private PRGameSkillCutScene cutScene;
    /// <summary>
    /// Live particle clone of each side, kept so it can be destroyed early when that side's skill
    /// ends, when a newer clone replaces it or when the game ends.
    /// </summary>
    private GameObject MySkillEffRegistered;
    private GameObject FrSkillEffRegistered;
    /// <summary>
    /// Prefabs chosen in Awake from the leader's and the friend's brand; executeCardSkill clones
    /// them when a skill of that side becomes active.
    /// </summary>
    private GameObject mySkillEffect;
    private GameObject frSkillEffect;
    public GameObject skillFrontRight;
    public GameObject skillFrontLeft;
    public GameObject skillBackRight;
    public GameObject skillBackLeft;
    public GameObject bigSkillLightRight;
    public GameObject smallSkillLightRight;
    public GameObject bigSkillLightLeft;
    public GameObject smallSkillLightLeft;
    /// <summary>
    /// lastDestroyNoteIdx anchors where count-based skill effects start (two groups after it);
    /// lastGenerateNoteIdx is the last group AddNote spawned; startSkillGenerateIdx up to
    /// endSkillGenerateIndex marks not-yet-spawned groups whose brand a CHANGE_COUNT skill already
    /// set. Awake starts all four at -1.
    /// </summary>
    public int lastDestroyNoteIdx;
    public int lastGenerateNoteIdx;
    public int startSkillGenerateIdx;
    public int endSkillGenerateIndex;


    #endregion

    #region Skill CutScene

    [Space(10)]
    [Header("Skill CutScene")]

    public GameObject cutSceneHeroineLeft;
    public Image cutSceneHeroineLeftImage;
    public GameObject cutSceneSkillTextBGLeft;
    public GameObject cutSceneSkillTitleTextLeft;
    public Text txtCutSceneSkillTitleTextLeft;
    public GameObject cutSceneSkillDescTextLeft;
    public Text txtCutSceneSkillDescTextLeft;

    public GameObject cutSceneHeroineRight;
    public Image cutSceneHeroineRightImage;
    public GameObject cutSceneSkillTextBGRight;
    public GameObject cutSceneSkillTitleTextRight;
    public Text txtCutSceneSkillTitleTextRight;
    public GameObject cutSceneSkillDescTextRight;
    public Text txtCutSceneSkillDescTextRight;

    /// <summary>
    /// Curved-world controller on the main camera; its global Y bend is written by setAngleY and
    /// setAngleY2 and read every Update into _V_Bend, so it must exist on the main camera.
    /// </summary>
    private CurvedWorld_GlobalController angleCtrl;

    /// <summary>
    /// Request flags set by executeCardSkill and GameEnd and consumed by MyCutScene and FrCutScene
    /// in Update. An enter request is dropped if the shared status is not CUTSCENE_PRE at that
    /// moment; an exit request stays set until the status reaches CUTSCENE_STOP.
    /// </summary>
    public bool isMySkillAllowEnter;
    public bool isMySkillAllowExit;
    public bool isFriendSkillAllowEnter;
    public bool isFriendSkillAllowExit;

    /// <summary>
    /// Passed by name to the in-motions of both cut-scene sides; writes the received bend size
    /// straight to the curved-world controller.
    /// </summary>
    void setAngleY(float angleY)
    {
        angleCtrl._V_CW_Y_Bend_Size_GLOBAL = angleY;
    }

    /// <summary>
    /// Same write as setAngleY, passed by name to the out-motions so entering and leaving use
    /// separate callbacks.
    /// </summary>
    void setAngleY2(float angleY)
    {
        angleCtrl._V_CW_Y_Bend_Size_GLOBAL = angleY;
    }

    /// <summary>
    /// Passed by name as the completion callback of both in-motions. It is the only code in this
    /// class that sets CUTSCENE_STOP, which the exit branches of MyCutScene and FrCutScene wait
    /// for.
    /// </summary>
    void endAngle()
    {
        cutScene.curCutSceneAniStatus = PRGameSkillCutScene.cutSceneStatus.CUTSCENE_STOP;
    }

    /// <summary>
    /// Passed by name as the completion callback of both out-motions; putting the status back to
    /// CUTSCENE_PRE is what lets executeCardSkill apply the next skill and a new cut scene enter.
    /// </summary>
    void endAngle2()
    {
        cutScene.curCutSceneAniStatus = PRGameSkillCutScene.cutSceneStatus.CUTSCENE_PRE;
    }

    /// <summary>
    /// Given by name as the move callback for the skill back and front objects in every cut-scene
    /// in and out call.
    /// </summary>
    void onEndSkillMoveTo()
    {
    }

    /// <summary>
    /// Plays the player's left-side cut scene, called every Update while cutScene exists. An enter
    /// request with the status at CUTSCENE_PRE claims the status as CUTSCENE_ING at once, shows the
    /// left lights, heroine and texts and starts the in-motion on the current rail; an exit request
    /// waits for CUTSCENE_STOP, hides the same objects and starts the out-motion, whose callback
    /// returns the status to PRE.
    /// </summary>
    void MyCutScene()
    {
        // Advances the rotations registered in initCutScene; lights turned on with setRotateActive
        // move only while this is being called.
        cutScene.updateRotateAction();
        if (isMySkillAllowEnter)
        {
            if (cutScene.curCutSceneAniStatus == PRGameSkillCutScene.cutSceneStatus.CUTSCENE_PRE)
            {
                // Claimed before anything starts so FrCutScene, which runs right after this in the
                // same Update, sees the status as busy and cannot start its own cut scene.
                cutScene.curCutSceneAniStatus = PRGameSkillCutScene.cutSceneStatus.CUTSCENE_ING;
                //left story light animation effect
                bigSkillLightLeft.SetActive(true);
                smallSkillLightLeft.SetActive(true);

                //left story heroine image action
                cutSceneHeroineLeft.SetActive(true);

                //left story TextBG
                cutSceneSkillTextBGLeft.SetActive(true);

                //story skill name action
                cutSceneSkillTitleTextLeft.SetActive(true);

                //story skill desc
                cutSceneSkillDescTextLeft.SetActive(true);
                // Both branches make the same call and differ only in the rail object, which
                // follows the rail railSwap currently marks as prism or normal.
                if (railSwap.IsPrism == false)
                {
                    cutScene.LeftCutSceneIn(skillBackLeft, "onEndSkillMoveTo",
                                            skillFrontLeft, "onEndSkillMoveTo", railNormal,
                                            "setAngleY", "endAngle", gameObject);
                }
                else
                {
                    cutScene.LeftCutSceneIn(skillBackLeft, "onEndSkillMoveTo",
                                            skillFrontLeft, "onEndSkillMoveTo", railPrism,
                                            "setAngleY", "endAngle", gameObject);
                }
                // Keys registered in initCutScene for the two left lights; switching them on
                // starts their rotation for the duration of the cut scene.
                cutScene.setRotateActive("SBL", true);
                cutScene.setRotateActive("SSL", true);
            }
            // Cleared whether or not the cut scene started, so an enter request that arrives while
            // another cut scene is playing is dropped rather than queued.
            isMySkillAllowEnter = false;
        }

        if (isMySkillAllowExit)
        {
            // Exit waits here across frames until endAngle has set CUTSCENE_STOP; the request flag
            // is cleared only after the out-motion has been started.
            if (cutScene.curCutSceneAniStatus == PRGameSkillCutScene.cutSceneStatus.CUTSCENE_STOP)
            {
                bigSkillLightLeft.SetActive(false);
                smallSkillLightLeft.SetActive(false);
                cutSceneHeroineLeft.SetActive(false);
                cutSceneSkillTextBGLeft.SetActive(false);
                cutSceneSkillTitleTextLeft.SetActive(false);
                cutSceneSkillDescTextLeft.SetActive(false);
                if (railSwap.IsPrism == false)
                {
                    cutScene.LeftCutSceneOut(skillBackLeft, "onEndSkillMoveTo",
                                            skillFrontLeft, "onEndSkillMoveTo",
                        railNormal, "setAngleY2", "endAngle2", gameObject);
                }
                else
                {
                    cutScene.LeftCutSceneOut(skillBackLeft, "onEndSkillMoveTo",
                        skillFrontLeft, "onEndSkillMoveTo",
                        railPrism, "setAngleY2", "endAngle2", gameObject);
                }
                cutScene.setRotateActive("SBL", false);
                cutScene.setRotateActive("SSL", false);
                isMySkillAllowExit = false;
            }

        }

    }

    /// <summary>
    /// Right-side mirror of MyCutScene for the friend's skill, using the SBR and SSR light keys and
    /// the right-hand heroine and texts. It shares the cut-scene status with the left side, so a
    /// new cut scene of either side can enter only after the previous one has returned to PRE.
    /// </summary>
    void FrCutScene()
    {
        cutScene.updateRotateAction();
        if (isFriendSkillAllowEnter)
        {
            // Because MyCutScene runs first in Update, this branch only starts when the left side
            // did not claim the status in the same frame.
            if (cutScene.curCutSceneAniStatus == PRGameSkillCutScene.cutSceneStatus.CUTSCENE_PRE)
            {
                cutScene.curCutSceneAniStatus = PRGameSkillCutScene.cutSceneStatus.CUTSCENE_ING;
                //right story light animation effect
                bigSkillLightRight.SetActive(true);
                smallSkillLightRight.SetActive(true);

                //right story heroine image action
                cutSceneHeroineRight.SetActive(true);

                //right story TextBG
                cutSceneSkillTextBGRight.SetActive(true);

                //story skill name action
                cutSceneSkillTitleTextRight.SetActive(true);

                //story skill desc
                cutSceneSkillDescTextRight.SetActive(true);
                if (railSwap.IsPrism == false)
                {
                    cutScene.RightCutSceneIn(skillBackRight, "onEndSkillMoveTo",
                                             skillFrontRight, "onEndSkillMoveTo", railNormal,
                                             "setAngleY", "endAngle", gameObject);
                }
                else
                {
                    cutScene.RightCutSceneIn(skillBackRight, "onEndSkillMoveTo",
                        skillFrontRight, "onEndSkillMoveTo", railPrism,
                        "setAngleY", "endAngle", gameObject);
                }
                cutScene.setRotateActive("SBR", true);
                cutScene.setRotateActive("SSR", true);
            }
            // As on the left side, a request that finds the status busy is dropped here rather
            // than kept for later.
            isFriendSkillAllowEnter = false;
        }

        if (isFriendSkillAllowExit)
        {
            // Waits across frames for CUTSCENE_STOP, set by endAngle once the right in-motion has
            // finished.
            if (cutScene.curCutSceneAniStatus == PRGameSkillCutScene.cutSceneStatus.CUTSCENE_STOP)
            {
                bigSkillLightRight.SetActive(false);
                smallSkillLightRight.SetActive(false);
                cutSceneHeroineRight.SetActive(false);
                cutSceneSkillTextBGRight.SetActive(false);
                cutSceneSkillTitleTextRight.SetActive(false);
                cutSceneSkillDescTextRight.SetActive(false);
                if (railSwap.IsPrism == false)
                {
                    cutScene.RightCutSceneOut(skillBackRight, "onEndSkillMoveTo",
                                              skillFrontRight, "onEndSkillMoveTo", railNormal,
                                              "setAngleY2", "endAngle2", gameObject);
                }
                else
                {
                    cutScene.RightCutSceneOut(skillBackRight, "onEndSkillMoveTo",
                        skillFrontRight, "onEndSkillMoveTo", railPrism,
                        "setAngleY2", "endAngle2", gameObject);
                }
                cutScene.setRotateActive("SBR", false);
                cutScene.setRotateActive("SSR", false);
                isFriendSkillAllowExit = false;
            }
        }

    }
    #endregion

    /// <summary>
    /// tutorialStep is read once in Awake, with -1 meaning no tutorial. tutorialIndex is the
    /// position inside tutorial 2's script: odd values are dialogue states, and 2, 6, 8 and 10 are
    /// the play windows in which touches are judged.
    /// </summary>
    private int tutorialStep;
    private int tutorialIndex;
    private PRScriptLayout tutorialScript;

    #region Long Note Texture
    [Header ("Long Note Texture")]
    public Texture[] TextureTR;
    public Texture[] TextureTL;
    public Texture[] TextureLB;
    public Texture[] TextureRB;
    public Texture[] TextureMID;
    public Texture[] TextureEnd;
    #endregion
    #region Start Note Texture
    [Header("Start Note Texture")]
    public Texture[] TextureStartNote;
    #endregion
    #region Note prefabs Texture
    [Header("Note prefabs Texture")]
    public GameObject[] NotePrefabs;
    #endregion

    public Brand myLeaderCardBrand;

    private int prvStage;
    private int curStage;
    private float jumpEffTimerStart;
    private float jumpEffTimerEnd;

    private int judgeCount;
    private bool isPaused;

    private Vector4 _initColor = new Vector4(1f, 1f, 1f, 0f);
    private Vector4 _fullColor = Vector4.one;
    private string strJudgeStack = string.Empty;

    /// <summary>
    /// Builds all session state before the first frame in this order: end-game effect groups, rail
    /// and camera references, counters, jump and skill prefabs, hidden cut-scene parts, then the
    /// store data, card-based setup and tutorial start. The card, skill, score and cut-scene part
    /// runs only when both a unit and a friend card exist; without them every brand stat stays 0,
    /// so calcScore falls back to NotMatchScore, which is also 0.
    /// </summary>
    void Awake()
    {
        GameObject gameSuccessEffectPrefab = null;
        GameObject gameFailedEffectPrefab = null;
        // Prefabs come from the asset bundle loader; their clones are parented with
        // worldPositionStays false so each keeps its own local layout under the end-game canvas.
        gameSuccessEffectPrefab = dAssetBundle.FindAsset<GameObject>("Game/GamePrefab/g_game_end_eff_prefab/GameSuccessG");
        gameFailedEffectPrefab = dAssetBundle.FindAsset<GameObject>("Game/GamePrefab/g_game_end_eff_prefab/GameFailG");

        JumpTextEff = dAssetBundle.FindAsset<GameObject>("Game/GamePrefab/g_jump_txt_eff_prefab/jumptexteff");
        gameSuccessEffectGroup = (GameObject)GameObject.Instantiate(gameSuccessEffectPrefab, Vector3.zero, Quaternion.identity);
        gameSuccessEffectGroup.transform.SetParent(GameEndAniCanvas.transform, false);
        gameSuccessEffectGroup.name = "GameSuccessG";
        gameSuccessEffectGroup.SetActive(false);
        // FindChild resolves paths under the success group; the full-combo particle sits inside
        // FullComboG, so both are looked up from the success group.
        gameSuccessParticle = gameSuccessEffectGroup.transform.FindChild("gameSuccessEff").gameObject;

        gameAllComboEffectGroup = gameSuccessEffectGroup.transform.FindChild("FullComboG").gameObject;
        gameAllComboParticle = gameSuccessEffectGroup.transform.FindChild("FullComboG/fullcomboEff").gameObject;

        gameFailedEffectGroup = (GameObject)GameObject.Instantiate(gameFailedEffectPrefab, Vector3.zero, Quaternion.identity);
        gameFailedEffectGroup.transform.SetParent(GameEndAniCanvas.transform, false);
        gameFailedEffectGroup.name = "GameFailG";
        gameFailedEffectGroup.SetActive(false);

        isSetEffectActive = false;

        // -1 marks the judge animation as idle until the first judgement sets the step to 0.
        this.judgeAniStep = -1;

        // Both lookups replace any Inspector value. angleCtrl must be found on the main camera
        // because Update reads it on every frame.
        railSwap = this.GetComponent<PRGameRailSwap>();
        angleCtrl = Camera.main.GetComponent<CurvedWorld_GlobalController>();

        if (pauseDialog != null)
        {
            pauseDialog.SetActive(false);
        }
        curSoundStatus = MSSound.SoundStatus.READY;

        _noteObj = new List<GameObject>();
        // -1 means no group has been destroyed, spawned or covered by a skill yet. With
        // lastDestroyNoteIdx at -1, executeCardSkill starts skill ranges at group 1 (-1 + 2).
        lastDestroyNoteIdx = -1;
        lastGenerateNoteIdx = -1;
        startSkillGenerateIdx = -1;
        endSkillGenerateIndex = -1;
        isGameEndCall = false;
        // A placeholder length far beyond any play time, so the end check in FixedUpdate cannot
        // fire until another value is written to musicLength.
        musicLength = 99999f;

        // Three lanes, all released at start.
        isLineTouch = new bool[3];
        for (int i = 0; i < 3; i++)
        {
            isLineTouch[i] = false;
        }
        // The order of these seven prefabs must match the jumpBrandIdx values set from the
        // leader's brand further down.
        jumpEffect = new GameObject[7];
        jumpEffect[0] = dAssetBundle.FindAsset<GameObject>("Game/GamePrefab/p_jump_eff_prefab/eff_cool");
        jumpEffect[1] = dAssetBundle.FindAsset<GameObject>("Game/GamePrefab/p_jump_eff_prefab/eff_ethnic");
        jumpEffect[2] = dAssetBundle.FindAsset<GameObject>("Game/GamePrefab/p_jump_eff_prefab/eff_femini");
        jumpEffect[3] = dAssetBundle.FindAsset<GameObject>("Game/GamePrefab/p_jump_eff_prefab/eff_lovely");
        jumpEffect[4] = dAssetBundle.FindAsset<GameObject>("Game/GamePrefab/p_jump_eff_prefab/eff_pop");
        jumpEffect[5] = dAssetBundle.FindAsset<GameObject>("Game/GamePrefab/p_jump_eff_prefab/eff_sexy");
        jumpEffect[6] = dAssetBundle.FindAsset<GameObject>("Game/GamePrefab/p_jump_eff_prefab/eff_star");

        GameObject artistCardEffectPrefab = null;
        // Each brand gets a four-slot array, one slot per grade group, filled with the same
        // prefab; the null checks skip the load when an array already exists.
        if (coolSkillEff == null)
        {
            artistCardEffectPrefab = dAssetBundle.FindAsset<GameObject>("Game/GamePrefab/p_skill_particle_prefab/cool");
            coolSkillEff = new GameObject[4];
            coolSkillEff[0] = artistCardEffectPrefab;
            coolSkillEff[1] = artistCardEffectPrefab;
            coolSkillEff[2] = artistCardEffectPrefab;
            coolSkillEff[3] = artistCardEffectPrefab;
        }

        if (ethnicSkillEff == null)
        {
            artistCardEffectPrefab = dAssetBundle.FindAsset<GameObject>("Game/GamePrefab/p_skill_particle_prefab/ethnic");
            ethnicSkillEff = new GameObject[4];
            ethnicSkillEff[0] = artistCardEffectPrefab;
            ethnicSkillEff[1] = artistCardEffectPrefab;
            ethnicSkillEff[2] = artistCardEffectPrefab;
            ethnicSkillEff[3] = artistCardEffectPrefab;
        }

        if (femininSkillEff == null)
        {
            artistCardEffectPrefab = dAssetBundle.FindAsset<GameObject>("Game/GamePrefab/p_skill_particle_prefab/femi");
            femininSkillEff = new GameObject[4];
            femininSkillEff[0] = artistCardEffectPrefab;
            femininSkillEff[1] = artistCardEffectPrefab;
            femininSkillEff[2] = artistCardEffectPrefab;
            femininSkillEff[3] = artistCardEffectPrefab;
        }

        if (lovelySkillEff == null)
        {
            artistCardEffectPrefab = dAssetBundle.FindAsset<GameObject>("Game/GamePrefab/p_skill_particle_prefab/lovely");
            lovelySkillEff = new GameObject[4];
            lovelySkillEff[0] = artistCardEffectPrefab;
            lovelySkillEff[1] = artistCardEffectPrefab;
            lovelySkillEff[2] = artistCardEffectPrefab;
            lovelySkillEff[3] = artistCardEffectPrefab;
        }

        if (popSkillEff == null)
        {
            artistCardEffectPrefab = dAssetBundle.FindAsset<GameObject>("Game/GamePrefab/p_skill_particle_prefab/pop");
            popSkillEff = new GameObject[4];
            popSkillEff[0] = artistCardEffectPrefab;
            popSkillEff[1] = artistCardEffectPrefab;
            popSkillEff[2] = artistCardEffectPrefab;
            popSkillEff[3] = artistCardEffectPrefab;
        }

        if (sexySkillEff == null)
        {
            artistCardEffectPrefab = dAssetBundle.FindAsset<GameObject>("Game/GamePrefab/p_skill_particle_prefab/sexy");
            sexySkillEff = new GameObject[4];
            sexySkillEff[0] = artistCardEffectPrefab;
            sexySkillEff[1] = artistCardEffectPrefab;
            sexySkillEff[2] = artistCardEffectPrefab;
            sexySkillEff[3] = artistCardEffectPrefab;
        }

        if (starSkillEff == null)
        {
            artistCardEffectPrefab = dAssetBundle.FindAsset<GameObject>("Game/GamePrefab/p_skill_particle_prefab/star");
            starSkillEff = new GameObject[4];
            starSkillEff[0] = artistCardEffectPrefab;
            starSkillEff[1] = artistCardEffectPrefab;
            starSkillEff[2] = artistCardEffectPrefab;
            starSkillEff[3] = artistCardEffectPrefab;
        }


        artistCardEffectPrefab = null;
        #region cutSceneEff
        // Skill CutScene Initialize
        if (bigSkillLightLeft != null)
        {
            // This and the following blocks hide every cut-scene part at start; each one is
            // null-checked so an unassigned reference is skipped instead of throwing.
            bigSkillLightLeft.SetActive(false);
        }
        if (smallSkillLightLeft != null)
        {
            smallSkillLightLeft.SetActive(false);
        }
        if (bigSkillLightRight != null)
        {

            bigSkillLightRight.SetActive(false);
        }
        if (smallSkillLightRight != null)
        {
            smallSkillLightRight.SetActive(false);
        }
        if (cutSceneHeroineLeft != null)
        {
            cutSceneHeroineLeft.SetActive(false);
        }
        if (cutSceneSkillTextBGLeft != null)
        {
            cutSceneSkillTextBGLeft.SetActive(false);
        }
        if (cutSceneSkillTitleTextLeft != null)
        {
            cutSceneSkillTitleTextLeft.SetActive(false);
        }
        if (cutSceneSkillDescTextLeft != null)
        {
            cutSceneSkillDescTextLeft.SetActive(false);
        }
        if (cutSceneHeroineRight != null)
        {
            cutSceneHeroineRight.SetActive(false);
        }
        if (cutSceneSkillTextBGRight != null)
        {
            cutSceneSkillTextBGRight.SetActive(false);
        }
        if (cutSceneSkillTitleTextRight != null)
        {
            cutSceneSkillTitleTextRight.SetActive(false);
        }
        if (cutSceneSkillDescTextRight != null)
        {
            cutSceneSkillDescTextRight.SetActive(false);
        }

        #endregion
        // cnt -1 makes AddNote begin with group 0 after skipping the negative index; both scan
        // cursors begin at the first group.
        cnt = -1;
        duration = 0f;
        lastCheckedNote = 0;
        lastCheckedLastNote = 0;
        // The store data is taken from the catalog singleton, and _notes keeps the list its Notes
        // returns, so judging and skill code act on that list.
        msGameValueStoreData = PRCatalog.Instance.GameData;
        _notes = msGameValueStoreData.Notes;
        Brand[] Brands = msGameValueStoreData.Track.Brand;
        touchPath = new Dictionary<int, ArrayList>();

        // The track's brands are copied into a list that setNoteAttributeFromStageStep draws from.
        curSongType = new List<Brand>();
        for (int i = 0; i < Brands.Length; i++)
        {
            curSongType.Add(Brands[i]);
        }
        // Local texture list in brand order (COOL to STAR); the leader-brand switch below picks
        // one of its entries into curNoteTexture.
        Texture[] _longTouchTexture = new Texture[7];
        _longTouchTexture[0] = Resources.Load("Game/GameNote/note_purple") as Texture;
        _longTouchTexture[1] = Resources.Load("Game/GameNote/note_green") as Texture;
        _longTouchTexture[2] = Resources.Load("Game/GameNote/note_yellow") as Texture;
        _longTouchTexture[3] = Resources.Load("Game/GameNote/note_pink") as Texture;
        _longTouchTexture[4] = Resources.Load("Game/GameNote/note_blue") as Texture;
        _longTouchTexture[5] = Resources.Load("Game/GameNote/note_red") as Texture;
        _longTouchTexture[6] = Resources.Load("Game/GameNote/note_gray") as Texture;

        Unit = msGameValueStoreData.Unit;
        // Null deck slots are skipped, so card[0] is the first filled slot and is treated as the
        // leader everywhere below.
        if (Unit != null)
        {
            card = new List<PRCard>();
            foreach (PRCard eachCard in Unit.Deck)
            {
                if (eachCard != null)
                {
                    card.Add(eachCard);
                }
            }
            // 유닛 설정 정보 가져오기
            if (Unit.TrySetEffect(out setEffJmpCnt, out setUnitName))
            {
                // 유닛설정으로 돌려진 점프 단계 가져오기
            }

            dLog.Debug("setEffJmpCnt : " + setEffJmpCnt + "setUnitName : " + setUnitName);
        }

        // frCard stays null when the store data has no friend, which skips the whole skill and
        // scoring block below.
        if (msGameValueStoreData.Friend != null)
        {
            frCard = msGameValueStoreData.Friend.Main_card;
        }

        if (Unit != null && frCard != null)
        {
            // Cut-scene rotation keys are registered first so they exist before Update starts
            // driving them.
            initCutScene();
            jumpBrandIdx = 0;
            // The leader's brand chooses the jump particle index and the player's skill particle,
            // and the grade only picks a slot in that brand's array. Example: a LOVELY leader of
            // grade SUPERRARE2 gives jumpBrandIdx 3 and lovelySkillEff[2]; grades outside the
            // listed ones use slot 0.
            myLeaderCardBrand = card[0].Brand;
            Texture curNoteTexture = null;
            switch (myLeaderCardBrand)
            {
                case Brand.COOL:
                    {
                        curNoteTexture = _longTouchTexture[0];
                        jumpBrandIdx = 0;
                        if (card[0].Grade == PR.Grade.NORMAL)
                        {
                            mySkillEffect = coolSkillEff[0];
                        }
                        else if (card[0].Grade == PR.Grade.RARE || card[0].Grade == PR.Grade.RARE2)
                        {
                            mySkillEffect = coolSkillEff[1];
                        }
                        else if (card[0].Grade == PR.Grade.SUPERRARE || card[0].Grade == PR.Grade.SUPERRARE2)
                        {
                            mySkillEffect = coolSkillEff[2];
                        }
                        else if (card[0].Grade == PR.Grade.PRETTYRARE || card[0].Grade == PR.Grade.PRETTYRARE2)
                        {
                            mySkillEffect = coolSkillEff[3];
                        }
                        else
                        {
                            mySkillEffect = coolSkillEff[0];
                        }
                    }
                    break;
                case Brand.ETHNIC:
                    {
                        curNoteTexture = _longTouchTexture[1];
                        jumpBrandIdx = 1;
                        if (card[0].Grade == PR.Grade.NORMAL)
                        {
                            mySkillEffect = ethnicSkillEff[0];
                        }
                        else if (card[0].Grade == PR.Grade.RARE || card[0].Grade == PR.Grade.RARE2)
                        {
                            mySkillEffect = ethnicSkillEff[1];
                        }
                        else if (card[0].Grade == PR.Grade.SUPERRARE || card[0].Grade == PR.Grade.SUPERRARE2)
                        {
                            mySkillEffect = ethnicSkillEff[2];
                        }
                        else if (card[0].Grade == PR.Grade.PRETTYRARE || card[0].Grade == PR.Grade.PRETTYRARE2)
                        {
                            mySkillEffect = ethnicSkillEff[3];
                        }
                        else
                        {
                            mySkillEffect = ethnicSkillEff[0];
                        }
                    }
                    break;
                case Brand.FEMININ:
                    {
                        curNoteTexture = _longTouchTexture[2];
                        jumpBrandIdx = 2;
                        if (card[0].Grade == PR.Grade.NORMAL)
                        {
                            mySkillEffect = femininSkillEff[0];
                        }
                        else if (card[0].Grade == PR.Grade.RARE || card[0].Grade == PR.Grade.RARE2)
                        {
                            mySkillEffect = femininSkillEff[1];
                        }
                        else if (card[0].Grade == PR.Grade.SUPERRARE || card[0].Grade == PR.Grade.SUPERRARE2)
                        {
                            mySkillEffect = femininSkillEff[2];
                        }
                        else if (card[0].Grade == PR.Grade.PRETTYRARE || card[0].Grade == PR.Grade.PRETTYRARE2)
                        {
                            mySkillEffect = femininSkillEff[3];
                        }
                        else
                        {
                            mySkillEffect = femininSkillEff[0];
                        }
                    }
                    break;
                case Brand.LOVELY:
                    {
                        curNoteTexture = _longTouchTexture[3];
                        jumpBrandIdx = 3;
                        if (card[0].Grade == PR.Grade.NORMAL)
                        {
                            mySkillEffect = lovelySkillEff[0];
                        }
                        else if (card[0].Grade == PR.Grade.RARE || card[0].Grade == PR.Grade.RARE2)
                        {
                            mySkillEffect = lovelySkillEff[1];
                        }
                        else if (card[0].Grade == PR.Grade.SUPERRARE || card[0].Grade == PR.Grade.SUPERRARE2)
                        {
                            mySkillEffect = lovelySkillEff[2];
                        }
                        else if (card[0].Grade == PR.Grade.PRETTYRARE || card[0].Grade == PR.Grade.PRETTYRARE2)
                        {
                            mySkillEffect = lovelySkillEff[3];
                        }
                        else
                        {
                            mySkillEffect = lovelySkillEff[0];
                        }
                    }
                    break;
                case Brand.POP:
                    {
                        curNoteTexture = _longTouchTexture[4];
                        jumpBrandIdx = 4;
                        if (card[0].Grade == PR.Grade.NORMAL)
                        {
                            mySkillEffect = popSkillEff[0];
                        }
                        else if (card[0].Grade == PR.Grade.RARE || card[0].Grade == PR.Grade.RARE2)
                        {
                            mySkillEffect = popSkillEff[1];
                        }
                        else if (card[0].Grade == PR.Grade.SUPERRARE || card[0].Grade == PR.Grade.SUPERRARE2)
                        {
                            mySkillEffect = popSkillEff[2];
                        }
                        else if (card[0].Grade == PR.Grade.PRETTYRARE || card[0].Grade == PR.Grade.PRETTYRARE2)
                        {
                            mySkillEffect = popSkillEff[3];
                        }
                        else
                        {
                            mySkillEffect = popSkillEff[0];
                        }
                    }
                    break;
                case Brand.SEXY:
                    {
                        curNoteTexture = _longTouchTexture[5];
                        jumpBrandIdx = 5;

                        if (card[0].Grade == PR.Grade.NORMAL)
                        {
                            mySkillEffect = sexySkillEff[0];
                        }
                        else if (card[0].Grade == PR.Grade.RARE || card[0].Grade == PR.Grade.RARE2)
                        {
                            mySkillEffect = sexySkillEff[1];
                        }
                        else if (card[0].Grade == PR.Grade.SUPERRARE || card[0].Grade == PR.Grade.SUPERRARE2)
                        {
                            mySkillEffect = sexySkillEff[2];
                        }
                        else if (card[0].Grade == PR.Grade.PRETTYRARE || card[0].Grade == PR.Grade.PRETTYRARE2)
                        {
                            mySkillEffect = sexySkillEff[3];
                        }
                        else
                        {
                            mySkillEffect = sexySkillEff[0];
                        }
                    }
                    break;
                case Brand.STAR:
                    {
                        curNoteTexture = _longTouchTexture[6];
                        jumpBrandIdx = 6;
                        if (card[0].Grade == PR.Grade.NORMAL)
                        {
                            mySkillEffect = starSkillEff[0];
                        }
                        else if (card[0].Grade == PR.Grade.RARE || card[0].Grade == PR.Grade.RARE2)
                        {
                            mySkillEffect = starSkillEff[1];
                        }
                        else if (card[0].Grade == PR.Grade.SUPERRARE || card[0].Grade == PR.Grade.SUPERRARE2)
                        {
                            mySkillEffect = starSkillEff[2];
                        }
                        else if (card[0].Grade == PR.Grade.PRETTYRARE || card[0].Grade == PR.Grade.PRETTYRARE2)
                        {
                            mySkillEffect = starSkillEff[3];
                        }
                        else
                        {
                            mySkillEffect = starSkillEff[0];
                        }
                    }
                    break;
                default:
                    break;
            }

            // TargetScoreOne is a tenth of the track's target score, for example 50000 gives 5000;
            // it is only set on this path, when both unit and friend exist.
            msGameValueStoreData.TargetScoreOne = msGameValueStoreData.Track.TargetScore / 10f; //목표점수
            // The friend's brand picks frSkillEffect from the same per-brand arrays; since all
            // four slots of an array hold one prefab, the brand alone decides which particle
            // appears.
            switch (frCard.Brand)
            {
                case Brand.COOL:
                    {
                        if (frCard.Grade == PR.Grade.NORMAL)
                        {
                            frSkillEffect = coolSkillEff[0];
                        }
                        else if (frCard.Grade == PR.Grade.RARE || card[0].Grade == PR.Grade.RARE2)
                        {
                            frSkillEffect = coolSkillEff[1];
                        }
                        else if (frCard.Grade == PR.Grade.SUPERRARE || card[0].Grade == PR.Grade.SUPERRARE2)
                        {
                            frSkillEffect = coolSkillEff[2];
                        }
                        else if (frCard.Grade == PR.Grade.PRETTYRARE || card[0].Grade == PR.Grade.PRETTYRARE2)
                        {
                            frSkillEffect = coolSkillEff[3];
                        }
                        else
                        {
                            frSkillEffect = coolSkillEff[0];
                        }
                    }
                    break;
                case Brand.ETHNIC:
                    {
                        if (frCard.Grade == PR.Grade.NORMAL)
                        {
                            frSkillEffect = ethnicSkillEff[0];
                        }
                        else if (frCard.Grade == PR.Grade.RARE || card[0].Grade == PR.Grade.RARE2)
                        {
                            frSkillEffect = ethnicSkillEff[1];
                        }
                        else if (frCard.Grade == PR.Grade.SUPERRARE || card[0].Grade == PR.Grade.SUPERRARE2)
                        {
                            frSkillEffect = ethnicSkillEff[2];
                        }
                        else if (frCard.Grade == PR.Grade.PRETTYRARE || card[0].Grade == PR.Grade.PRETTYRARE2)
                        {
                            frSkillEffect = ethnicSkillEff[3];
                        }
                        else
                        {
                            frSkillEffect = ethnicSkillEff[0];
                        }
                    }
                    break;
                case Brand.FEMININ:
                    {
                        if (frCard.Grade == PR.Grade.NORMAL)
                        {
                            frSkillEffect = femininSkillEff[0];
                        }
                        else if (frCard.Grade == PR.Grade.RARE || card[0].Grade == PR.Grade.RARE2)
                        {
                            frSkillEffect = femininSkillEff[1];
                        }
                        else if (frCard.Grade == PR.Grade.SUPERRARE || card[0].Grade == PR.Grade.SUPERRARE2)
                        {
                            frSkillEffect = femininSkillEff[2];
                        }
                        else if (frCard.Grade == PR.Grade.PRETTYRARE || card[0].Grade == PR.Grade.PRETTYRARE2)
                        {
                            frSkillEffect = femininSkillEff[3];
                        }
                        else
                        {
                            frSkillEffect = femininSkillEff[0];
                        }
                    }
                    break;
                case Brand.LOVELY:
                    {
                        if (frCard.Grade == PR.Grade.NORMAL)
                        {
                            frSkillEffect = lovelySkillEff[0];
                        }
                        else if (frCard.Grade == PR.Grade.RARE || card[0].Grade == PR.Grade.RARE2)
                        {
                            frSkillEffect = lovelySkillEff[1];
                        }
                        else if (frCard.Grade == PR.Grade.SUPERRARE || card[0].Grade == PR.Grade.SUPERRARE2)
                        {
                            frSkillEffect = lovelySkillEff[2];
                        }
                        else if (frCard.Grade == PR.Grade.PRETTYRARE || card[0].Grade == PR.Grade.PRETTYRARE2)
                        {
                            frSkillEffect = lovelySkillEff[3];
                        }
                        else
                        {
                            frSkillEffect = lovelySkillEff[3];
                        }
                    }
                    break;
                case Brand.POP:
                    {
                        if (frCard.Grade == PR.Grade.NORMAL)
                        {
                            frSkillEffect = popSkillEff[0];
                        }
                        else if (frCard.Grade == PR.Grade.RARE || card[0].Grade == PR.Grade.RARE2)
                        {
                            frSkillEffect = popSkillEff[1];
                        }
                        else if (frCard.Grade == PR.Grade.SUPERRARE || card[0].Grade == PR.Grade.SUPERRARE2)
                        {
                            frSkillEffect = popSkillEff[2];
                        }
                        else if (frCard.Grade == PR.Grade.PRETTYRARE || card[0].Grade == PR.Grade.PRETTYRARE2)
                        {
                            frSkillEffect = popSkillEff[3];
                        }
                        else
                        {
                            frSkillEffect = popSkillEff[0];
                        }
                    }
                    break;
                case Brand.SEXY:
                    {
                        if (frCard.Grade == PR.Grade.NORMAL)
                        {
                            frSkillEffect = sexySkillEff[0];
                        }
                        else if (frCard.Grade == PR.Grade.RARE || card[0].Grade == PR.Grade.RARE2)
                        {
                            frSkillEffect = sexySkillEff[1];
                        }
                        else if (frCard.Grade == PR.Grade.SUPERRARE || card[0].Grade == PR.Grade.SUPERRARE2)
                        {
                            frSkillEffect = sexySkillEff[2];
                        }
                        else if (frCard.Grade == PR.Grade.PRETTYRARE || card[0].Grade == PR.Grade.PRETTYRARE2)
                        {
                            frSkillEffect = sexySkillEff[3];
                        }
                        else
                        {
                            frSkillEffect = sexySkillEff[0];
                        }
                    }
                    break;
                case Brand.STAR:
                    {
                        if (frCard.Grade == PR.Grade.NORMAL)
                        {
                            frSkillEffect = starSkillEff[0];
                        }
                        else if (frCard.Grade == PR.Grade.RARE || frCard.Grade == PR.Grade.RARE2)
                        {
                            frSkillEffect = starSkillEff[1];
                        }
                        else if (frCard.Grade == PR.Grade.SUPERRARE || frCard.Grade == PR.Grade.SUPERRARE2)
                        {
                            frSkillEffect = starSkillEff[2];
                        }
                        else if (frCard.Grade == PR.Grade.PRETTYRARE || frCard.Grade == PR.Grade.PRETTYRARE2)
                        {
                            frSkillEffect = starSkillEff[3];
                        }
                        else
                        {
                            frSkillEffect = starSkillEff[0];
                        }
                    }
                    break;
                default:
                    break;
            }

            // Image and text setup read card[0] and frCard, which are both guaranteed non-null
            // inside this block.
            setSkillHeroinImage();
            setSkillText();

            // Both the leader's and the friend's skills are registered with the skill manager;
            // executeCardSkill later tells them apart only by comparing the skill's card UID with
            // frCard.UID.
            PRCardSkillManager.Instance.RegistSkill(card[0].Skill);
            PRCardSkillManager.Instance.RegistSkill(frCard.Skill);

            string debugStr = string.Empty;
            for (int i = 0; i < card.Count; i++)
            {
                for (int k = 0; k < card[i].Status.Count; k++)
                {
                    debugStr += "cardUID[" + i + "] : " + card[i].UserID + " card[" + i + "] :  Brand : " +
                                card[i].Status[k].Brand + " Score : " + card[i].Status[k].Value + "\n";
                }
            }
            string frDebugStr = string.Empty;
            for (int i = 0; i < frCard.Status.Count; i++)
            {
                frDebugStr += "frCardUID :" + frCard.UserID + "[frCard] :  Brand : " + frCard.Status[i].Brand +
                             " Score : " + frCard.Status[i].Value;
            }
            // Fills EachBrandStat, EachScore and NotMatchScore before any judgement can reach
            // calcScore.
            initScoreCalculateVal();
            // The 1.0 bucket always exists so judgements outside a boost are counted. Boost skills
            // add a bucket named from their multiplier, such as boost_1.5 for 1.5, and
            // addJudgeDataObj skips a name already in the list, so a multiplier of 1.0 adds
            // nothing.
            msGameValueStoreData.JudgeCntList.Add(new JudgeCount("boost_1.0"));

            switch (card[0].Skill.Type)
            {
                case Skill.Group.BOOST_COUNT:
                case Skill.Group.BOOST_TIME:
                    {
                        addJudgeDataObj(card[0].Skill.EffectMultiply.ToString(".0"));
                    }
                    break;
                default:

                    break;
            }

            // Same bucket registration for the friend's skill; if both skills share a multiplier
            // only one bucket is created.
            switch (frCard.Skill.Type)
            {
                case Skill.Group.BOOST_COUNT:
                case Skill.Group.BOOST_TIME:
                    {
                        addJudgeDataObj(frCard.Skill.EffectMultiply.ToString(".0"));
                    }
                    break;
                default:
                    break;
            }
        }
        // Deactivating the jump prefabs makes every clone start inactive, which is why
        // OnStageEffect calls SetActive(true) right after instantiating each one.
        JumpEffectPool = new List<GameObject>();
        if (jumpEffect != null)
        {
            for (int i = 0; i < jumpEffect.Length; i++)
            {
                jumpEffect[i].SetActive(false);
            }
        }

        // 튜토리얼 확인
        tutorialStep = PRAccount.Instance.TutorialStep;
        // Any tutorial hides the pause button, so a pause can then only come from the app being
        // sent to the background.
        if (tutorialStep != -1)
        {
            pauseButton.SetActive(false);
            if (tutorialStep == 2)
            {
                // 튜토리얼2 진행!
                tutorialIndex = 0;
                // Tutorial 2 starts its script at index 0, which opens the script overlay and
                // pauses play.
                NextScript();
            }
        }
    }

    public void Start()
    {
    }

    #region Skill Image Heroin
    /// <summary>
    /// Builds the heroine sprites for both cut-scene sides from textures named cs_ plus an id: the
    /// left side uses the unit's set name when one is present and otherwise the leader's character
    /// value, and the right side always uses the friend's character value. Each sprite covers the
    /// whole texture with a centered pivot; a missing texture only logs, leaving the Image's
    /// current sprite.
    /// </summary>
    void setSkillHeroinImage()
    {
        if (cutSceneHeroineLeft != null)
        {
            int leftHeroinIdx = card[0].Character.Value;
            Texture2D textureHeroin;
            if (setUnitName == string.Empty)
            {
                textureHeroin = dAssetBundle.FindAsset<Texture2D>("Game/CutScene/cs_" + leftHeroinIdx);
            }
            else
            {
                textureHeroin = dAssetBundle.FindAsset<Texture2D>("Game/CutScene/cs_" + setUnitName);
            }
            if (textureHeroin != null)
            {
                Sprite sp = Sprite.Create(textureHeroin, new Rect(0, 0, textureHeroin.width, textureHeroin.height), new Vector2(0.5f, 0.5f));
                cutSceneHeroineLeftImage.sprite = sp;
            }
            else
            {
                dLog.Debug("cutSceneHeroineLeft Texture NULL");
            }
        }

        if (cutSceneHeroineRight != null)
        {
            int rightHeroinIdx = frCard.Character.Value;
            Texture2D textureHeroin = dAssetBundle.FindAsset<Texture2D>("Game/CutScene/cs_" + rightHeroinIdx);
            if (textureHeroin != null)
            {
                Sprite sp = Sprite.Create(textureHeroin, new Rect(0, 0, textureHeroin.width, textureHeroin.height), new Vector2(0.5f, 0.5f));
                cutSceneHeroineRightImage.sprite = sp;
            }
            else
            {
                dLog.Debug("cutSceneHeroineRight Texture NULL");
            }
        }
    }
    #endregion
    #region Skill Text Heroin
    /// <summary>
    /// Copies the leader's skill name and description into the left cut-scene texts and the
    /// friend's into the right ones; it is called once from Awake after card and frCard are known.
    /// </summary>
    void setSkillText()
    {
        if (cutSceneSkillTitleTextLeft != null)
        {
            txtCutSceneSkillTitleTextLeft.text = card[0].Skill.Name;
        }
        if (cutSceneSkillDescTextLeft != null)
        {
            txtCutSceneSkillDescTextLeft.text = card[0].Skill.Descript;
        }

        if (cutSceneSkillTitleTextRight != null)
        {
            txtCutSceneSkillTitleTextRight.text = frCard.Skill.Name;
        }

        if (cutSceneSkillTitleTextRight != null)
        {
            txtCutSceneSkillDescTextRight.text = frCard.Skill.Descript;
        }

    }
    #endregion
    /// <summary>
    /// Game loop run on every physics step. Spawning runs before skills so a skill starting in this
    /// step sees the newest lastGenerateNoteIdx, and the end check runs last.
    /// </summary>
    void FixedUpdate()
    {
        AddNote();
        executeCardSkill();
        OnStageEffect();
        TouchEffect();
        // The 0.02 s margin ends the game just before musicLength; isGameEndCall makes
        // GameEnd(true) fire only once even though the condition stays true afterwards.
        if (duration >= musicLength - 0.02f && !isGameEndCall)
        {
            isGameEndCall = true;
            bool isClear = true;
            GameEnd(isClear);
        }
    }
    void Update()
    {
        // While the sound is READY the note container is hidden on every frame; once the status
        // changes, the flag lets it be shown exactly once.
        if (curSoundStatus == MSSound.SoundStatus.READY)
        {
            noteContainerFlag = true;
            NoteContainer.SetActive(false);
        }
        else
        {
            if (noteContainerFlag == true)
            {
                noteContainerFlag = false;
                NoteContainer.SetActive(true);
            }
        }
        _V_Bend = angleCtrl._V_CW_Y_Bend_Size_GLOBAL;
        // Cut scenes advance per rendered frame, left side first, and only when cutScene was
        // created in Awake.
        if (cutScene != null)
        {
            MyCutScene();
            FrCutScene();
        }
    }
    /// <summary>
    /// Animates one lane's hold frame. While the lane is held the frame is shown and its material
    /// texture swaps between _longTouchTexture entries 0 and 1 on each step; otherwise the frame is
    /// hidden. Trace: index 0 shows entry 0 and becomes 1, then entry 1 is shown and the index
    /// becomes 2, which resets it to 0 on the next step.
    /// </summary>
    void LoopTouchEffect(int idx)
    {
        if (isLineTouch[idx] == true)
        {
            longTouchFrameEffAni[idx].SetActive(true);
            if (long_te_frameIdx[idx] >= 2
                || long_te_frameIdx[idx] < 0)
            {
                long_te_frameIdx[idx] = 0;
            }
            // The texture is replaced only when the material already has a main texture; a
            // material without one keeps none.
            if (longTouchFrameEffAniMeshRenderer[idx].material.mainTexture != null)
            {
                longTouchFrameEffAniMeshRenderer[idx].material.mainTexture = _longTouchTexture[long_te_frameIdx[idx]];
            }
            long_te_frameIdx[idx]++;
        }
        else
        {
            longTouchFrameEffAni[idx].SetActive(false);
        }
    }

    /// <summary>
    /// Refreshes all three lane frames on every FixedUpdate from the flags TouchAni last computed.
    /// </summary>
    void TouchEffect()
    {
        for (int i = 0; i < 3; i++)
        {
            LoopTouchEffect(i);
        }
    }

    /// <summary>
    /// Adds a judge count bucket named boost_ plus the given text unless one with that exact name
    /// is already in the list; for example 1.5 formatted as "1.5" produces boost_1.5.
    /// </summary>
    void addJudgeDataObj(string dataObjName)
    {
        string boostVal = "boost_" + dataObjName;
        bool isCheckObjName = false;
        for (int i = 0; i < msGameValueStoreData.JudgeCntList.Count; i++)
        {
            if (msGameValueStoreData.JudgeCntList[i].name == boostVal)
            {
                isCheckObjName = true;
            }
        }
        if (isCheckObjName == false)
        {
            msGameValueStoreData.JudgeCntList.Add(new JudgeCount(boostVal));
        }
    }

    /// <summary>
    /// Linear search by exact name; returns null when no bucket matches, which makes setJudgeCount
    /// skip the count.
    /// </summary>
    JudgeCount searchJudgeDataObj(string dataObjName)
    {
        for (int i = 0; i < msGameValueStoreData.JudgeCntList.Count; i++)
        {
            if (msGameValueStoreData.JudgeCntList[i].name == dataObjName)
            {
                return msGameValueStoreData.JudgeCntList[i];
            }
        }
        return null;
    }



    /// <summary>
    /// Creates the cut-scene helper and registers the four skill lights under the keys SBL, SSL,
    /// SBR and SSR that MyCutScene and FrCutScene switch on and off; all four start with rotation
    /// off.
    /// </summary>
    void initCutScene()
    {
        cutScene = new PRGameSkillCutScene();
        cutScene.registerRotObj("SBL", bigSkillLightLeft, rotateSpeedBL, false);
        cutScene.registerRotObj("SSL", smallSkillLightLeft, rotateSpeedSL, false);
        cutScene.registerRotObj("SBR", bigSkillLightRight, rotateSpeedBL, false);
        cutScene.registerRotObj("SSR", smallSkillLightRight, rotateSpeedSL, false);
    }

    /// <summary>
    /// Sums every merged stat value of the deck cards and the friend card per brand, then converts
    /// the totals to scores. Example: a COOL sum of 1000 gives EachScore 32 for COOL
    /// (convertScoreOfCardStat returns about 32.55, floored), and an overall sum of 10000 gives
    /// NotMatchScore 3 (convert(100) is about 3.00). Stat entries of brands outside the seven
    /// listed are ignored.
    /// </summary>
    void initScoreCalculateVal()
    {
        for (int i = 0; i < EachBrandStat.Length; i++)
        {
            EachBrandStat[i] = 0.0f;
        }
        for (int i = 0; i < card.Count; i++)
        {
            for (int j = 0; j < card[i].GetMergedStatus().Count; j++)
            {
                switch (card[i].GetMergedStatus()[j].Brand)
                {
                    case PR.Brand.COOL:
                        {
                            EachBrandStat[(int)PR.Brand.COOL - 1] += card[i].GetMergedStatus()[j].Value;
                        }
                        break;
                    case PR.Brand.ETHNIC:
                        {
                            EachBrandStat[(int)PR.Brand.ETHNIC - 1] += card[i].GetMergedStatus()[j].Value;
                        }
                        break;
                    case PR.Brand.FEMININ:
                        {
                            EachBrandStat[(int)PR.Brand.FEMININ - 1] += card[i].GetMergedStatus()[j].Value;
                        }
                        break;
                    case PR.Brand.LOVELY:
                        {
                            EachBrandStat[(int)PR.Brand.LOVELY - 1] += card[i].GetMergedStatus()[j].Value;
                        }
                        break;
                    case PR.Brand.POP:
                        {
                            EachBrandStat[(int)PR.Brand.POP - 1] += card[i].GetMergedStatus()[j].Value;
                        }
                        break;
                    case PR.Brand.SEXY:
                        {
                            EachBrandStat[(int)PR.Brand.SEXY - 1] += card[i].GetMergedStatus()[j].Value;
                        }
                        break;
                    case PR.Brand.STAR:
                        {
                            EachBrandStat[(int)PR.Brand.STAR - 1] += card[i].GetMergedStatus()[j].Value;
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        for (int i = 0; i < frCard.GetMergedStatus().Count; i++)
        {
            switch (frCard.GetMergedStatus()[i].Brand)
            {
                case PR.Brand.COOL:
                    {
                        EachBrandStat[(int)PR.Brand.COOL - 1] += frCard.GetMergedStatus()[i].Value;
                    }
                    break;
                case PR.Brand.ETHNIC:
                    {
                        EachBrandStat[(int)PR.Brand.ETHNIC - 1] += frCard.GetMergedStatus()[i].Value;
                    }
                    break;
                case PR.Brand.FEMININ:
                    {
                        EachBrandStat[(int)PR.Brand.FEMININ - 1] += frCard.GetMergedStatus()[i].Value;
                    }
                    break;
                case PR.Brand.LOVELY:
                    {
                        EachBrandStat[(int)PR.Brand.LOVELY - 1] += frCard.GetMergedStatus()[i].Value;
                    }
                    break;
                case PR.Brand.POP:
                    {
                        EachBrandStat[(int)PR.Brand.POP - 1] += frCard.GetMergedStatus()[i].Value;
                    }
                    break;
                case PR.Brand.SEXY:
                    {
                        EachBrandStat[(int)PR.Brand.SEXY - 1] += frCard.GetMergedStatus()[i].Value;
                    }
                    break;
                case PR.Brand.STAR:
                    {
                        EachBrandStat[(int)PR.Brand.STAR - 1] += frCard.GetMergedStatus()[i].Value;
                    }
                    break;
                default:
                    break;
            }
        }

        // The total over all seven brands is the base for NotMatchScore; the debug string built
        // alongside only labels each brand's sum.
        totalCardStat = 0.0f;
        string debugStr = string.Empty;
        for (int i = 0; i < EachBrandStat.Length; i++)
        {
            totalCardStat += EachBrandStat[i];

            string brandName;

            switch (i)
            {
                case (int)PR.Brand.COOL - 1: brandName = "COOL"; break;
                case (int)PR.Brand.ETHNIC - 1: brandName = "ETHNIC"; break;
                case (int)PR.Brand.FEMININ - 1: brandName = "FEMINEN"; break;
                case (int)PR.Brand.LOVELY - 1: brandName = "LOVELY"; break;
                case (int)PR.Brand.POP - 1: brandName = "POP"; break;
                case (int)PR.Brand.SEXY - 1: brandName = "SEXY"; break;
                case (int)PR.Brand.STAR - 1: brandName = "STAR"; break;
                default:
                    brandName = string.Empty;
                    break;
            }
            debugStr += "BRAND : " + brandName + " EachBrandCardStat : " + EachBrandStat[i] + "\n";
        }

        // Only one hundredth of the total stat is converted, so a note of a brand the deck lacks
        // earns far less than one of a brand it has.
        NotMatchScore = Mathf.Floor(convertScoreOfCardStat(totalCardStat * 0.01f));

        string debugStr2 = string.Empty;

        for (int i = 0; i < 7; i++)
        {
            string brandName;
            switch (i)
            {
                case (int)PR.Brand.COOL - 1: brandName = "COOL"; break;
                case (int)PR.Brand.ETHNIC - 1: brandName = "ETHNIC"; break;
                case (int)PR.Brand.FEMININ - 1: brandName = "FEMINEN"; break;
                case (int)PR.Brand.LOVELY - 1: brandName = "LOVELY"; break;
                case (int)PR.Brand.POP - 1: brandName = "POP"; break;
                case (int)PR.Brand.SEXY - 1: brandName = "SEXY"; break;
                case (int)PR.Brand.STAR - 1: brandName = "STAR"; break;
                default: brandName = string.Empty;
                    break;
            }
            // Each brand's base score is floored here, and calcScore floors again after
            // multiplying by the judge value.
            EachScore[i] = Mathf.Floor(convertScoreOfCardStat(EachBrandStat[i]));
        }

    }

    /// <summary>
    /// Handles the front of the skill queue only. While that skill is ACTIVE and the cut scene is
    /// idle (PRE), it applies count-based effects to upcoming note groups, spawns that side's
    /// particle and requests the side's cut scene; in any other activity state it requests the
    /// exit, removes the particle, refreshes note colours for a CHANGE_TIME skill and dequeues the
    /// skill. The player's and friend's skills are told apart only by the card UID.
    /// </summary>
    void executeCardSkill()
    {
        if (PRCardSkillManager.Instance.SkillQueue.Count > 0 && cutScene != null)
        {
            Skill SkillQueue = PRCardSkillManager.Instance.SkillQueue.Peek();
            if (SkillQueue.CurrentActivity == Skill.Activity.ACTIVE)
            {
                if (cutScene.curCutSceneAniStatus == PRGameSkillCutScene.cutSceneStatus.CUTSCENE_PRE)
                {
                    switch (SkillQueue.Type)
                    {
                        case Skill.Group.CHANGE_COUNT:
                            {
                                // Effects start two groups after lastDestroyNoteIdx and cover
                                // ApplyCount groups, clipped to the group count. Example:
                                // lastDestroyNoteIdx 9 and ApplyCount 5 change groups 11 to 15;
                                // with 13 groups in total the end is clipped to 13, so only groups
                                // 11 and 12 change.
                                int applyStartIdx = lastDestroyNoteIdx + 2;
                                int destroyIndex = applyStartIdx + SkillQueue.ApplyCount;

                                if (destroyIndex > _notes.Count)
                                {
                                    destroyIndex = _notes.Count;
                                }

                                // Note Attribute Change
                                for (int i = applyStartIdx; i < destroyIndex; i++)
                                {
                                    if (i < 0)
                                    {
                                        continue;
                                    }
                                    Brand Attrib = SkillQueue.EffectBrand;
                                    for (int j = 0; j < _notes[i].Count; j++)
                                    {
                                        _notes[i][j].NoteBrand = Attrib;
                                    }
                                }

                                // The range from the next unspawned group to the end of the effect
                                // is remembered so AddNote does not roll a new brand over the
                                // skill's brand when those groups are spawned.
                                startSkillGenerateIdx = lastGenerateNoteIdx + 1;
                                endSkillGenerateIndex = destroyIndex;

                                // Change Already Generated
                                destroyIndex = lastGenerateNoteIdx;
                                // Groups already on screen are refreshed from their changed data
                                // by group index, since _noteObj[i] holds group i; the loop stops
                                // before lastGenerateNoteIdx itself.
                                for (int i = applyStartIdx; i < destroyIndex; i++)
                                {
                                    // TargetBrand 0 refreshes every spawned group in range; any
                                    // other value refreshes only groups whose first note's brand,
                                    // already rewritten above, equals TargetBrand.
                                    if (SkillQueue.TargetBrand == 0)
                                    {
                                        _noteObj[i].GetComponent<MSNoteComponent>().changeNoteData(_notes[i]);

                                    }
                                    else if (SkillQueue.TargetBrand != 0)
                                    {
                                        if (SkillQueue.TargetBrand == (int)_notes[i][0].NoteBrand)
                                        {
                                            _noteObj[i].GetComponent<MSNoteComponent>().changeNoteData(_notes[i]);
                                        }
                                    }
                                }
                            }
                            break;
                        case Skill.Group.BOOST_COUNT:
                            {
                                int applyStartIdx = lastDestroyNoteIdx + 2;
                                int destroyIndex = applyStartIdx + SkillQueue.ApplyCount;
                                if (destroyIndex > _notes.Count)
                                {
                                    destroyIndex = _notes.Count;
                                }

                                // Note Attribute Change
                                for (int i = applyStartIdx; i < destroyIndex; i++)
                                {
                                    if (i < 0)
                                    {
                                        continue;
                                    }
                                    // Boost and heal only tag notes with a skill animation status
                                    // and leave their brand as it is. TargetBrand 0 tags every
                                    // note in range; any other value tags only notes of that
                                    // brand.
                                    MSNote.skillAniStatus aniStatus = MSNote.skillAniStatus.BOOST;
                                    for (int j = 0; j < _notes[i].Count; j++)
                                    {

                                        if (SkillQueue.TargetBrand == 0)
                                        {
                                            _notes[i][j].SkillAniStatus = aniStatus;

                                        }
                                        else if (SkillQueue.TargetBrand != 0)
                                        {
                                            if (SkillQueue.TargetBrand == (int)_notes[i][j].NoteBrand)
                                            {
                                                _notes[i][j].SkillAniStatus = aniStatus;
                                            }
                                        }
                                    }
                                }
                            }
                            break;
                        case Skill.Group.HEAL_COUNT:
                            {
                                int applyStartIdx = lastDestroyNoteIdx + 2;
                                int destroyIndex = applyStartIdx + SkillQueue.ApplyCount;
                                if (destroyIndex > _notes.Count)
                                {
                                    destroyIndex = _notes.Count;
                                }
                                // Note Attribute Change
                                for (int i = applyStartIdx; i < destroyIndex; i++)
                                {
                                    if (i < 0)
                                    {
                                        continue;
                                    }
                                    MSNote.skillAniStatus aniStatus = MSNote.skillAniStatus.HEAL;
                                    for (int j = 0; j < _notes[i].Count; j++)
                                    {

                                        if (SkillQueue.TargetBrand == 0)
                                        {
                                            _notes[i][j].SkillAniStatus = aniStatus;

                                        }
                                        else if (SkillQueue.TargetBrand != 0)
                                        {
                                            if (SkillQueue.TargetBrand == (int)_notes[i][j].NoteBrand)
                                            {
                                                _notes[i][j].SkillAniStatus = aniStatus;
                                            }
                                        }
                                    }
                                }
                            }
                            break;
                        default:
                            break;
                    }

                    // A skill whose card is not the friend card counts as the player's; only the
                    // player's skills increase SkillActiveCount.
                    if (SkillQueue.Card.UID != frCard.UID)
                    {
                        // The particle is spawned only when no enter request is pending, so
                        // repeated steps before Update consumes the flag do not stack clones. A
                        // previous clone is destroyed first, and the new one is scheduled to
                        // remove itself after 3 s.
                        if (isMySkillAllowEnter == false)
                        {
                            if (mySkillEffect != null)
                            {
                                GameObject _MySkillEff = (GameObject)GameObject.Instantiate(mySkillEffect, MySkillPos, Quaternion.identity);
                                _MySkillEff.name = "MYSKILL";
                                _MySkillEff.SetActive(true);
                                if (MySkillEffRegistered != null)
                                {
                                    Destroy(MySkillEffRegistered);
                                }
                                MySkillEffRegistered = _MySkillEff;
                                if (MySkillEffRegistered != null)
                                {
                                    Destroy(MySkillEffRegistered, 3.0f);
                                }
                            }
                        }
                        isMySkillAllowEnter = true;
                        msGameValueStoreData.SkillActiveCount++;
                    }
                    else
                    {
                        if (isFriendSkillAllowEnter == false)
                        {
                            if (frSkillEffect != null)
                            {
                                GameObject _FrSkillEff = (GameObject)GameObject.Instantiate(frSkillEffect, FrSkillPos, Quaternion.identity);
                                _FrSkillEff.name = "FR_SKILL";
                                _FrSkillEff.SetActive(true);
                                if (FrSkillEffRegistered != null)
                                {
                                    Destroy(FrSkillEffRegistered);
                                }
                                FrSkillEffRegistered = _FrSkillEff;
                                if (FrSkillEffRegistered != null)
                                {
                                    Destroy(FrSkillEffRegistered , 3.0f);
                                }
                            }
                        }
                        isFriendSkillAllowEnter = true;
                    }
                }
            }
            else
            {
                // The side owning the ending skill gets an exit request, and its particle is
                // removed right away instead of waiting out its 3 s.
                if (SkillQueue.Card.UID != frCard.UID)
                {
                    isMySkillAllowExit = true;
                    if (MySkillEffRegistered != null)
                    {
                        Destroy(MySkillEffRegistered);
                    }
                }
                else
                {
                    isFriendSkillAllowExit = true;
                    if (FrSkillEffRegistered != null)
                    {
                        Destroy(FrSkillEffRegistered);
                    }
                }

                // From the last spawned group onward, a CHANGE_TIME skill's note objects get their
                // colours refreshed when it ends; the loop stops one object before the end of
                // _noteObj.
                startSkillGenerateIdx = lastGenerateNoteIdx;
                if (SkillQueue.Type == Skill.Group.CHANGE_TIME)
                {
                    for (int i = startSkillGenerateIdx; i < _noteObj.Count - 1; i++)
                    {
                        this._noteObj[i].GetComponent<MSNoteComponent>().refreshNoteColor();
                    }
                }
                // Removing the finished skill lets the next queued skill be examined on the next
                // physics step.
                PRCardSkillManager.Instance.DequeueSkill();
            }
        }
    }

    void OnGUI()
    {
    }

    /// <summary>
    /// Reacts to the stage step reported by the store data, once per change. Stage 1 switches the
    /// rail to prism, and each stage from 2 to 9 resets the effect timer, checks the unit set
    /// effect and spawns a gauge flash, a jump text and the leader-brand jump particle. prvStage
    /// makes each branch act only on entry. Pooled effects are destroyed together once the timer
    /// passes 1.2 s; inside FixedUpdate Time.deltaTime returns the fixed step, so that is about 1.2
    /// s of game time.
    /// </summary>
    void OnStageEffect()
    {

        if (msGameValueStoreData != null)
        {
            // Without store data curStage keeps its last value, so no new stage transition can
            // fire.
            curStage = msGameValueStoreData.StageStatusStep();
        }

        #region PRISM STATUS
        // Stage 0 pins the timer at 0 on every step, so the pool is not cleared while it lasts.
        if (curStage == 0)
        {
            jumpEffTimerStart = 0f;
            jumpEffTimerEnd = 0f;
            if (prvStage != curStage)
            {
                prvStage = curStage;
            }
        }
        else if (curStage == 1)
        {
            if (prvStage != curStage)
            {
                prvStage = curStage;
                // Entering stage 1 turns on the prism rail; isPrismLiveEnter is set here and not
                // cleared by this class.
                railSwap.IsPrism = true;
                isPrismLiveEnter = true;
            }

        }

        #endregion
        else if (curStage == 2)
        {
            if (prvStage != curStage)
            {
                prvStage = curStage;

                jumpEffTimerStart = 0f;
                jumpEffTimerEnd = 0f;
                isPrismJumpEnter = true;

                // Checked before the effects spawn: the set effect turns on when setEffJmpCnt
                // equals this stage's jump number (curStage - 1).
                ChackingUnitEffectOn();

                // Object names carry the jump number, for example entering stage 2 creates
                // ScoreGaugeEff_JUMP1, TextEff_JUMP1 and JUMP PATICLE1.
                GameObject _JumpGaugeEff = (GameObject)GameObject.Instantiate(ScoreJumpGaugeEff, jumpGauageEffPos, Quaternion.identity);
                _JumpGaugeEff.transform.SetParent(this.ScoreJumpGaugeEffPanel.transform, false);
                _JumpGaugeEff.name = "ScoreGaugeEff_JUMP" + (curStage - 1);
                _JumpGaugeEff.SetActive(true);

                GameObject _JumpTxtEff = (GameObject)GameObject.Instantiate(JumpTextEff, jumpTextEffPos, Quaternion.identity);
                _JumpTxtEff.name = "TextEff_JUMP" + (curStage - 1);
                _JumpTxtEff.SetActive(true);

                // The particle comes from the leader's brand through jumpBrandIdx, so every jump
                // shows the same brand's particle.
                GameObject _JumpEff = (GameObject)GameObject.Instantiate(this.jumpEffect[jumpBrandIdx], jumpEffPos, Quaternion.identity);
                _JumpEff.name = "JUMP PATICLE" + (curStage - 1);
                _JumpEff.SetActive(true);

                // All three clones join the pool; since the timer was reset just above, they live
                // for roughly 1.2 s unless another jump resets the timer first.
                this.JumpEffectPool.Add(_JumpGaugeEff);
                this.JumpEffectPool.Add(_JumpTxtEff);
                this.JumpEffectPool.Add(_JumpEff);
            }

        }
        else if (curStage == 3)
        {
            // Same sequence for stage 3, jump number 2; reaching this stage again after leaving it
            // would replay it, because only the previous stage is remembered.
            if (prvStage != curStage)
            {

                prvStage = curStage;

                jumpEffTimerStart = 0f;
                jumpEffTimerEnd = 0f;
                isPrismJumpEnter = true;

                ChackingUnitEffectOn();

                GameObject _JumpGaugeEff = (GameObject)GameObject.Instantiate(ScoreJumpGaugeEff, jumpGauageEffPos, Quaternion.identity);
                _JumpGaugeEff.transform.SetParent(this.ScoreJumpGaugeEffPanel.transform, false);
                _JumpGaugeEff.name = "ScoreGaugeEff_JUMP" + (curStage - 1);
                _JumpGaugeEff.SetActive(true);

                GameObject _JumpTxtEff = (GameObject)GameObject.Instantiate(JumpTextEff, jumpTextEffPos, Quaternion.identity);
                _JumpTxtEff.name = "TextEff_JUMP" + (curStage - 1);
                _JumpTxtEff.SetActive(true);
                GameObject _JumpEff = (GameObject)GameObject.Instantiate(this.jumpEffect[jumpBrandIdx], jumpEffPos, Quaternion.identity);
                _JumpEff.name = "JUMP PATICLE" + (curStage - 1);
                _JumpEff.SetActive(true);

                this.JumpEffectPool.Add(_JumpGaugeEff);
                this.JumpEffectPool.Add(_JumpTxtEff);
                this.JumpEffectPool.Add(_JumpEff);
            }
        }
        else if (curStage == 4)
        {
            // Same sequence for stage 4, jump number 3.
            if (prvStage != curStage)
            {
                prvStage = curStage;
                jumpEffTimerStart = 0f;
                jumpEffTimerEnd = 0f;
                isPrismJumpEnter = true;

                ChackingUnitEffectOn();

                GameObject _JumpGaugeEff = (GameObject)GameObject.Instantiate(ScoreJumpGaugeEff, jumpGauageEffPos, Quaternion.identity);
                _JumpGaugeEff.transform.SetParent(this.ScoreJumpGaugeEffPanel.transform, false);
                _JumpGaugeEff.name = "ScoreGaugeEff_JUMP" + (curStage - 1);
                _JumpGaugeEff.SetActive(true);

                GameObject _JumpTxtEff = (GameObject)GameObject.Instantiate(JumpTextEff, jumpTextEffPos, Quaternion.identity);
                _JumpTxtEff.name = "TextEff_JUMP" + (curStage - 1);
                _JumpTxtEff.SetActive(true);

                GameObject _JumpEff = (GameObject)GameObject.Instantiate(this.jumpEffect[jumpBrandIdx], jumpEffPos, Quaternion.identity);
                _JumpEff.name = "JUMP PATICLE" + (curStage - 1);
                _JumpEff.SetActive(true);

                this.JumpEffectPool.Add(_JumpGaugeEff);
                this.JumpEffectPool.Add(_JumpTxtEff);
                this.JumpEffectPool.Add(_JumpEff);
            }
        }
        else if (curStage == 5)
        {
            // Same sequence for stage 5, jump number 4.
            if (prvStage != curStage)
            {
                prvStage = curStage;
                jumpEffTimerStart = 0f;
                jumpEffTimerEnd = 0f;
                isPrismJumpEnter = true;

                ChackingUnitEffectOn();

                GameObject _JumpGaugeEff = (GameObject)GameObject.Instantiate(ScoreJumpGaugeEff, jumpGauageEffPos, Quaternion.identity);
                _JumpGaugeEff.transform.SetParent(this.ScoreJumpGaugeEffPanel.transform, false);
                _JumpGaugeEff.name = "ScoreGaugeEff_JUMP" + (curStage - 1);
                _JumpGaugeEff.SetActive(true);

                GameObject _JumpTxtEff = (GameObject)GameObject.Instantiate(JumpTextEff, jumpTextEffPos, Quaternion.identity);
                _JumpTxtEff.name = "TextEff_JUMP" + (curStage - 1);
                _JumpTxtEff.SetActive(true);

                GameObject _JumpEff = (GameObject)GameObject.Instantiate(this.jumpEffect[jumpBrandIdx], jumpEffPos, Quaternion.identity);
                _JumpEff.name = "JUMP PATICLE" + (curStage - 1);
                _JumpEff.SetActive(true);

                this.JumpEffectPool.Add(_JumpGaugeEff);
                this.JumpEffectPool.Add(_JumpTxtEff);
                this.JumpEffectPool.Add(_JumpEff);
            }
        }
        else if (curStage == 6)
        {
            // Same sequence for stage 6, jump number 5.
            if (prvStage != curStage)
            {
                prvStage = curStage;
                jumpEffTimerStart = 0f;
                jumpEffTimerEnd = 0f;
                isPrismJumpEnter = true;

                ChackingUnitEffectOn();

                GameObject _JumpGaugeEff = (GameObject)GameObject.Instantiate(ScoreJumpGaugeEff, jumpGauageEffPos, Quaternion.identity);
                _JumpGaugeEff.transform.SetParent(this.ScoreJumpGaugeEffPanel.transform, false);
                _JumpGaugeEff.name = "ScoreGaugeEff_JUMP" + (curStage - 1);
                _JumpGaugeEff.SetActive(true);

                GameObject _JumpTxtEff = (GameObject)GameObject.Instantiate(JumpTextEff, jumpTextEffPos, Quaternion.identity);
                _JumpTxtEff.name = "TextEff_JUMP" + (curStage - 1);
                _JumpTxtEff.SetActive(true);

                GameObject _JumpEff = (GameObject)GameObject.Instantiate(this.jumpEffect[jumpBrandIdx], jumpEffPos, Quaternion.identity);
                _JumpEff.name = "JUMP PATICLE" + (curStage - 1);
                _JumpEff.SetActive(true);

                this.JumpEffectPool.Add(_JumpGaugeEff);
                this.JumpEffectPool.Add(_JumpTxtEff);
                this.JumpEffectPool.Add(_JumpEff);
            }
        }
        else if (curStage == 7)
        {
            // Same sequence for stage 7, jump number 6.
            if (prvStage != curStage)
            {
                prvStage = curStage;
                jumpEffTimerStart = 0f;
                jumpEffTimerEnd = 0f;
                isPrismJumpEnter = true;

                ChackingUnitEffectOn();

                GameObject _JumpGaugeEff = (GameObject)GameObject.Instantiate(ScoreJumpGaugeEff, jumpGauageEffPos, Quaternion.identity);
                _JumpGaugeEff.transform.SetParent(this.ScoreJumpGaugeEffPanel.transform, false);
                _JumpGaugeEff.name = "ScoreGaugeEff_JUMP" + (curStage - 1);
                _JumpGaugeEff.SetActive(true);

                GameObject _JumpTxtEff = (GameObject)GameObject.Instantiate(JumpTextEff, jumpTextEffPos, Quaternion.identity);
                _JumpTxtEff.name = "TextEff_JUMP" + (curStage - 1);
                _JumpTxtEff.SetActive(true);

                GameObject _JumpEff = (GameObject)GameObject.Instantiate(this.jumpEffect[jumpBrandIdx], jumpEffPos, Quaternion.identity);
                _JumpEff.name = "JUMP PATICLE" + (curStage - 1);
                _JumpEff.SetActive(true);

                this.JumpEffectPool.Add(_JumpGaugeEff);
                this.JumpEffectPool.Add(_JumpTxtEff);
                this.JumpEffectPool.Add(_JumpEff);
            }
        }
        else if (curStage == 8)
        {
            // Same sequence for stage 8, jump number 7.
            if (prvStage != curStage)
            {
                prvStage = curStage;
                jumpEffTimerStart = 0f;
                jumpEffTimerEnd = 0f;
                isPrismJumpEnter = true;

                ChackingUnitEffectOn();

                GameObject _JumpGaugeEff = (GameObject)GameObject.Instantiate(ScoreJumpGaugeEff, jumpGauageEffPos, Quaternion.identity);
                _JumpGaugeEff.transform.SetParent(this.ScoreJumpGaugeEffPanel.transform, false);
                _JumpGaugeEff.name = "ScoreGaugeEff_JUMP" + (curStage - 1);
                _JumpGaugeEff.SetActive(true);

                GameObject _JumpTxtEff = (GameObject)GameObject.Instantiate(JumpTextEff, jumpTextEffPos, Quaternion.identity);
                _JumpTxtEff.name = "TextEff_JUMP" + (curStage - 1);
                _JumpTxtEff.SetActive(true);

                GameObject _JumpEff = (GameObject)GameObject.Instantiate(this.jumpEffect[jumpBrandIdx], jumpEffPos, Quaternion.identity);
                _JumpEff.name = "JUMP PATICLE" + (curStage - 1);
                _JumpEff.SetActive(true);
                this.JumpEffectPool.Add(_JumpGaugeEff);
                this.JumpEffectPool.Add(_JumpTxtEff);
                this.JumpEffectPool.Add(_JumpEff);
            }
        }
        else if (curStage == 9)
        {
            // Same sequence for stage 9, jump number 8; higher stage values fall through every
            // branch and spawn nothing.
            if (prvStage != curStage)
            {
                prvStage = curStage;
                jumpEffTimerStart = 0f;
                jumpEffTimerEnd = 0f;
                isPrismJumpEnter = true;

                ChackingUnitEffectOn();

                GameObject _JumpGaugeEff = (GameObject)GameObject.Instantiate(ScoreJumpGaugeEff, jumpGauageEffPos, Quaternion.identity);
                _JumpGaugeEff.transform.SetParent(this.ScoreJumpGaugeEffPanel.transform, false);
                _JumpGaugeEff.name = "ScoreGaugeEff_JUMP" + (curStage - 1);
                _JumpGaugeEff.SetActive(true);

                GameObject _JumpTxtEff = (GameObject)GameObject.Instantiate(JumpTextEff, jumpTextEffPos, Quaternion.identity);
                _JumpTxtEff.name = "TextEff_JUMP" + (curStage - 1);
                _JumpTxtEff.SetActive(true);
                GameObject _JumpEff = (GameObject)GameObject.Instantiate(this.jumpEffect[jumpBrandIdx], jumpEffPos, Quaternion.identity);
                _JumpEff.name = "JUMP PATICLE" + (curStage - 1);
                _JumpEff.SetActive(true);

                this.JumpEffectPool.Add(_JumpGaugeEff);
                this.JumpEffectPool.Add(_JumpTxtEff);
                this.JumpEffectPool.Add(_JumpEff);
            }
        }

        // The timer keeps growing until it passes 1.2 s; after that every step empties the pool,
        // so effects spawned by a later jump survive only because that jump resets the timer to 0.
        if (jumpEffTimerEnd <= 1.2f)
        {
            jumpEffTimerEnd += Time.deltaTime;
        }
        else
        {
            if (this.JumpEffectPool.Count > 0)
            {
                for (int i = 0; i < this.JumpEffectPool.Count; i++)
                {
                    GameObject.Destroy(this.JumpEffectPool[i]);
                }
                this.JumpEffectPool.Clear();
            }
        }
    }

    /// <summary>
    /// Finishes the session: stores the clear flag, forces both cut-scene exits and removes the
    /// live skill particles, drops the current skill, then plays the end sequence and loads the
    /// next scene. Outside a tutorial a clear shows the success group and, only when CountMiss is
    /// 0, the full-combo group; a failure shows the fail group. The nested delay arguments add up
    /// to 2.7 s for a full combo, 2.3 s for a clear with misses and 2.0 s for a failure before
    /// PRUIScene loads.
    /// </summary>
    public void GameEnd(bool isClear)
    {
        msGameValueStoreData.SetClear(isClear);
        // Set before the end effects so the next scene can tell a result is waiting; the
        // tutorial's end_game event clears it again after onExit.
        PRApplication.IsResultView = true;

        // Exit requests are forced here so a cut scene still on screen plays its out-motion once
        // the status reaches CUTSCENE_STOP.
        isMySkillAllowExit = true;
        if (MySkillEffRegistered != null)
        {
            Destroy(MySkillEffRegistered);
        }
        isFriendSkillAllowExit = true;
        if (FrSkillEffRegistered != null)
        {
            Destroy(FrSkillEffRegistered);
        }
        PRUISound.Instance.isLoginPlayBgm = true;
        // The front skill is dequeued so no skill stays queued as active into the next scene.
        PRCardSkillManager.Instance.DequeueSkill();
        // The tutorial check reads the account again at the moment of ending rather than the value
        // cached in Awake.
        if (PRAccount.Instance.TutorialStep == -1)
        {

            if (isClear)
            {
                // Pausing the sound status stops further play while the end effects run.
                curSoundStatus = MSSound.SoundStatus.PAUSE;
                gameSuccessEffectGroup.SetActive(true);
                StartCoroutine(dTimer.Start(0.2f, false, (repeatCount, runTimer) =>
                {
                    gameSuccessParticle.SetActive(true);
                    // The particle object is destroyed 1.8 s after it appears rather than being
                    // hidden.
                    Destroy(gameSuccessParticle, 1.8f);
                    StartCoroutine(dTimer.Start(0.1f, false, (repeatCount1, runTimer1) =>
                    {
                        // A full combo needs zero misses over the whole game; the full-combo
                        // branch waits 0.2 s, shows its particle and then waits 2.0 s and 0.2 s
                        // before loading.
                        if (msGameValueStoreData.CountMiss == 0)
                        {
                            gameAllComboEffectGroup.SetActive(true);
                            StartCoroutine(dTimer.Start(0.2f, false, (repeatCount2, runTimer2) =>
                            {
                                gameAllComboParticle.SetActive(true);
                                Destroy(gameAllComboParticle, 1.8f);
                                StartCoroutine(dTimer.Start(2.0f, false, (repeatCount3, runTimer3) =>
                                {
                                    StartCoroutine(dTimer.Start(0.2f, false, (repeatCount4, runTimer4) =>
                                    {
                                        Application.LoadLevel("PRUIScene");
                                    }));
                                }));
                            }));
                        }
                        else
                        {
                            StartCoroutine(dTimer.Start(1.8f, false, (repeatCount3, runTimer3) =>
                            {
                                StartCoroutine(dTimer.Start(0.2f, false, (repeatCount4, runTimer4) =>
                                {
                                    Application.LoadLevel("PRUIScene");

                                }));
                            }));
                        }
                    }));

                }));
            }
            else
            {
                // A failure shows the fail group, hides it after 1.8 s and loads the UI scene 0.2
                // s later.
                gameFailedEffectGroup.SetActive(true);
                curSoundStatus = MSSound.SoundStatus.PAUSE;
                StartCoroutine(dTimer.Start(1.8f, false, (repeatCount, runTimer) =>
                {
                    gameFailedEffectGroup.SetActive(false);
                    StartCoroutine(dTimer.Start(0.2f, false, (repeatCount1, runTimer1) =>
                    {
                        Application.LoadLevel("PRUIScene");

                    }));
                }));
            }
        }
        else
        {
            // Any tutorial returns to the tutorial scene at once, with no end effects.
            Application.LoadLevel("PRTutorialScene");
        }
    }


    #region Note Genarate

    /// <summary>
    /// Lead time in seconds between spawning a group and its start time; AddNote sets it from the
    /// difficulty on every call.
    /// </summary>
    float noteDrawEndTime;

    #endregion

    /// <summary>
    /// Spawns every note group whose first note starts within noteDrawEndTime seconds of the
    /// current play time. Example: at duration 10 on NORMAL (2.2 s) every group starting at or
    /// before 12.2 is spawned, from cnt up to the first later group, and cnt then moves there so
    /// each group is spawned once. Groups outside the skill-covered range receive a random brand
    /// first.
    /// </summary>
    void AddNote()
    {
        /**
		 * 노트가 나오는 시간
		 * 3.5초 전에 발동
		 * */

        MS.Difficulty difficulty = MSGameScript.Instance.msGameValueStoreData.Track.Difficulty;

        // Unlisted difficulties use a 3.5 s lead.
        switch (difficulty)
        {
            case MS.Difficulty.EASY:
                noteDrawEndTime = 2.9f;
                break;
            case MS.Difficulty.NORMAL:
                noteDrawEndTime = 2.2f;
                break;
            case MS.Difficulty.HARD:
                noteDrawEndTime = 1.7f;
                break;
            case MS.Difficulty.EXTREME:
                noteDrawEndTime = 1.65f;
                break;
            default:
                noteDrawEndTime = 3.5f;
                break;
        }
        float addTime = duration + noteDrawEndTime;
        // The search resumes from the shared cursor lastCheckedLastNote and moves it forward, so
        // groups before it are not scanned again.
        int findLastPos = findNoteLastPos(addTime, false);
        if (cnt < findLastPos)
        {
            for (int i = cnt; i < findLastPos; i++)
            {
                if (i < 0)
                {
                    continue;
                }
                // Groups in this range already have a brand from a CHANGE_COUNT skill, so their
                // brand is not rolled again.
                if (startSkillGenerateIdx <= i && i < endSkillGenerateIndex)
                {

                }
                else
                {
                    setNoteStatus(i);
                }
                //genarate note
                List<MSNote> ms = _notes[i];

                // Objects are appended in group order, which keeps _noteObj[i] matched to group i.
                GameObject note = MSNoteComponent.Create(NoteContainer, ms, i);
                _noteObj.Add(note);
                // The object name shows the group index and its time span, for example "[3] 12.5 ~
                // 13.1".
                note.name = "[" + i + "] " + ms[0].StartTime + " ~ " + ms[ms.Count - 1].EndTime;
                lastGenerateNoteIdx = i;
            }

            cnt = findLastPos;
        }
    }

    /// <summary>
    /// Rolls one brand for the whole group and writes it only into notes whose brand has not been
    /// set yet; IsAttributTypeSet keeps a note from being rolled a second time.
    /// </summary>
    void setNoteStatus(int idx)
    {

        Brand curNoteType = setNoteAttributeFromStageStep();
        List<MSNote> ms = _notes[idx];
        for (int j = 0; j < ms.Count; j++)
        {
            if (ms[j].IsAttributTypeSet == false)
            {
                ms[j].IsAttributTypeSet = true;
                ms[j].NoteBrand = curNoteType;
            }
        }
    }
    /// <summary>
    /// Result of the latest brand roll, shared by setNoteAttributeFromStageStep and setBrand.
    /// </summary>
    Brand tmpCurNoteType;

    /// <summary>
    /// Chooses a note brand with a chance of an off-track brand that grows with the stage step. A
    /// roll from Random.Range(1, 100), which excludes 100 and so gives 1 to 99, picks a track brand
    /// when it is at most the stage's rate: 95 at stage 0, then 90, 85, 80, and 75 from stage 4 on.
    /// Otherwise setBrand maps a second roll to a fixed brand. At stage 0, 95 of the 99 roll values
    /// give a track brand.
    /// </summary>
    Brand setNoteAttributeFromStageStep()
    {
        int noteRatePer = 0;
        // Each branch rolls both numbers even though only one of them is used in the outcome.
        if (msGameValueStoreData.StageStatusStep() == 0)
        {
            //Prism 1.0
            int roundSongType = UnityEngine.Random.Range(1, 100);
            int brandSongType = UnityEngine.Random.Range(1, 7);
            noteRatePer = 95;
            // The track brand is picked uniformly from curSongType, so a track listing the same
            // brand twice makes it twice as likely.
            if (roundSongType <= noteRatePer)
            {
                int curType = UnityEngine.Random.Range(0, this.curSongType.Count);
                tmpCurNoteType = this.curSongType[curType];
            }
            else
            {
                setBrand(brandSongType);
            }


        }
        else if (msGameValueStoreData.StageStatusStep() == 1)
        {
            int roundSongType = UnityEngine.Random.Range(1, 100);
            int brandSongType = UnityEngine.Random.Range(1, 7);
            noteRatePer = 90;
            if (roundSongType <= noteRatePer)
            {
                int curType = UnityEngine.Random.Range(0, this.curSongType.Count);
                tmpCurNoteType = this.curSongType[curType];
            }
            else
            {
                setBrand(brandSongType);
            }

        }
        else if (msGameValueStoreData.StageStatusStep() == 2)
        {
            int roundSongType = UnityEngine.Random.Range(1, 100);
            int brandSongType = UnityEngine.Random.Range(1, 7);
            noteRatePer = 85;
            if (roundSongType <= noteRatePer)
            {
                int curType = UnityEngine.Random.Range(0, this.curSongType.Count);
                tmpCurNoteType = this.curSongType[curType];
            }
            else
            {
                setBrand(brandSongType);
            }

        }
        else if (msGameValueStoreData.StageStatusStep() == 3)
        {
            int roundSongType = UnityEngine.Random.Range(1, 100);
            int brandSongType = UnityEngine.Random.Range(1, 7);
            noteRatePer = 80;
            if (roundSongType <= noteRatePer)
            {
                int curType = UnityEngine.Random.Range(0, this.curSongType.Count);
                tmpCurNoteType = this.curSongType[curType];
            }
            else
            {
                setBrand(brandSongType);
            }


        }
        else if (msGameValueStoreData.StageStatusStep() >= 4)
        {
            int roundSongType = UnityEngine.Random.Range(1, 100);
            int brandSongType = UnityEngine.Random.Range(1, 7);
            noteRatePer = 75;
            if (roundSongType <= noteRatePer)
            {
                int curType = UnityEngine.Random.Range(0, this.curSongType.Count);
                tmpCurNoteType = this.curSongType[curType];
            }
            else
            {
                setBrand(brandSongType);
            }

        }
        else
        {
            // A negative stage step skips the off-track chance and always takes a track brand.
            int curType = UnityEngine.Random.Range(0, this.curSongType.Count);
            tmpCurNoteType = this.curSongType[curType];
        }

        return tmpCurNoteType;
    }

    /// <summary>
    /// Maps 1 to 7 onto COOL, ETHNIC, FEMININ, LOVELY, POP, SEXY and STAR in that order; any other
    /// value gives LOVELY.
    /// </summary>
    void setBrand(int idx)
    {
        switch (idx)
        {
            case 1:
                tmpCurNoteType = Brand.COOL;
                break;
            case 2:
                tmpCurNoteType = Brand.ETHNIC;
                break;
            case 3:
                tmpCurNoteType = Brand.FEMININ;
                break;
            case 4:
                tmpCurNoteType = Brand.LOVELY;
                break;
            case 5:
                tmpCurNoteType = Brand.POP;
                break;
            case 6:
                tmpCurNoteType = Brand.SEXY;
                break;
            case 7:
                tmpCurNoteType = Brand.STAR;
                break;
            default:
                tmpCurNoteType = Brand.LOVELY;
                break;
        }
    }

    /// <summary>
    /// Finds a group index around curTime in one of two modes; both return the group count when no
    /// group stops the scan and -1 when there are no groups.
    /// </summary>
    private int findNoteLastPos(double curTime, bool withCheck)
    {
        int lastPos = -1;
        int length = _notes == null ? 0 : _notes.Count;

        if (length > 0)
        {
            if (withCheck)
            {
                // withCheck true: returns the first group, starting from lastCheckedNote, whose
                // first note is being held or already touched, or whose first note ends after
                // curTime; this is where judging should begin.
                for (int i = lastCheckedNote; i < length; i++)
                {
                    MSNote mSNote = _notes[i][0];
                    if (mSNote.CurrentStatus == MSNote.eNoteStatus.TOUCHING || mSNote.CurrentStatus == MSNote.eNoteStatus.TOUCHED)
                    {
                        lastPos = i;
                        break;
                    }
                    else
                    {
                        if (mSNote.EndTime > curTime)
                        {
                            lastPos = i;
                            break;
                        }
                    }
                }

                if (lastPos == -1)
                {
                    lastPos = length;
                }
            }
            else
            {
                // withCheck false: returns the first group whose first note starts after curTime,
                // i.e. one past the last group that has started. The result becomes the new
                // cursor, and since the scan starts at the cursor, a call with an earlier time
                // than the previous call returns the cursor itself.
                for (int i = lastCheckedLastNote; i < length; i++)
                {
                    MSNote mSNote = _notes[i][0];
                    if (mSNote.StartTime > curTime)
                    {
                        lastPos = i;
                        break;
                    }
                }

                if (lastPos == -1)
                {
                    lastPos = length;
                }
            }
        }

        if (lastPos != -1)
        {
            if (withCheck)
            {
                // A hold group at the check cursor that is still TOUCHING is returned instead, so
                // its END note can still be judged while later groups are in range.
                if (_notes[lastCheckedNote].Count > 1 && _notes[lastCheckedNote][0].CurrentStatus == MSNote.eNoteStatus.TOUCHING)
                {
                    lastPos = lastCheckedNote;
                }
            }
            else
            {
                // The cursor is shared by AddNote and chkNoteTiming, so the judge window's upper
                // bound never lies before the last spawn position.
                lastCheckedLastNote = lastPos;
            }
        }

        return lastPos;
    }

    /// <summary>
    /// Entry point for every touch or click action. It filters tutorial states, handles the pause
    /// area, limits presses and moves to the lower part of the screen, maps the x position to one
    /// of three lanes and forwards begins and moves to addTouchPoint and ends to delTouchPoint.
    /// </summary>
    public void InputAction(dAction action)
    {
        if (tutorialStep == 2)
        {
            // During tutorial 2 touches only count in the play windows 2, 6, 8 and 10; at other
            // steps every lane highlight is cleared and the action is dropped.
            if (tutorialIndex != 2 && tutorialIndex != 6 && tutorialIndex != 8 && tutorialIndex != 10)
            {
                isLineTouch[0] = false;
                isLineTouch[1] = false;
                isLineTouch[2] = false;
                return;
            }
        }

        /**
		 * pause 버튼
		 * */
        float cameraH = Camera.main.pixelHeight;

        // The top 15% of the screen is the pause area, and a press there pauses only outside
        // tutorials. The press then reaches the zone check below, which drops it because it lies
        // above the touch zone.
        if (action.position.y > cameraH * 0.85f)
        {
            switch (action.phase)
            {
                case TouchPhase.Began:
                    if (tutorialStep == -1)
                    {
                        onPause();
                    }

                    break;
            }
        }

        /**
		 * 터치 구역 지정
		 * */
        if (action.position.y > cameraH * 0.3f && action.phase != TouchPhase.Ended)
        {
            // Only the lower 30% of the screen accepts presses and moves; releases pass at any
            // height so a finger that slid upward still ends its hold.
            return;
        }

        // Lanes are thirds of the screen width. On a 1080-pixel screen the splits are 360 and 720,
        // so a touch at x = 500 is lane 2. The finger id keys the lane path in touchPath.
        int index = action.fingerId;
        float cameraW = Camera.main.pixelWidth;
        float firstSeperator = cameraW * (1f / 3f);
        float secondSeperator = cameraW * (2f / 3f);

        Vector2 touchPos = action.position;




        switch (action.phase)
        {
            case TouchPhase.Began:
                #region
                // Presses and moves need x above 0, so a touch exactly at the left edge is
                // ignored; releases below use open bounds, so x = 0 still counts as lane 1.
                if (touchPos.x > 0f && touchPos.x <= firstSeperator)
                {
                    addTouchPoint(TouchPhase.Began, index, 1);
                }
                else if (touchPos.x > firstSeperator && touchPos.x <= secondSeperator)
                {
                    addTouchPoint(TouchPhase.Began, index, 2);
                }
                else if (touchPos.x > secondSeperator && touchPos.x <= cameraW)
                {
                    addTouchPoint(TouchPhase.Began, index, 3);
                }
                #endregion
                break;
            case TouchPhase.Moved:
                #region
                if (touchPos.x > 0f && touchPos.x <= firstSeperator)
                {
                    addTouchPoint(TouchPhase.Moved, index, 1);
                }
                else if (touchPos.x > firstSeperator && touchPos.x <= secondSeperator)
                {
                    addTouchPoint(TouchPhase.Moved, index, 2);
                }
                else if (touchPos.x > secondSeperator && touchPos.x <= cameraW)
                {
                    addTouchPoint(TouchPhase.Moved, index, 3);
                }
                #endregion
                break;
            case TouchPhase.Ended:
                #region
                // Release lanes use the same thirds; every release maps to some lane, so the
                // finger's path is always removed.
                if (touchPos.x <= firstSeperator)
                {
                    delTouchPoint(index, 1);
                }
                else if (firstSeperator < touchPos.x && touchPos.x <= secondSeperator)
                {
                    delTouchPoint(index, 2);
                }
                else if (secondSeperator < touchPos.x)
                {
                    delTouchPoint(index, 3);
                }
                #endregion
                break;
        }
    }

    /// <summary>
    /// Records lane changes per finger and judges only when the finger enters a lane different from
    /// its last one, so holding or sliding within one lane is judged once. A new finger's -1
    /// placeholder is replaced by its first real lane. Lane highlights are recomputed on every
    /// call, changed lane or not.
    /// </summary>
    void addTouchPoint(TouchPhase phase, int index, int touchPos)
    {
        if (this.touchPath.ContainsKey(index) == false)
        {
            ArrayList pathAL = new ArrayList();
            pathAL.Add(-1);
            touchPath.Add(index, pathAL);
        }

        ArrayList al = touchPath[index];
        int alLastIndex = al.Count - 1;
        int lastLane = (int)al[alLastIndex];
        if (lastLane != touchPos)
        {
            if (lastLane == -1)
            {
                touchPath[index].RemoveAt(alLastIndex);
            }
            touchPath[index].Add(touchPos);

            chkNoteTiming(phase, index, touchPos);
        }

        TouchAni(phase, index, touchPos);

    }

    /// <summary>
    /// Rebuilds isLineTouch from scratch: a lane is lit when the latest lane of any held finger is
    /// that lane. With no finger left all three lanes stay off, because they were cleared at the
    /// start.
    /// </summary>
    public void TouchAni(TouchPhase phase, int index, int touchPos)
    {
        for (int i = 0; i < 3; i++)
        {
            this.isLineTouch[i] = false;
        }
        if (touchPath.Count > 0)
        {
            foreach (KeyValuePair<int, ArrayList> keyValue in touchPath)
            {
                ArrayList al = keyValue.Value;

                int alLastIndex = al.Count - 1;
                int lastLane = (int)al[alLastIndex];
                switch (lastLane)
                {
                    case 1:
                        this.isLineTouch[0] = true;
                        break;
                    case 2:
                        this.isLineTouch[1] = true;
                        break;
                    case 3:
                        this.isLineTouch[2] = true;
                        break;
                    default:
                        break;
                }
            }
        }
        else
        {
            switch (touchPos)
            {
                case 1:
                    this.isLineTouch[0] = false;
                    break;
                case 2:
                    this.isLineTouch[1] = false;
                    break;
                case 3:
                    this.isLineTouch[2] = false;
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Judges the release in the lane where it ended, then forgets the finger and recomputes
    /// highlights so the released lane turns off. A release from a finger with no recorded path is
    /// ignored.
    /// </summary>
    void delTouchPoint(int index, int touchPos)
    {
        if (touchPath.ContainsKey(index))
        {
            chkNoteTiming(TouchPhase.Ended, index, touchPos);
            touchPath.Remove(index);
            TouchAni(TouchPhase.Ended, index, touchPos);
        }
    }

    private bool chkNoteSnapPoint(int action, int index)
    {
        if (action == -1)
        {
            return false;
        }

        if (touchPath[action] == null)
        {
            return false;
        }

        /*
         * 마지막 위치와 TouchUp 위치와 같다면 인정
         */
        ArrayList al = touchPath[index];
        int alLastIndex = al.Count - 1;
        int lastLane = (int)al[alLastIndex];
        if (lastLane == index)
        {
            return true;
        }

        /*
         * Touch 했던 위치의 범위안에 TouchUp 위치가 있다면 인정
         */
        foreach (int value in al)
        {
            if (value == index)
            {
                return true;
            }
        }

        /*
         * Touch Up 에서 그냥 인정해버리기
         */
        al = touchPath[index];
        alLastIndex = al.Count - 1;
        lastLane = (int)al[alLastIndex];
        if (lastLane == -1)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Absolute difference of two floats, used as the timing error of a touch: (12.30, 12.25) gives
    /// 0.05.
    /// </summary>
    private float abs(float arg1, float arg2)
    {
        float result = arg1 - arg2;

        if (result < 0)
        {
            result = result * (-1);
        }

        return result;
    }

    /// <summary>
    /// Judges one touch event against the note groups around the current time. It scans from the
    /// first unresolved or held group up to the last group that has started by the end of the
    /// window, and stops at the first group that reacts with a success, the start of a hold or a
    /// failure.
    /// </summary>
    private void chkNoteTiming(TouchPhase phase, int index, int position)
    {
        float selTime = duration;

        // The window is the current time plus and minus PLAYSCORE_GOOD_LIMIT; the earlier bound
        // selects the first group still worth judging and the later bound the last group whose
        // start could still be hit.
        float notCheckEndTime = 0 + (selTime - GameConst.PLAYSCORE_GOOD_LIMIT);
        float notCheckStartTime = selTime + GameConst.PLAYSCORE_GOOD_LIMIT;

        /// <summary>
        /// 확인된 노트부터 다음노트까지 확인하기 위해서
        /// 처음 확인된 라인 넘버링 변수필요
        /// </summary>
        int findNoteFirstPos = findNoteLastPos(notCheckEndTime, true);
        //이전 확인한 파트라인 넘버링 변수 취합하기
        int noteLastPos = findNoteLastPos(notCheckStartTime, false);//작동할때마다 전역 변수가 셋팅됨

        // A -1 start means there are no note groups at all, so nothing is judged.
        for (int i = findNoteFirstPos; i < noteLastPos; i++)
        {
            if (i == -1)
            {
                break;
            }


            bool checkNextLoop = false;
            List<MSNote> ms = _notes[i];

            for (int j = 0; j < ms.Count; j++)
            {
                MSNote m = ms[j];
                MSNote.eNoteStatus status = m.CurrentStatus;
                // Resolved groups are skipped as a whole.
                if (status == MSNote.eNoteStatus.SUCCESS || status == MSNote.eNoteStatus.FAIL)
                {
                    break;
                }

                // Untouched notes: only the first untouched note of a group is tried, because the
                // branch always ends with a break, and the group's first note needs a fresh press
                // rather than a move or release.
                if (status == MSNote.eNoteStatus.NORMAL)
                {
                    #region
                    if (j > 1)
                    {
                        if (ms[0].CurrentStatus == MSNote.eNoteStatus.NORMAL)
                        {
                            break;
                        }
                    }
                    if (j == 0)
                    {
                        if (phase != TouchPhase.Began)
                        {
                            break;
                        }
                    }
                    float noteStartTime = m.StartTime;

                    float result = abs(noteStartTime, selTime);

                    // Within the window and in the same lane a one-note group succeeds at once,
                    // while a longer group becomes TOUCHING, records the finger and scores a
                    // success if this is its START note. Example: a note at 12.25 s touched at
                    // 12.30 s has an error of 0.05, inside the window when PLAYSCORE_GOOD_LIMIT is
                    // larger than that.
                    if (result < GameConst.PLAYSCORE_GOOD_LIMIT && m.Position == position)
                    {
                        if (ms.Count == 1)
                        {
                            SuccessAdjudge(ms, result, true);
                            // In tutorial 2 step 10, hitting group 12 triggers the prism event.
                            if (tutorialStep == 2 && tutorialIndex == 10 && i == 12)
                            {
                                RunScript("effect_prism");
                            }
                        }
                        else
                        {
                            m.CurrentStatus = MSNote.eNoteStatus.TOUCHING;
                            // The next two notes are marked TOUCHING together with the start, when
                            // they exist, so the hold body continues with the same finger.
                            if (j + 2 < ms.Count)
                            {
                                ms[j + 1].CurrentStatus = MSNote.eNoteStatus.TOUCHING;
                                ms[j + 2].CurrentStatus = MSNote.eNoteStatus.TOUCHING;
                            }

                            StartAdjudge(ms, index);

                            if (m.CurrentCategory == MSNote.eCategory.START)
                            {
                                onSuccessJudge(result, ms[0].NoteBrand, true);
                            }
                        }

                        checkNextLoop = true;
                    }
                    break;
                    #endregion
                }

                // Held notes react only to events from the finger that started the hold.
                if (status == MSNote.eNoteStatus.TOUCHING && m.TouchingIndex == index)
                {
                    #region
                    if (m.CurrentCategory == MSNote.eCategory.END)
                    {
                        float noteStartTime = m.StartTime;

                        float result = abs(noteStartTime, selTime);

                        // An END note succeeds on a release in its lane within the window, or on a
                        // move in its lane once its time has passed. Once its error reaches the
                        // window it fails, which also catches a finger that let go too early
                        // elsewhere.
                        if ((result < GameConst.PLAYSCORE_GOOD_LIMIT && m.Position == position && phase == TouchPhase.Ended)
                            || (selTime >= noteStartTime && m.Position == position && phase == TouchPhase.Moved))
                        {
                            SuccessAdjudge(ms, result, false);
                            checkNextLoop = true;
                            break;
                        }
                        if (result >= GameConst.PLAYSCORE_GOOD_LIMIT)
                        {
                            FailAdjudge(ms);
                            checkNextLoop = true;
                            break;
                        }
                    }
                    else
                    {
                        float noteStartTime = m.StartTime;

                        float result = abs(noteStartTime, selTime);

                        // A middle note of a hold reached within 1.5 times the window marks itself
                        // and every earlier note TOUCHED, so the group's first note stays held and
                        // findNoteLastPos keeps returning this group.
                        if (result <= GameConst.PLAYSCORE_GOOD_LIMIT * 1.5f)
                        {
                            for (int k = j; k >= 0; k--)
                            {
                                ms[k].CurrentStatus = MSNote.eNoteStatus.TOUCHED;
                            }
                        }
                    }
                    #endregion
                }
            }

            if (checkNextLoop)
            {
                break;
            }
        }

    }

    //jugdeCount
    public void setJudgeCount(JudgeType pJudgeType, string boostName, PR.Brand curNoteType)
    {
        // Adds one to the grade counter of the note's brand in the named boost bucket; counters
        // are indexed 0 to 6 from COOL to STAR. Nothing is counted when the bucket does not exist
        // or the grade is MISS.
        if (searchJudgeDataObj(boostName) != null)
        {
            switch (pJudgeType)
            {
                case JudgeType.JT_PERFECT:
                    {
                        switch (curNoteType)
                        {
                            case Brand.COOL:
                                {
                                    searchJudgeDataObj(boostName).perfectCnt[0]++;
                                }
                                break;
                            case Brand.ETHNIC:
                                {
                                    searchJudgeDataObj(boostName).perfectCnt[1]++;
                                }
                                break;
                            case Brand.FEMININ:
                                {
                                    searchJudgeDataObj(boostName).perfectCnt[2]++;
                                }
                                break;
                            case Brand.LOVELY:
                                {
                                    searchJudgeDataObj(boostName).perfectCnt[3]++;
                                }
                                break;
                            case Brand.POP:
                                {
                                    searchJudgeDataObj(boostName).perfectCnt[4]++;
                                }
                                break;
                            case Brand.SEXY:
                                {
                                    searchJudgeDataObj(boostName).perfectCnt[5]++;
                                }
                                break;
                            case Brand.STAR:
                                {
                                    searchJudgeDataObj(boostName).perfectCnt[6]++;
                                }
                                break;
                            default:
                                break;
                        }
                    }
                    break;
                case JudgeType.JT_GREAT:
                    {
                        switch (curNoteType)
                        {
                            case Brand.COOL:
                                {
                                    searchJudgeDataObj(boostName).greatCnt[0]++;
                                }
                                break;
                            case Brand.ETHNIC:
                                {
                                    searchJudgeDataObj(boostName).greatCnt[1]++;
                                }
                                break;
                            case Brand.FEMININ:
                                {
                                    searchJudgeDataObj(boostName).greatCnt[2]++;
                                }
                                break;
                            case Brand.LOVELY:
                                {
                                    searchJudgeDataObj(boostName).greatCnt[3]++;
                                }
                                break;
                            case Brand.POP:
                                {
                                    searchJudgeDataObj(boostName).greatCnt[4]++;
                                }
                                break;
                            case Brand.SEXY:
                                {
                                    searchJudgeDataObj(boostName).greatCnt[5]++;
                                }
                                break;
                            case Brand.STAR:
                                {
                                    searchJudgeDataObj(boostName).greatCnt[6]++;
                                }
                                break;
                            default:
                                break;
                        }
                    }
                    break;
                case JudgeType.JT_GOOD:
                    {
                        switch (curNoteType)
                        {
                            case Brand.COOL:
                                {
                                    searchJudgeDataObj(boostName).goodCnt[0]++;
                                }
                                break;
                            case Brand.ETHNIC:
                                {
                                    searchJudgeDataObj(boostName).goodCnt[1]++;
                                }
                                break;
                            case Brand.FEMININ:
                                {
                                    searchJudgeDataObj(boostName).goodCnt[2]++;
                                }
                                break;
                            case Brand.LOVELY:
                                {
                                    searchJudgeDataObj(boostName).goodCnt[3]++;
                                }
                                break;
                            case Brand.POP:
                                {
                                    searchJudgeDataObj(boostName).goodCnt[4]++;
                                }
                                break;
                            case Brand.SEXY:
                                {
                                    searchJudgeDataObj(boostName).goodCnt[5]++;
                                }
                                break;
                            case Brand.STAR:
                                {
                                    searchJudgeDataObj(boostName).goodCnt[6]++;
                                }
                                break;
                            default:
                                break;
                        }
                    }
                    break;
            }
        }

    }

    /// <summary>
    /// Marks every note of the group failed and applies the miss; in tutorial 2 step 4 it also
    /// plays the life gauge hint.
    /// </summary>
    public void FailAdjudge(List<MSNote> notes)
    {
        foreach (MSNote note in notes)
        {
            note.CurrentStatus = MSNote.eNoteStatus.FAIL;
        }
        onJudgeFail();

        if (tutorialStep == 2 && tutorialIndex == 4)
        {
            RunScript("effect_life");
        }
    }

    /// <summary>
    /// Marks every note of the group successful and scores the group once, using its first note's
    /// brand. selTime here is the timing error from chkNoteTiming, not a clock time.
    /// </summary>
    public void SuccessAdjudge(List<MSNote> notes, float selTime, bool isActiveTouchSound)
    {
        foreach (MSNote note in notes)
        {
            note.CurrentStatus = MSNote.eNoteStatus.SUCCESS;
        }

        onSuccessJudge(selTime, notes[0].NoteBrand, isActiveTouchSound);
    }

    /// <summary>
    /// Stamps the finger id on every note of a hold so later events from that finger, and only that
    /// finger, continue it.
    /// </summary>
    public void StartAdjudge(List<MSNote> notes, int index)
    {
        foreach (MSNote note in notes)
        {
            note.TouchingIndex = index;
        }
    }

    /// <summary>
    /// Marks a single note as touched.
    /// </summary>
    public void TouchedAdjudge(MSNote note)
    {
        note.CurrentStatus = MSNote.eNoteStatus.TOUCHED;
    }

    /// <summary>
    /// Scores one successful judgement. It raises the combo and max combo, rolls for skills outside
    /// the tutorial script, applies boost and heal effects of the active skill, and then grades the
    /// timing error, adds the boosted score and counts the grade in the matching boost bucket.
    /// </summary>
    public void onSuccessJudge(float selTime, PR.Brand curNoteType, bool isActiveTouchSound)
    {
        judgeCount++;
        msGameValueStoreData.CntCombo++;
        msGameValueStoreData.MaxCombo = getMaxCombo();

        if (tutorialScript == null)
        {
            // Skill rolls happen only when no tutorial script has been created.
            PRCardSkillManager.Instance.RollTheDice();
        }

        string boostVal = "boost_1.0";
        float boostTime = 1.0f;

        // selTime is passed by reference, so the skill manager may change it before the grade
        // thresholds below are applied.
        if (PRCardSkillManager.Instance.IsActiveSkill(ref selTime))
        {
            if (PRCardSkillManager.Instance.ActiveSkill.EffectMultiply > 1.0f)
            {
                boostTime = PRCardSkillManager.Instance.ActiveSkill.EffectMultiply;
            }

            // boostTime is never below 1.0, so the bucket name always has an integer part, for
            // example boost_1.0 or boost_1.5; a multiplier at or below 1.0 falls back to the 1.0
            // bucket.
            boostVal = "boost_" + boostTime.ToString(".0");
            Skill activeSkill = PRCardSkillManager.Instance.ActiveSkill;
            if (activeSkill.Type == Skill.Group.HEAL_COUNT || activeSkill.Type == Skill.Group.HEAL_TIME)
            {
                // Heal skills restore one life per successful judgement, up to MaxLife.
                if (msGameValueStoreData.Life < msGameValueStoreData.MaxLife)
                {
                    msGameValueStoreData.Life += 1;
                }
            }
        }

        // Errors below 0.04125 s are PERFECT, below 0.09625 s GREAT, and anything else GOOD.
        // Example: an error of 0.05 gives GREAT and 0.12 gives GOOD.
        const float PERFECT_TIME = 0.04125f;
        const float GOOD_TIME = 0.09625f;

        #region switch
        if (selTime < PERFECT_TIME)
        {
            /*붙어있을때 변경*/
            judgeAniStep = 0;
            judgeAniCnt = 0;
            curJudgeType = JudgeType.JT_PERFECT;
            for (int i = 0; i < 3; i++)
            {
                long_te_frameIdx[i] = 0;
            }
            msGameValueStoreData.CountPerfect++;
            // The gain is the boost times calcScore, truncated to an integer: a boost of 1.5 on a
            // base of 48 adds 72.
            msGameValueStoreData.Score += (int)(boostTime * calcScore(GameConst.JDG_PERFECT_VAL, curNoteType));
            setJudgeCount(JudgeType.JT_PERFECT, boostVal, curNoteType);
        }
        else if (selTime < GOOD_TIME)
        {
            for (int i = 0; i < 3; i++)
            {
                long_te_frameIdx[i] = 0;
            }
            judgeAniStep = 0;
            judgeAniCnt = 0;
            curJudgeType = JudgeType.JT_GREAT;
            msGameValueStoreData.CountGreat++;
            msGameValueStoreData.Score += (int)(boostTime * calcScore(GameConst.JDG_GREAT_VAL, curNoteType));
            setJudgeCount(JudgeType.JT_GREAT, boostVal, curNoteType);
        }
        else
        {
            for (int i = 0; i < 3; i++)
            {
                long_te_frameIdx[i] = 0;
            }
            judgeAniStep = 0;
            judgeAniCnt = 0;
            curJudgeType = JudgeType.JT_GOOD;
            msGameValueStoreData.CountGood++;
            msGameValueStoreData.Score += (int)(boostTime * calcScore(GameConst.JDG_GOOD_VAL, curNoteType));
            setJudgeCount(JudgeType.JT_GOOD, boostVal, curNoteType);
        }
        #endregion
    }

    /// <summary>
    /// Counts a miss: the phone vibrates, the combo resets, the miss count rises and life drops by
    /// LifeMinusVal. In tutorial 2 life only drops at step 4.
    /// </summary>
    public void  onJudgeFail()
    {
        if (PRCardSkillManager.Instance.IsActiveSkill())
        {
        }

        Handheld.Vibrate();
        judgeAniStep = 0;
        judgeAniCnt = 0;
        curJudgeType = JudgeType.JT_MISS;
        msGameValueStoreData.CntCombo = 0;
        msGameValueStoreData.CountMiss++;

        if (tutorialStep == 2 && tutorialIndex != 4)
        {
            return;
        }
        msGameValueStoreData.Life -= msGameValueStoreData.LifeMinusVal;
    }

    /// <summary>
    /// Returns the highest combo so far and writes the current combo into MaxCombo when it is
    /// higher.
    /// </summary>
    public int getMaxCombo()
    {
        if (msGameValueStoreData.CntCombo > msGameValueStoreData.MaxCombo)
        {
            msGameValueStoreData.MaxCombo = msGameValueStoreData.CntCombo;
        }

        return msGameValueStoreData.MaxCombo;
    }

    /// <summary>
    /// Base score of one judgement for a note brand. An active skill whose TargetBrand is neither
    /// -1 nor 0 makes the note score as that brand instead. A brand with no card stat gives the
    /// flat NotMatchScore whatever the grade; otherwise EachScore times judgeVal is floored, so
    /// EachScore 32 with a judge value of 1.5 gives 48. Unlisted brands give 0.
    /// </summary>
    public float calcScore(float judgeVal, PR.Brand noteAttributType)
    {
        float resultScore = 0.0f;

        if (PRCardSkillManager.Instance.ActiveSkill != null)
        {
            int targetBrand = PRCardSkillManager.Instance.ActiveSkill.TargetBrand;
            if (targetBrand != -1 && targetBrand != 0)
            {
                noteAttributType = (Brand)targetBrand;
            }
        }
        switch (noteAttributType)
        {
            case Brand.COOL:
                {
                    int coolIdx = (int)Brand.COOL - 1;
                    if (EachBrandStat[coolIdx] == 0.0f)
                    {
                        resultScore += NotMatchScore;
                    }
                    else
                    {
                        resultScore += Mathf.Floor(EachScore[coolIdx] * judgeVal);
                    }
                }
                break;
            case Brand.ETHNIC:
                {
                    int ethnicIdx = (int)Brand.ETHNIC - 1;
                    if (EachBrandStat[ethnicIdx] == 0.0f)
                    {
                        resultScore += NotMatchScore;
                    }
                    else
                    {
                        resultScore += Mathf.Floor(EachScore[ethnicIdx] * judgeVal);
                    }
                }
                break;
            case Brand.FEMININ:
                {
                    int feminineIdx = (int)Brand.FEMININ - 1;
                    if (EachBrandStat[feminineIdx] == 0.0f)
                    {
                        resultScore += NotMatchScore;
                    }
                    else
                    {
                        resultScore += Mathf.Floor(EachScore[feminineIdx] * judgeVal);
                    }
                }
                break;
            case Brand.LOVELY:
                {
                    int lovelyIdx = (int)Brand.LOVELY - 1;
                    if (EachBrandStat[lovelyIdx] == 0.0f)
                    {
                        resultScore += NotMatchScore;
                    }
                    else
                    {
                        resultScore += Mathf.Floor(EachScore[lovelyIdx] * judgeVal);
                    }
                }
                break;
            case Brand.POP:
                {
                    int popIdx = (int)Brand.POP - 1;
                    if (EachBrandStat[popIdx] == 0.0f)
                    {
                        resultScore += NotMatchScore;
                    }
                    else
                    {
                        resultScore += Mathf.Floor(EachScore[popIdx] * judgeVal);
                    }
                }
                break;
            case Brand.SEXY:
                {
                    int sexyIdx = (int)Brand.SEXY - 1;
                    if (EachBrandStat[sexyIdx] == 0.0f)
                    {
                        resultScore += NotMatchScore;
                    }
                    else
                    {
                        resultScore += Mathf.Floor(EachScore[sexyIdx] * judgeVal);
                    }
                }
                break;
            case Brand.STAR:
                {
                    int starIdx = (int)Brand.STAR - 1;
                    if (EachBrandStat[starIdx] == 0.0f)
                    {
                        resultScore += NotMatchScore;
                    }
                    else
                    {
                        resultScore += Mathf.Floor(EachScore[starIdx] * judgeVal);
                    }
                }
                break;
            default:
                break;
        }
        return resultScore;
    }

    /// <summary>
    /// Converts a card stat into a score: x = 0.3 * cardStat, result = x * (66 - 250 / sqrt(x +
    /// 250)) / 510. Example: cardStat 1000 gives x = 300, sqrt(550) ≈ 23.45, 66 - 10.66 = 55.34,
    /// and 300 * 55.34 / 510 ≈ 32.55; cardStat 0 gives 0.
    /// </summary>
    public float convertScoreOfCardStat(float cardStat)
    {
        //제곱근 부분에서 -부분은 최고레벨에 맞게 조정
        //제곱근의 앞부분 0.3곱해주는거 최대 스페셜
        float resultVal = (cardStat * 0.3f) * (((-250) / Mathf.Sqrt(cardStat * 0.3f + 250f)) + (66)) / 510f;

        // Negative stats are returned unchanged, which also covers the values where x + 250 would
        // be negative.
        if (cardStat < 0.0f)
        {
            resultVal = cardStat;
        }

        return resultVal;
    }

    /// <summary>
    /// Marks the sound as PAUSE and stops it immediately; the pause dialog only opens outside
    /// tutorials.
    /// </summary>
    public void onPause()
    {
        dLog.Debug("pause");
        curSoundStatus = MSSound.SoundStatus.PAUSE;
        MSSound.PauseImmediately();
        if (tutorialStep == -1)
        {
            pauseDialog.SetActive(true);
        }
    }
    /// <summary>
    /// Sets the sound back to PLAY and hides the pause dialog; the dialog reference must be
    /// assigned because it is not null-checked here.
    /// </summary>
    public void onResume()
    {
        dLog.Debug("resume");
        curSoundStatus = MSSound.SoundStatus.PLAY;
        pauseDialog.SetActive(false);
    }
    /// <summary>
    /// Ends the game as a failure; the dialog is hidden after GameEnd has started its sequence.
    /// </summary>
    public void onExit()
    {
        bool isClear = false;
        GameEnd(isClear);
        pauseDialog.SetActive(false);
    }

    /// <summary>
    /// Advances tutorial 2's script. Each odd index opens a timed play window: play resumes and the
    /// overlay hides, then after the delay play pauses, that window's notes are checked and the
    /// overlay returns with the next dialogue. A failed check sets the index back to the same odd
    /// value, shows script 15 and rewinds the notes with RetryScript, so the retry event can run
    /// the window again.
    /// </summary>
    public void NextScript()
    {
        dLog.Debug("GameScript Tutorial : " + tutorialIndex);

        switch (tutorialIndex)
        {
            case 0: // #01 conversation 첫 번째 대화
                tutorialIndex = 1;
                PRScriptLayout.IsNormal = false;

                // The script overlay is loaded from Resources and switched to screen-space overlay
                // so it draws above the game view.
                GameObject go = Resources.Load<GameObject>("Tutorial/Script");
                go = Instantiate(go) as GameObject;
                go.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
                tutorialScript = go.GetComponent<PRScriptLayout>();
                tutorialScript.nextScript();

                curSoundStatus = MSSound.SoundStatus.PAUSE;
                break;

            case 1: // #02 EVENT (곡 연주: 노트가 보이기 시작 후 4초)
                tutorialIndex = 2;
                curSoundStatus = MSSound.SoundStatus.PLAY;
                tutorialScript.gameObject.SetActive(false);
                // The first window plays for 4 s before it pauses and checks groups 0 to 2.
                StartCoroutine(dTimer.Start(4f, false, (repeatCount, runTimer) =>
                {
                    curSoundStatus = MSSound.SoundStatus.PAUSE;

                    tutorialIndex = 3;
                    // Passes when any step of note groups 0 to 2 left NORMAL (untouched) without failing.
                    bool isNote = false;
                    for (int i = 0; i < 3; i++)
                    {
                        List<MSNote> ms = Notes[i];
                        foreach (MSNote m in ms)
                        {
                            if (m.CurrentStatus != MSNote.eNoteStatus.FAIL && m.CurrentStatus != MSNote.eNoteStatus.NORMAL)
                            {
                                isNote = true;
                                break;
                            }
                        }
                    }

                    tutorialScript.gameObject.SetActive(true);
                    if (isNote == false)
                    {
                        // 노트가 다 끝났음 // 시도하지 못했음 RETRY!
                        tutorialIndex = 1;
                        // A failed first window shows script 15 and rewinds to group 0 at time 0.
                        tutorialScript.SetScriptIndex(15);
                        RetryScript(0, 3, 0f);
                    }
                    else
                    {
                        tutorialScript.SetScriptIndex(2);
                    }

                    tutorialScript.EventFinished("next_script");
                }));
                break;

            // The step 4 window plays for 6 s and has no pass check; the dialogue continues at
            // index 5 either way.
            case 3: // #04 EVENT (곡 연주: 노트가 보이기 시작 이후 6초)
                tutorialIndex = 4;
                curSoundStatus = MSSound.SoundStatus.PLAY;
                tutorialScript.gameObject.SetActive(false);
                StartCoroutine(dTimer.Start(6f, false, (repeatCount, runTimer) =>
                {
                    curSoundStatus = MSSound.SoundStatus.PAUSE;
                    tutorialIndex = 5;
                    tutorialScript.gameObject.SetActive(true);
                    tutorialScript.EventFinished("next_script");
                }));
                break;

            case 5: // #06 EVENT (곡 연주: 노트가 보이기 시작 이후 5초)
                tutorialIndex = 6;
                curSoundStatus = MSSound.SoundStatus.PLAY;
                tutorialScript.gameObject.SetActive(false);
                StartCoroutine(dTimer.Start(5f, false, (repeatCount, runTimer) =>
                {
                    curSoundStatus = MSSound.SoundStatus.PAUSE;
                    tutorialIndex = 7;
                    bool isNote = false;
                    // Groups 4 and 5 are checked after 5 s; a failure rewinds to group 4 at 5.5 s.
                    for (int i = 4; i < 6; i++)
                    {
                        List<MSNote> ms = Notes[i];
                        foreach (MSNote m in ms)
                        {
                            if (m.CurrentStatus != MSNote.eNoteStatus.FAIL && m.CurrentStatus != MSNote.eNoteStatus.NORMAL)
                            {
                                isNote = true;
                                break;
                            }
                        }
                    }

                    tutorialScript.gameObject.SetActive(true);
                    if (isNote == false)
                    {
                        // 노트가 다 끝났음 // 시도하지 못했음 RETRY!
                        tutorialIndex = 5;
                        tutorialScript.SetScriptIndex(15);
                        RetryScript(4, 6, 5.5f);
                    }
                    else
                    {
                        tutorialScript.SetScriptIndex(7);
                    }

                    tutorialScript.EventFinished("next_script");
                }));
                break;

            case 7: // #08 EVENT (곡 연주: 노트가 보이기 시작 이후 5.5초)
                tutorialIndex = 8;
                curSoundStatus = MSSound.SoundStatus.PLAY;
                tutorialScript.gameObject.SetActive(false);
                StartCoroutine(dTimer.Start(5.5f, false, (repeatCount, runTimer) =>
                {
                    curSoundStatus = MSSound.SoundStatus.PAUSE;
                    tutorialIndex = 9;
                    bool isNote = false;
                    // Groups 6 and 7 are checked after 5.5 s; a failure rewinds to group 6 at 10.5
                    // s.
                    for (int i = 6; i < 8; i++)
                    {
                        List<MSNote> ms = Notes[i];
                        foreach (MSNote m in ms)
                        {
                            if (m.CurrentStatus != MSNote.eNoteStatus.FAIL && m.CurrentStatus != MSNote.eNoteStatus.NORMAL)
                            {
                                isNote = true;
                                break;
                            }
                        }
                    }

                    tutorialScript.gameObject.SetActive(true);
                    if (isNote == false)
                    {
                        // 노트가 다 끝났음 // 시도하지 못했음 RETRY!
                        tutorialIndex = 7;
                        tutorialScript.SetScriptIndex(15);
                        RetryScript(6, 8, 10.5f);
                    }
                    else
                    {
                        tutorialScript.SetScriptIndex(9);
                    }

                    tutorialScript.EventFinished("next_script");
                }));
                break;

            case 9: // #10 EVENT (곡 연주: 노트가 보이기 시작 이후 7.5초)
                tutorialIndex = 10;
                curSoundStatus = MSSound.SoundStatus.PLAY;
                tutorialScript.gameObject.SetActive(false);
                StartCoroutine(dTimer.Start(7.5f, false, (repeatCount, runTimer) =>
                {
                    curSoundStatus = MSSound.SoundStatus.PAUSE;
                    tutorialIndex = 11;
                    bool isNote = false;
                    // Only group 12 counts after 7.5 s, and it needs a note in SUCCESS; a failure
                    // rewinds to group 8 at 16 s.
                    List<MSNote> ms = Notes[12];
                    foreach (MSNote m in ms)
                    {
                        if (m.CurrentStatus == MSNote.eNoteStatus.SUCCESS)
                        {
                            isNote = true;
                            break;
                        }
                    }

                    tutorialScript.gameObject.SetActive(true);
                    if (isNote == false)
                    {
                        // 노트가 다 끝났음 // 시도하지 못했음 RETRY!
                        tutorialIndex = 9;
                        tutorialScript.SetScriptIndex(15);
                        RetryScript(8, 13, 16f);
                    }
                    else
                    {
                        tutorialScript.SetScriptIndex(11);
                    }

                    tutorialScript.EventFinished("next_script");
                }));
                break;

            case 11: // #12 대화 쿨정산과 게이지줄기
                // The last window plays for 5 s with the life hint on screen and no pass check,
                // then hands control back to the script at index 13.
                tutorialIndex = 12;
                curSoundStatus = MSSound.SoundStatus.PLAY;
                tutorialScript.gameObject.SetActive(false);

                //라이프 게이지 튜토리얼
                RunScript("effect_life");

                PRCardSkillManager.Instance.RollTheGod();

                StartCoroutine(dTimer.Start(5f, false, (repeatCount, runTimer) =>
                {
                    curSoundStatus = MSSound.SoundStatus.PAUSE;
                    tutorialIndex = 13;
                    tutorialScript.gameObject.SetActive(true);
                    tutorialScript.EventFinished("next_script");
                }));
                break;
        }
    }

    /// <summary>
    /// Handles named events from the tutorial script: effect_life shows a ring on the life gauge
    /// for 5 s, effect_prism switches to the prism rail, retry replays the current window through
    /// NextScript, and end_game leaves the game.
    /// </summary>
    public void RunScript(string _event)
    {
        dLog.Debug("GameScript Event : " + _event);
        if (_event == "effect_life") // #13
        {
            // The ring is found by its path under CanvasFront, so that hierarchy must exist in the
            // scene.
            GameObject goUseRing = Resources.Load<GameObject>("Tutorial/Rings");
            GameObject useRing = Instantiate(goUseRing, Vector3.zero, Quaternion.identity) as GameObject;
            GameObject lifePaintPanel = GameObject.Find("CanvasFront/LifePanel/Life G/Life");

            // The local position is set before SetParent with worldPositionStays false, so (200,
            // 15, 0) ends up relative to the life panel.
            useRing.transform.localPosition = new Vector3(200f, 15f, 0f);
            useRing.transform.SetParent(lifePaintPanel.transform, false);
            useRing.GetComponent<ParticleRenderer>().material.renderQueue += 50;
            useRing.GetComponent<ParticleRenderer>().sortingLayerName = "UI";
            // Layer 5 is Unity's built-in UI layer; together with the raised render queue and the
            // UI sorting layer it draws the ring above the interface.
            useRing.layer = 5;
            useRing.name = "tutorial_ring";

            ParticleEmitter ptEmitter = useRing.GetComponent<ParticleEmitter>();
            ptEmitter.minSize = 0.5f;
            ptEmitter.maxSize = 1.5f;


            // Play is paused while the hint is shown, and the ring destroys itself after 5 s.
            curSoundStatus = MSSound.SoundStatus.PAUSE;

            StartCoroutine(dTimer.Start(5f, false, (repeatCount, runTimer) =>
            {
                Destroy(useRing);
            }));
        }
        else if (_event == "effect_prism") // #14
        {
            railSwap.IsPrism = true;
            isPrismLiveEnter = true;
        }
        else if (_event == "retry")
        {
            // The index was set back to the odd state of the failed window, so NextScript replays
            // that window.
            NextScript();
        }
        else if (_event == "end_game")
        {
            // Restores normal script mode and ends as a failure, then clears the result view flag
            // GameEnd set, since the tutorial has no result screen.
            PRScriptLayout.IsNormal = true;
            onExit();
            PRApplication.IsResultView = false;
        }
    }

    /// <summary>
    /// Rewinds play to a note group for a tutorial retry. Example: RetryScript(4, 6, 5.5f) sets
    /// duration to 5.5, moves cnt and both scan cursors to 4, keeps the first 4 entries of _noteObj
    /// and sets lastGenerateNoteIdx to 3, so AddNote spawns group 4 and onward again. endNote is
    /// not read.
    /// </summary>
    void RetryScript(int startNote, int endNote, float dur)
    {
        dLog.Debug("retry script");
        duration = dur;
        cnt = startNote;
        lastCheckedNote = startNote;
        lastCheckedLastNote = startNote;
        foreach (Transform tr in NoteContainer.transform)
        {
            // Every spawned note object is destroyed, including objects of groups before
            // startNote.
            Destroy(tr.gameObject);
        }
        if (_noteObj.Count > startNote)
        {
            // Keeping exactly startNote entries preserves the match between _noteObj indexes and
            // group indexes for the groups AddNote appends again.
            _noteObj.RemoveRange(startNote, _noteObj.Count - startNote);
        }
        lastGenerateNoteIdx = _noteObj.Count - 1;

        // The store data reloads its note data after the rewind.
        msGameValueStoreData.LoadNote();
    }

    /// <summary>
    /// Turns on the unit set effect when a set name is present and the jump being entered matches
    /// setEffJmpCnt; for example setEffJmpCnt 2 turns it on when stage 3 is entered. This class
    /// never turns it off again.
    /// </summary>
    private void ChackingUnitEffectOn()
    {
        if (setUnitName != string.Empty)
        {
            if (this.setEffJmpCnt == (this.curStage - 1))
            {
                this.isSetEffectActive = true;
            }
        }
    }






    /// <summary>
    /// Releases references held by this component, clears the singleton so Instance looks up the
    /// component of the next scene, asks the engine to unload unused assets and forces a full
    /// garbage collection.
    /// </summary>
    void OnDestroy()
    {
        dLog.Debug("Destroy");
        Resources.UnloadUnusedAssets();

        ScoreJumpGaugeEffPanel = null;
        ScoreJumpGaugeEff = null;
        JumpTextEff = null;

        pauseDialog = null;
        NoteContainer = null;
        _notes = null;
        _noteObj = null;

        msGameValueStoreData = null;

        if (TouchSound != null)
        {
            for (int i = 0; i < TouchSound.Length; i++)
            {
                TouchSound[i] = null;
            }
            TouchSound = null;
        }

        touchPath = null;

        Unit = null;
        card = null;
        frCard = null;



        for (int i = 0; i < longTouchFrameEffAniMeshRenderer.Length; i++)
        {
            longTouchFrameEffAniMeshRenderer[i] = null;
        }

        if (_longTouchTexture != null)
        {
            for (int i = 0; i < _longTouchTexture.Length; i++)
            {
                _longTouchTexture[i] = null;
            }
            _longTouchTexture = null;
        }

        if (jumpEffect != null)
        {
            for (int i = 0; i < jumpEffect.Length; i++)
            {
                jumpEffect[i] = null;
            }
            jumpEffect = null;
        }

        railNormal = null;
        railPrism = null;

        for (int i = 0; i < coolSkillEff.Length; i++)
        {
            coolSkillEff[i] = null;
        }
        for (int i = 0; i < ethnicSkillEff.Length; i++)
        {
            ethnicSkillEff[i] = null;
        }
        for (int i = 0; i < femininSkillEff.Length; i++)
        {
            femininSkillEff[i] = null;
        }
        for (int i = 0; i < lovelySkillEff.Length; i++)
        {
            lovelySkillEff[i] = null;
        }
        for (int i = 0; i < popSkillEff.Length; i++)
        {
            popSkillEff[i] = null;
        }
        for (int i = 0; i < sexySkillEff.Length; i++)
        {
            sexySkillEff[i] = null;
        }
        for (int i = 0; i < starSkillEff.Length; i++)
        {
            starSkillEff[i] = null;
        }



        cutScene = null;
        MySkillEffRegistered = null;
        FrSkillEffRegistered = null;
        mySkillEffect = null;
        frSkillEffect = null;

        skillFrontRight = null;
        skillFrontLeft = null;
        skillBackRight = null;
        skillBackLeft = null;
        bigSkillLightRight = null;
        smallSkillLightRight = null;
        bigSkillLightLeft = null;
        smallSkillLightLeft = null;



        cutSceneHeroineLeft = null;
        cutSceneSkillTextBGLeft = null;
        cutSceneSkillTitleTextLeft = null;
        cutSceneSkillDescTextLeft = null;
        cutSceneHeroineRight = null;
        cutSceneSkillTextBGRight = null;
        cutSceneSkillTitleTextRight = null;
        cutSceneSkillDescTextRight = null;



        for (int i = 0; i < TextureTR.Length; i++)
        {
            TextureTR[i] = null;
        }

        for (int i = 0; i < TextureTL.Length; i++)
        {
            TextureTL[i] = null;
        }
        for (int i = 0; i < TextureLB.Length; i++)
        {
            TextureLB[i] = null;
        }
        for (int i = 0; i < TextureRB.Length; i++)
        {
            TextureRB[i] = null;
        }
        for (int i = 0; i < TextureMID.Length; i++)
        {
            TextureMID[i] = null;
        }
        for (int i = 0; i < TextureEnd.Length; i++)
        {
            TextureEnd[i] = null;
        }

        for (int i = 0; i < TextureStartNote.Length; i++)
        {
            TextureStartNote[i] = null;
        }

        for (int i = 0; i < NotePrefabs.Length; i++)
        {
            NotePrefabs[i] = null;
        }

        gameSuccessEffectGroup = null;
        gameSuccessParticle = null;

        gameAllComboEffectGroup = null;
        gameAllComboParticle = null;

        gameFailedEffectGroup = null;

        // Resetting the cached instance stops Instance from returning this destroyed component.
        instance = null;
        System.GC.Collect();
    }

    /// <summary>
    /// Going to the background always pauses. On return play resumes automatically only in a
    /// tutorial: in tutorial 2 only during the play windows 2, 6, 8 and 10, in any other tutorial
    /// always. A normal game stays paused with the pause dialog open until the player resumes.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        isPaused = pauseStatus;
        if (isPaused)
        {
            onPause();
        }
        else
        {
            if (tutorialStep != -1)
            {
                if (tutorialStep == 2)
                {
                    if (tutorialIndex == 2
                        || tutorialIndex == 6
                        || tutorialIndex == 8
                        || tutorialIndex == 10)
                    {
                        onResume();
                    }
                }
                else
                {
                    onResume();
                }
            }
        }
    }
}
