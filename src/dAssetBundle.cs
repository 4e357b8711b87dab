/*
 * Keeps a static list of loaded AssetBundles keyed by URL or file path and searches it for assets
 * by name. A key that is already present is ignored, so the first bundle stored for a URL stays
 * even if a later call passes another version. FindAsset drops everything from the first dot,
 * keeps the last path segment, then loads from the first bundle that contains that name. A
 * "parent|child" name instead searches bundles containing the parent for an object of type T named
 * child. Example: "Ui/Icons.prefab" becomes "Icons".
 */
using UnityEngine;
using System.Collections.Generic;

public class dAssetBundle
{
	/// <summary>
	/// An Internal class for caching assets...
	/// </summary>
	private class Asset
	{
		public string	url;
		public AssetBundle	bundle;
		public int		version;
	}
	
	/// <summary>
	/// Null until the first caching call, so the find and unload methods need a bundle cached
	/// first.
	/// </summary>
	private static List<Asset> _bundle = null;


	public static void CachingAssetBundle(string url, int version, WWW bundle)
	{
		if( _bundle == null )
		{
			_bundle = new List<Asset>();
		}

		// An empty URL is never cached.
		if( url.Length == 0 ){ return; }

		foreach( Asset a in _bundle )
		{
			if( a.url == url ){ return; }
		}

		Asset asset = new Asset(); // NEW ASSET
		asset.url = url;
		asset.version = version;
		asset.bundle = bundle.assetBundle;
		_bundle.Add(asset);
	}
	
	public static void CachingAssetBundle(string path)
	{
		if( _bundle == null )
		{
			_bundle = new List<Asset>();
		}

		foreach( Asset a in _bundle )
		{
			if( a.url == path ){ return; }
		}

		Asset asset = new Asset(); // NEW ASSET
		asset.url = path;
		// Bundles cached from a path keep version 0.
		asset.bundle = AssetBundle.CreateFromFile(path);
		_bundle.Add(asset);
	}
	
	
	public static T FindAsset<T>(string prefix, string name)
		where T : Object
	{
		return FindAsset<T>(name);
	}
	public static T FindAsset<T>(string name)
		where T : Object
	{
		string[] pre = name.Split('.');
		if( pre.Length > 1 ){ name = pre[0]; }

		pre = name.Split('/');
		if( pre.Length > 1 ){ name = pre[pre.Length-1]; }

		T asset = null;
		
		// SUB IS PARENT NAME / MAIN IS CHILD NAME
		string[] sl = name.Split('|');
		if( sl.Length > 1 )
		{
			foreach( Asset a in _bundle )
			{
				AssetBundle bundle = a.bundle;
				if( bundle != null && bundle.Contains(sl[0]) )
				{
					Object[] objs = bundle.LoadAll(typeof(T));
					
					// The outer loop does not stop on a match, so when several bundles hold the
					// child name, the last such bundle wins.
					foreach( T obj in objs )
					{
						if( obj.name == sl[1] )
						{ asset = obj; break; }
					}
				}
			}
		}
		else
		{
			foreach( Asset a in _bundle )
			{
				AssetBundle bundle = a.bundle;
				if( bundle != null && bundle.Contains(name) )
				{
					// Here the first bundle containing the name wins.
					asset = bundle.Load(name, typeof(T)) as T; break;
				}
			}
		}


		if( asset == null )
		{
			dLog.Warning("dAssetBundle find null. Check this Name (<color=red>"+name+"</color>)");
		}
		
		return asset;
	}
	
	public static Object FindAsset(string name)
	{
		return FindAsset<Object>(name);
	}
	
	public static void UnloadAsset( string bundle_name , bool unloadAllLoadedObjects = false )
	{
		foreach( Asset a in _bundle )
		{
			if( a.url.Contains(bundle_name) )
			{
				dLog.Debug("Unload Asset : "+bundle_name );
				a.bundle.Unload(unloadAllLoadedObjects);
				// Matches the first URL containing bundle_name as a substring; break leaves the
				// loop right after Remove, before the enumerator moves on.
				_bundle.Remove(a);
				break;
			}
		}
	}

	/// <summary>
	/// Unloads every bundle and removes the entries from the list.
	/// </summary>
	public static void UnloadAsset( bool unloadAllLoadedObjects )
	{
		foreach( Asset a in _bundle )
		{
			a.bundle.Unload(unloadAllLoadedObjects);
		}
		_bundle.Clear();
	}
}
