/*
 * Lazily created singleton. Awake sets the main camera's field of view from the screen aspect and
 * indexes every prefab under Resources/Prefab by name; GetLayout later looks prefabs up in that
 * index.
 */
using UnityEngine;
using System.Collections.Generic;

public class dApplication
{
	protected static dApplication instance = null;
	public static dApplication Instance
	{
		get
		{
			if( instance == null )
			{	instance = new dApplication(); }
			
			return instance;
		}
	}
	
	/// <summary>
	/// Only drops the static reference; the next Instance is a fresh object with no prefab index
	/// until Awake runs again.
	/// </summary>
	public void Destroy(){ instance = null; }
	
	
	Dictionary<string,GameObject>	_views;

	public virtual void Awake()
	{
		dLog.Debug("dApplication Awake");

		float ratio = ( 2f / 3f );
		// FOV = 40 / aspect: 640x960 (aspect 2/3) gives 60, and 1080x1920 (0.5625) gives about
		// 71.1, widening the view on narrower screens.
		Camera.main.fieldOfView = 60f * ratio / ( (float)Camera.main.pixelWidth / Camera.main.pixelHeight );
		
		if( _views == null )
		{
			_views = new Dictionary<string,GameObject>();
			GameObject[] objs = Resources.LoadAll<GameObject>("Prefab");
			
			foreach( GameObject obj in objs )
			{
				// For duplicate prefab names the first one is kept; each later one is logged and
				// skipped.
				try{ _views.Add( obj.name, obj ); }
				catch(System.Exception e ){ dLog.Warning(obj.name); Debug.LogException(e); }
			}
		}
		
		SA_Singleton<ImmersiveMode>.instance.EnableImmersiveMode();
	}
	
	public virtual GameObject GetLayout(string name)
	{
		try
		{ 
			dLog.Debug( name );
			// An unknown name, or a call before Awake, throws inside the try and returns null.
			return _views[name];
		}
		catch (System.Exception e)
		{
			Debug.LogException(e);
			return null;
		}
	}

	public virtual void OnStart() {}
	public virtual void OnStop() {}
	public virtual void OnDestroy() {}
}
