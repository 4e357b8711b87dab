/*
 * Holds one note's lane position, timing and touch state. The constructors fix its type and
 * category and compute Duration once. The properties let callers track touch progress and
 * judgement status during play.
 */
using UnityEngine;

public class MSNote
{
	public enum eCategory
	{
		START = 0,
		MID,
		END,
		TR,
		TL,
		LB,
		RB
	}
	public enum eNoteStatus
	{
		NORMAL,
		TOUCHING,
		TOUCHED,
		SUCCESS,
		FAIL
	}

	public enum skillAniStatus
	{
		NORMAL = 0,
		BOOST,
		HEAL,
		CHANGE
	}

	private int _type;
	private int _position;
	private float _startTime;
	private float _endTime;
	private float _duration;
	private int _checkedIdx;
	private float _lastCheckedTime;
	private bool _isBrandTypeSet;
	private PR.Brand _noteBrand;
	private int _curTouch;
	private eNoteStatus _noteStatus;
	private eCategory _category;
	private skillAniStatus _skillAniStatus;

	/// <summary>
	/// Sets only type, position and times. TouchingIndex is left at 0 rather than -1, and category
	/// takes START, the enum's zero value.
	/// </summary>
	public MSNote(int type, int position, float startTime, float endTime)
	{
		_type = type;
		_startTime = startTime;
		_endTime = endTime;
		_duration = endTime - startTime;
		_position = position;
	}

	/// <summary>
	/// Builds a type 1 note, always category START, with TouchingIndex starting at -1. Duration is
	/// endTime minus startTime, so 1.5 to 3.0 gives 1.5.
	/// </summary>
	public MSNote(int position, float startTime, float endTime)
	{
		_type = 1;
		_startTime = startTime;
		_endTime = endTime;
		_duration = endTime - startTime;
		_position = position;
		_checkedIdx = -1;
		_lastCheckedTime = 0;
		_category = eCategory.START;
		_isBrandTypeSet = false;
		_skillAniStatus = skillAniStatus.NORMAL;
	}

	/// <summary>
	/// Builds a type 2 note with a caller-chosen category. IsAttributTypeSet keeps its default of
	/// false.
	/// </summary>
	public MSNote(int position, float startTime, float endTime, eCategory category)
	{
		_type = 2;
		_startTime = startTime;
		_endTime = endTime;
		_duration = endTime - startTime;
		_position = position;
		_checkedIdx = -1;
		_lastCheckedTime = 0;
		_category = category;
		_skillAniStatus = skillAniStatus.NORMAL;
	}

	public int Type
	{
		get { return _type; }
	}

	public int Position
	{
		get { return _position; }
	}

	public float StartTime
	{
		get { return _startTime; }
	}

	public float EndTime
	{
		get { return _endTime; }
	}

	/// <summary>
	/// Writes go to the same field StartTime reads, but Duration is not recomputed.
	/// </summary>
	public float GUI_StartTime
	{
		get { return _startTime; }
		set { _startTime = value; }
	}

	public float GUI_EndTime
	{
		get { return _endTime; }
		set { _endTime = value; }
	}

	public float Duration
	{
		get { return _duration; }
	}

	public eCategory CurrentCategory
	{
		get { return _category; }
	}

	public int TouchPoint
	{
		get { return _curTouch; }
		set { _curTouch = value; }
	}

	public eNoteStatus CurrentStatus
	{
		get { return _noteStatus; }
		set { _noteStatus = value; }
	}

	public int TouchingIndex
	{
		get { return _checkedIdx; }
		set { _checkedIdx = value; }
	}

	public float LastCheckedTime
	{
		get { return _lastCheckedTime; }
		set { _lastCheckedTime = value; }
	}

    public bool IsAttributTypeSet {
        get { return _isBrandTypeSet; }
        set { _isBrandTypeSet = value; }
    }
	
	public PR.Brand NoteBrand
	{
		get { return _noteBrand; }
		set { _noteBrand = value; }
	}

	public skillAniStatus SkillAniStatus
	{
		get { return _skillAniStatus; }
		set { _skillAniStatus = value; }
	}

	/// <summary>
	/// None of these three setters updates the others. setDuration is the only way to change
	/// Duration after construction.
	/// </summary>
	public void setEndTime(float endTime)
	{
		_endTime = endTime;
	}

	public void setStartTime(float startTime)
	{
		_startTime = startTime;
	}

	public void setDuration(float duration)
	{
		_duration = duration;
	}
}
