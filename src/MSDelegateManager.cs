/*
 * Keeps refresh callbacks in a two-level map. The outer key is an owner, such as the catalog or
 * deck singleton, and the inner key is the Unity object that registered. Add creates the inner map
 * on first use and overwrites any earlier callback for the same object. Remove ignores unknown
 * owners or objects, and Run calls every callback under one owner.
 */
using UnityEngine;
using System.Collections.Generic;

public class MSDelegateManager
{
	#region Singleton
	
	private static MSDelegateManager _instance = null;
	public static MSDelegateManager Instance
	{
		get
		{
			if( _instance == null )
			{
				_instance = new MSDelegateManager();
			}
			return _instance;
		}
	}
	
	#endregion
	
	public MSDelegateManager()
	{
	}

	private Dictionary<object,Dictionary<Object,RefreshDataDelegate>> _refreshDataDelegate = new Dictionary<object, Dictionary<Object,RefreshDataDelegate>>();

	public delegate void RefreshDataDelegate();

	public void Add( object _location, Object _object, RefreshDataDelegate _delegate )
	{
		Dictionary<Object,RefreshDataDelegate> delegates;
		if( !_refreshDataDelegate.TryGetValue( _location, out delegates ) )
		{
			delegates = new Dictionary<Object, RefreshDataDelegate>();
			_refreshDataDelegate[_location] = delegates;
		}
		delegates[_object] = _delegate;
	}

	public void Remove( object _location, Object _object )
	{
		Dictionary<Object,RefreshDataDelegate> delegates;
		if( _refreshDataDelegate.TryGetValue( _location, out delegates ) )
		{
			delegates.Remove( _object );
		}
	}

	public void Run( object _location )
	{
		Dictionary<Object,RefreshDataDelegate> delegates;
		if( _refreshDataDelegate.TryGetValue( _location, out delegates ) )
		{
			// Callbacks must not Add or Remove under the same owner while this loop runs, because
			// changing a Dictionary during enumeration throws InvalidOperationException.
			foreach( KeyValuePair<Object,RefreshDataDelegate> each in delegates )
			{
				each.Value();
			}
		}
	}

}
