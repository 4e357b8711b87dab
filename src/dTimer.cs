/*
 * Runs as a coroutine that waits duration seconds, then calls whichever callback its constructor
 * set, passing a count that rises by one per call. With repeat it loops until Stop. Stop sets a
 * flag that is checked after each wait, so a pending call is skipped. Nothing runs until the
 * IEnumerator from Start is driven, for example by StartCoroutine.
 */
using System.Collections;
using UnityEngine;

public class dTimer
{
	public delegate void CallBackFunc( int repeatCount, dTimer runTimer );
	public delegate void CallBackFunc2( int repeatCount, dTimer runTitmer, GameObject gameobject );

	
	private bool repeat;
	private bool stop;
	private float duration;

	private int _repeatCount = 0;
	
	protected CallBackFunc _callBack;
	protected CallBackFunc2 _callBack2;
	private GameObject _gameobject = null;

	
	public dTimer( float duration, bool repeat, CallBackFunc callback)
	{
		stop = false;
		this.repeat = repeat;
		this.duration = duration;

		this._callBack = callback;
	}

	public dTimer( float duration, bool repeat, GameObject gameobject, CallBackFunc2 callback)
	{
		stop = false;
		this.repeat = repeat;
		this.duration = duration;
		
		this._gameobject = gameobject;
		this._callBack2 = callback;
	}

	public float Duration
	{
		set{ this.duration = value; }
	}
	
	public IEnumerator Start()
	{
		// Do-while means there is always one wait, even when repeat is false.
		do
		{
			// Duration is read on every pass, so setting it takes effect on the next wait.
			// Example: duration 1 with repeat gives calls near 1s with count 1 and near 2s with
			// count 2.
			yield return new WaitForSeconds( duration );
			
			// Stop called during the wait suppresses this call and then ends the loop.
			if ( _callBack != null && stop == false )
			{
				_repeatCount++;
				_callBack( _repeatCount, this );
			}

			if ( _callBack2 != null && stop == false )
			{
				_repeatCount++;
				_callBack2( _repeatCount, this, _gameobject );
			}
		}
		while ( repeat && stop == false );
	}

	public void	Stop()
	{
		stop = true;
	}

	/// <summary>
	/// Returns an enumerator that has not started. The only way to stop it is the runTimer argument
	/// passed to the callback.
	/// </summary>
	public static IEnumerator	Start( float duration, CallBackFunc callback )
	{
		return dTimer.Start( duration, false, callback );
	}
	
	public static IEnumerator	Start( float duration, bool repeat, CallBackFunc callback )
	{
		return new dTimer( duration, repeat, callback ).Start();
	}

	public bool Repeat
	{
		get { return repeat; }
	}
}
