using UnityEngine;


/// <summary>
/// Counts _endTime up from _startTime until the span reaches TargetTime, then stops adding.
/// </summary>
public class PRCardSkillTimer : MonoBehaviour 
{
	private float _startTime;
	private float _endTime;
	private float _targetTime;
	
	public PRCardSkillTimer()
	{
		this._startTime = 0.0f;
		this._endTime = 0.0f;
		this._targetTime = 0.0f;
	}
	
	/// <summary>
	/// EndTime reads and writes the counted _endTime.
	/// </summary>
	public float EndTime
	{
		set{ this._endTime = value; }
		get{ return this._endTime; }
	}
	
	public float TargetTime
	{
		set{ this._targetTime = value; }
		get{ return this._targetTime; }
	}
		

	public void resetTime()
	{
		this._startTime = 0.0f;
		this._endTime = 0.0f;
	}
	
	// Use this for initialization
	void Start () 
	{
		resetTime();
	}
	
	void FixedUpdate () 
	{
		// Adds Time.deltaTime inside FixedUpdate, so each step adds the frame delta rather than
		// the fixed step.
		if( ( this._endTime - this._startTime ) < this._targetTime )
			this._endTime += Time.deltaTime;
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}
}
