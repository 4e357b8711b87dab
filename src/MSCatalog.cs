/*
 * Holds song tracks as MSTrack values in a Hashtable keyed by UID, reached through a lazily
 * created singleton. SetValue merges per-user progress from server JSON into tracks already in the
 * table, and GetTracks, GetTrack and HasNewTrack read from it. PlayGame posts a start request for
 * one track. Views register a refresh callback under this catalog with AddDelegate and drop it
 * with RemoveDelegate.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using System.Linq;

public class MSCatalog : MSDelegate 
{
	/// <summary>
	/// Created empty here; subclasses may fill or replace it.
	/// </summary>
	protected Hashtable _catalog = new Hashtable();

	#region Singleton
	
	protected static MSCatalog _instance = null;
	
	public static MSCatalog Instance 
	{ 
		get 
		{
			if ( _instance == null )
			{
				_instance = new MSCatalog();
			}
			
			return _instance;
		}
	}
	
	#endregion

	public MSCatalog()
	{
	}
	
	//보고 있는 object에 대한 delegate 해제.
	public void RemoveDelegate( Object _object )
	{
		MSDelegateManager.Instance.Remove( this, _object );
	}
	
	//object에 대한 delegate 등록.
	public void AddDelegate( Object _object, MSDelegateManager.RefreshDataDelegate _delegate )
	{
		// Registering the same object again replaces its earlier callback, because the manager
		// keeps one delegate per object under this catalog.
		MSDelegateManager.Instance.Add( this, _object, _delegate );
	}

	//데이터 갱신
	public virtual void RefreshData( JObject json )
	{
		// Only empties the table; the json argument is not read here.
		_catalog.Clear();
	}
	
	//데이터 설정
	public virtual void SetValue( JObject json )
	{
		JToken data;
		// userstage maps a track UID to a per-track object that goes straight to MSTrack.SetValue;
		// a key with no matching track is skipped because the Hashtable indexer returns null.
		if( json.TryGetValue( "userstage", out data ) )
		{
			if( data.Type == JTokenType.Object )
			{
				foreach( KeyValuePair<string,JToken> each in data.Value<JObject>() )
				{
					MSTrack track = _catalog[each.Key] as MSTrack;
					if( track != null )
					{
						track.SetValue( each.Value.Value<JObject>() );
					}
				}
			}
		}

		if( json.TryGetValue( "init", out data ) )
		{
			if( data.Type == JTokenType.Object )
			{
				JToken stage;
				if( data.Value<JObject>().TryGetValue( "stage", out stage ) )
				{
					if( stage.Type == JTokenType.Object )
					{
						// Each entry is a UID string. A one-key object with isClear true is built
						// so the flag goes through the same MSTrack.SetValue path as userstage.
						foreach( JToken eachCleared in stage["cleared"].Value<JArray>() )
						{
							MSTrack track = _catalog[eachCleared.Value<string>()] as MSTrack;
							if( track != null )
							{
								JObject newClear = new JObject();
								newClear["isClear"] = JToken.FromObject( true );
								track.SetValue( newClear );
							}
						}
						
						foreach( JToken eachPaid in stage["paid"].Value<JArray>() )
						{
							MSTrack track = _catalog[eachPaid.Value<string>()] as MSTrack;
							if( track != null )
							{
								JObject newPay = new JObject();
								newPay["isPaid"] = JToken.FromObject( true );
								track.SetValue( newPay );
							}
						}
					}
				}
			}
		}
	}

	//catalog 내 트랙 목록
	public virtual MSTrack[] GetTracks( MS.CatalogGroup group, MS.Difficulty difficulty )
	{
		List<MSTrack> list = new List<MSTrack>();
		foreach( DictionaryEntry each in _catalog )
		{
			MSTrack track = each.Value as MSTrack;
			if( track.Difficulty == difficulty && track.Group == group && !track.IsHidden() )
			{
				list.Add( track );
			}
		}
		
		//order 순 정렬
		list.Sort( delegate(MSTrack x, MSTrack y)
		          {
					if( x.Order > y.Order )
					{
						return 1;
					}
					if( x.Order < y.Order )
					{
						return -1;
					}
					return 0;
		});
		
		return list.ToArray();
	}
	
	public virtual MSTrack GetTrack( string uid )
	{
		// Scans linearly and compares each track's UID instead of looking up the key; returns null
		// when nothing matches.
		foreach( DictionaryEntry each in _catalog )
		{
			MSTrack track = each.Value as MSTrack;
			if( track.UID == uid )
			{
				return track;
			}
		}		
		return null;
	}
	
	//게임 시작.
	public virtual void PlayGame( MSTrack track, dHttpPost.ResponseHandler<MSStoreData> handler )
	{
		JObject req = new JObject();
		req["songid"] = track.UID;
		
		dHttpPost.Post( MS.URL( "startgame" ), req, delegate(int status, JObject json) {
			// The handler gets a fresh MSStoreData built with null, whatever the status.
			MSStoreData store = new MSStoreData( null );
			handler( status, json, store );
		});
	}
	
	public virtual bool HasNewTrack( MS.CatalogGroup group, MS.Difficulty difficulty )
	{
		foreach( DictionaryEntry each in _catalog )
		{
			MSTrack track = each.Value as MSTrack;
			// IsLock runs first, and when a locked track has just met its conditions it sets the
			// new-stage preference to 1, so the PlayerPrefs read that follows already sees that
			// write.
			if( track.Difficulty == difficulty && track.Group == group &&
			   !track.IsLock() && PlayerPrefs.GetInt( MS.PREF_NEWSTAGE + track.UID, 0 ) == 1 )
			{
				return true;
			}
		}
		return false;
	}
}
