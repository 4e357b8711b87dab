/*
 * Holds the state of one play of a track: the notes parsed from the track's binary note asset, the
 * judgement counters, life, score and combo, and the friend and deck unit chosen for the play.
 * LoadNote finds the note asset in Resources or the asset bundle, checks its BOOMSHAKE identifier,
 * reads a fixed header and then one record per note, and expands each record into a list of
 * MSNote. Counters and life are plain properties updated from outside. StageStatusStep and maxJump
 * derive the stage step from Score and TargetScoreOne. JudgeCount holds perfect, great and good
 * tallies in seven slots under a name.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/**
 * 判定回数管理クラス
 */
public class JudgeCount
{
	public string name;
	/// <summary>
	/// Each array has seven slots, all starting at zero.
	/// </summary>
	public int[]  perfectCnt;	// パーフェクト
	public int[]  greatCnt;		// グレート
	public int[]  goodCnt;		// グッド

	public JudgeCount(string pName)
	{
		name = pName;
		perfectCnt = new int[7];
		greatCnt = new int[7];
		goodCnt = new int[7];

		for(int i = 0; i < 7; i++)
		{
			perfectCnt [i] = 0;
			greatCnt [i] = 0;
			goodCnt [i] = 0;
		}
	}
}

public class MSStoreData
{
	private string _playuid = string.Empty;

	public string PlayUID
	{
		get { return _playuid; }
		set 
		{
			// A second assignment only logs a warning and still replaces the value; the warning
			// marks the reuse of an instance for another play.
			if(_playuid.Length != 0)
			{
				dLog.Warning("MSStoreData is not re-use");
			}
			_playuid = value;
		}
	}



	//[PROPERTY] note에 대한 부분
	private List<List<MSNote>> _note;

    //[PROPERTY] noteType (HALF_AUTO or FULL_AUTO
    private int _noteType = default(int);

    //[HEADER][PROPERTY] note 파일의 버전코드
    private int _version = default(int);

    //[HEADER][PROPERTY] note 파일의 릴리즈코드
    private int _release = default(int);

    //[HEADER][PROPERTY] note가 유지되는 총 시간(초)
    private float _totalSec = default(float);

    //[HEADER][PROPERTY] note 개수
    private int _totalCount = default(int);

    //[HEADER][PROPERTY] note 난이도
    private int _difficulty = default(int);

    /// <summary>
    /// Added, in seconds, to every time that LoadNote reads, together with AdjustmentSyncValue. For
    /// example, a raw 1.0 with no adjustment becomes 1.0872.
    /// </summary>
    public readonly float NoteSync = 0.0872f;

    /// <summary>
    /// noteType get
    /// </summary>
    public int NoteType
    {
        get { return _noteType; }
    }

    /// <summary>
    /// note 버전코드 get
    /// </summary>
    public int Version
    {
        get { return _version; }
    }


    /// <summary>
    /// note 릴리즈코드 get
    /// </summary>
    public int Release
    {
        get { return _release; }
    }


    /// <summary>
    /// note가 유지되는 총 시간(초) get
    /// </summary>
    public float TotalSec
    {
        get { return _totalSec; }
    }


    /// <summary>
    /// note 난이도 get
    /// </summary>
    public int Difficulty
    {
        get { return _difficulty; }
    }

    public List<List<MSNote>> Notes
    {
        get { return _note; }
    }

	public List<JudgeCount> JudgeCntList
	{
		get { return _judgeCntList; }
	}

    /// <summary>
    /// LoadNote reads this offset, so it must be set before loading for the notes to include it.
    /// </summary>
    public float AdjustmentSyncValue
    {
        get { return _adjSync; }
        set { _adjSync = value; }
    }

    public PRTrack Track { get { return _track; } }
    public PRFriend       Friend { get { return _play_friend; } set { _play_friend = value; } }
    public Newtonsoft.Json.Linq.JObject FriendJSon { get { return _play_friend_json; } set { _play_friend_json = value; } }
    public PRDeck.Unit      Unit   { get { return _play_unit; } set { _play_unit = value; } }

	public float MaxLife                   { get { return _maxLife;           } set { _maxLife 			= value;} }
	public float Life                   { get { return _life;           } set { _life 			= value;} }
	public int   CountPerfect    { get { return _cntPerfect;     } set { _cntPerfect    = value;} }
	public int   CountGreat      { get { return _cntGreat;       } set { _cntGreat      = value;} }
	public int   CountGood       { get { return _cntGood;        } set { _cntGood       = value;} }
	public int   CountMiss       { get { return _cntMiss;        } set { _cntMiss       = value;} }
	public int   Score                  { get { return _score;             } set { _score 				= value;} }
	public int   CntCombo    { get { return _cntCombo;        } set { _cntCombo       = value;} }
	public int   MaxCombo    { get { return _maxCombo;        } set { _maxCombo       = value;} }
	/// <summary>
	/// The score needed per stage step. It starts at zero, so it must be set before StageStatusStep
	/// or maxJump runs.
	/// </summary>
	public float TargetScoreOne                  { get { return _tagetScorePerOneStage;             } set { _tagetScorePerOneStage				= value;} }
	public float LifeMinusVal{ get { return _lifeMinusVal; }}

	//[Skill] SkillActiveCount
	public int     SkillActiveCount    { get { return _skillActiveCount;        } set { _skillActiveCount       = value;} }

    public void SetClear(bool isClear)
    {
        _isClear = isClear;
    }

    public bool IsClear()
    {
        return _isClear;
    }
    
	//[PROPERTY] 현재 노트의 어느 단계인지 체크하기 위한 변수 초기화
	public int maxJump(){
		// Steps 0 and 1 both give 0; from step 2 up, the result is one less than the step, e.g.
		// step 3 gives 2.
		if(StageStatusStep() < 2){
			return 0;
		}else{
			return StageStatusStep() -1;
		}
	}
	
	//[PROPERTY] 현재 노트의 어느 단계인지 체크
	public int StageStatusStep(){
		// Divides the int score by the float target and truncates, e.g. 2500 / 1000 = 2.5 gives
		// step 2. The result is also cached in _stageStatusStep.
		_stageStatusStep = (int)(_score/_tagetScorePerOneStage);
	        
	    return _stageStatusStep;
	}

    /**
     * note load
     * @return						: note load 성공여부
     */
    public bool LoadNote()
    {
        // Returns false without touching _note when no track is set.
        if (_track == null)
        {
            return false;
        }

        if(null == _note)
        {
            _note = new List<List<MSNote>>();
        }
        // Clearing before the asset is looked up means a failed load leaves no notes from an
        // earlier load.
        _note.Clear();

        // Resources is tried first; the asset bundle's Tracks/ folder is searched only when that
        // finds nothing.
        TextAsset noteAsset = Resources.Load(_track.NoteName) as TextAsset;
        if(null == noteAsset)
        {
            noteAsset = dAssetBundle.FindAsset<TextAsset>("Tracks/", _track.NoteName);
        }

		if(noteAsset == null)
		{
			return false;
		}

        Stream stream = new MemoryStream(noteAsset.bytes);

        BinaryReader br = new BinaryReader(stream);

        if (null == br)
        {
            Debug.Log("note path error");
            return false;
        }

        string identifier = "BOOMSHAKE";
        // The first nine bytes must spell the identifier in UTF-8; anything else fails the load.
        string name = Encoding.UTF8.GetString(br.ReadBytes(identifier.Length));
        if (0 != identifier.CompareTo(name))
        {
            Debug.Log("identifier error - " + name);
            return false;
        }

        // Consumes one character after the identifier; the little-endian header fields follow it.
        br.Read();
        _noteType = br.ReadInt32();
        _version = br.ReadInt32();
        _release = br.ReadInt32();
        _totalSec = br.ReadSingle();
        _totalCount = br.ReadInt32();
        _difficulty = br.ReadInt32();

        string str = "";
        // Each record holds an int kind (1 means single notes), start and end floats, an int point
        // count, and then that many points. Each point is an int position and two time floats,
        // plus one float that is read and dropped. Exactly _totalCount records are read, and an
        // asset that holds fewer makes BinaryReader throw EndOfStreamException.
        for (int i = 0; i < _totalCount; ++i) 
		{
            var noteOrder = br.ReadInt32();
            int direction;
            float _startTime = br.ReadSingle() + NoteSync + _adjSync;
            float _endTime = br.ReadSingle() + NoteSync + _adjSync;
            direction = br.ReadInt32();

            var instNote = new List<MSNote>();

            MSNote lastSingle = null;
            for (int j = 0; j < direction; ++j) 
            {
                var pos = br.ReadInt32();
                var time1 = br.ReadSingle() + NoteSync + _adjSync;
                var time2 = br.ReadSingle() + NoteSync + _adjSync;
                br.ReadSingle();
                MSNote instSingle = null;
                // A single-note record yields one note per point at time1; time2 is not used.
                if(noteOrder == 1)//single
                {
                    instSingle = new MSNote(pos, time1, time1);//넣기만.....------------------------------------
                    instNote.Add(instSingle);
                }
                else
                {
                    if(j == 0)
                    {
                        instSingle = new MSNote(pos, time1, time1, MSNote.eCategory.START);//넣기만.....------------------------------------
                        instNote.Add(instSingle);
                    }
                    if(j > 0)
                    {
	                    // lastSingle is the previous point's MID. A step right by one lane adds TR
	                    // at the old lane and LB at the new one, and a step left adds TL and RB. A
	                    // repeated lane, or a jump between lanes 1 and 3, adds no turn.
	                    if(lastSingle.Position == 1 && pos == 2 || lastSingle.Position == 2 && pos == 3)
	                    {
	                        MSNote turn = new MSNote(lastSingle.Position, time1, time1, MSNote.eCategory.TR);//넣기만.....------------------------------------
	                        instNote.Add(turn);
	                        
	                        MSNote bracket = new MSNote(pos, time1, time1, MSNote.eCategory.LB);//넣기만.....------------------------------------
	                        instNote.Add(bracket);
	                    }
	                    else if(lastSingle.Position == 3 && pos == 2 || lastSingle.Position == 2 && pos == 1)
	                    {
	                        MSNote turn = new MSNote(lastSingle.Position, time1, time1, MSNote.eCategory.TL);//넣기만.....------------------------------------
	                        instNote.Add(turn);
	                        
	                        MSNote bracket = new MSNote(pos, time1, time1, MSNote.eCategory.RB);//넣기만.....------------------------------------
	                        instNote.Add(bracket);
	                    }
                    }
                    
                    instSingle = new MSNote(pos, time1, time2, MSNote.eCategory.MID);//넣기만.....------------------------------------
                    lastSingle = instSingle;
                    instNote.Add(instSingle);
                    
                    if(j == direction - 1)
                    {
                        instSingle = new MSNote(pos, time2, time2, MSNote.eCategory.END);//넣기만.....------------------------------------
                        instNote.Add(instSingle);
                    }
                }
                
                if(j < 1)
                { 
                    str += "[" + i + "] note type : 1, startTime : " + _startTime + ", endTime : " + _endTime + ", count : " + direction + "\n";
                }
                str += "\t[" + j + "] startTime : " + time1 + ", _endTime : " + time2 + ", position : " + pos + "\n";
            }
            // Each record becomes one inner list, so Notes has one entry per record, in file
            // order.
            _note.Add(instNote);
        }

        return true;
    }

	/**
	 * オーディオnote load
	 * @return						: オーディオnote load 成功の有無
	 */
	public bool LoadAudio()
	{
        if (_track == null)
        {
            return false;
        }

        // Succeeds whenever a track is set; the clip reference is kept in _audio.
        _audio = _track.AudioClip;
        return true;
	}

	/**
	 * jacket texture load
	 * @return						: texture load 成功の有無
	 */
	public bool LoadTexture()
	{
        // Only checks that a track is set; no texture is loaded here.
        if (_track == null)
        {
            return false;
        }

		return true;
	}



	private List<JudgeCount> _judgeCntList;

    private float _adjSync;				// 音源ファイルとの同期を合わせるためのオフセット

    private PRFriend                 _play_friend;
    private Newtonsoft.Json.Linq.JObject   _play_friend_json;
    private PRDeck.Unit              _play_unit;

    private AudioClip _audio;

    private PRTrack _track;			// 楽曲情報

	//[PROPERTY] game play data
	private int _cntCombo;			// 현재 콤보 수
	private int _maxCombo;			// max 콤보 수
	private float _life;			// 피로도
	private int _cntPerfect;		// perfect 횟수
	private int _cntGreat;			// great 횟수
	private int _cntGood;			// good 횟수
	private int _cntMiss;			// miss 횟수
	private float _maxLife;			// 筋斗度MAX(10 default, + item effect up)
	private float _lifeMinusVal;	// 감소 组(0 ~ 1)
	private int _score;				// 스코어
	private float _tagetScorePerOneStage;		// 1 step target문턱
	
	private int _stageStatusStep;	// 현재상태의 step - 해금여부
	
	private int _skillActiveCount;// skill checker

	//[PROPERTY] game finish checker 추가 2013-10-11
	private bool _isClear;

    /// <summary>
    /// Life starts full at the account's current Life, counters start at zero and the life decrease
    /// at 1.0. TargetScoreOne and AdjustmentSyncValue stay 0 until set.
    /// </summary>
    public MSStoreData(PRTrack track)
	{
		_cntCombo = 0;
		_maxCombo = 0;

        _maxLife = PRAccount.Instance.Life;
		_life = _maxLife;

		_cntPerfect = 0;
		_cntGreat = 0;
		_cntGood = 0;
        _cntMiss = 0;

		_lifeMinusVal = 1.0f; // 기본값 1.0f로 셋팅 

		_judgeCntList = new List<JudgeCount>();

		_skillActiveCount = 0;
		
        _track = track;
	}
}
