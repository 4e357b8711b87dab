using System;
using UnityEngine;
using System.Collections.Generic;


public class dActionManager : MonoBehaviour
{
	[HideInInspector] public Delegate InputAction;
	
	Dictionary<int, dAction>	_action	= new Dictionary<int, dAction>();
	bool						_isAction = false;

	void Update ()
	{
		int i = 0 ;
		int n = 0;
		
		#if UNITY_EDITOR || UNITY_STANDALONE	// Mouse Input
		// 1. Left Down
		if( Input.GetMouseButtonDown(0) )
		{
			dAction	a = null;
			if( _action.ContainsKey(0) )
			{	a = _action[0];	}
			else
			{	a = new dAction(); _action[0] = a;	}
			
			a.fingerId = 0;
			a.phase = TouchPhase.Began;
			a.position = Input.mousePosition;
			
			foreach( DelegateMessage msg in InputAction.events )
			{
				msg.parameter.SetValue(a, typeof(dAction));
			}
			
			InputAction.Exec(this);
			
			_action.Remove(0);
		}
		// 2. Left Up
		else if( Input.GetMouseButtonUp(0) )
		{
			dAction	a = null;
			if( _action.ContainsKey(0) )
			{	a = _action[0];	}
			else
			{	a = new dAction(); _action[0] = a;	}
			
			a.fingerId = 0;
			a.phase = TouchPhase.Ended;
			a.position = Input.mousePosition;
			
			foreach( DelegateMessage msg in InputAction.events )
			{
				msg.parameter.SetValue(a, typeof(dAction));
			}
			
			InputAction.Exec(this);
			
			_action.Remove(0);
		}
		#endif
		
		
		n = Input.touchCount;
		while( i < n )
		{
			TouchPhase	phase	= TouchPhase.Began;
			Vector2		pos;
			int			id;
			
			Touch touch = Input.GetTouch(i++);
			phase 	= touch.phase;
			pos		= touch.position;
			id	= touch.fingerId;

			dAction	a = null;
			if( _action.ContainsKey(id) )
			{	a = _action[id];	}
			else
			{	a = new dAction(); _action[id] = a;	}
			
			a.fingerId = id;
			a.phase = phase;
			a.position = pos;
			
			foreach( DelegateMessage msg in InputAction.events )
			{
				msg.parameter.SetValue(a, typeof(dAction));
			}
			
			InputAction.Exec(this);
		}
	}
};
