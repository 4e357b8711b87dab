/*
 * One playable track. Init copies fixed fields from server JSON into an MSConstTrack and keeps
 * that JSON for asset names and unlock rules. SetValue applies clear and paid flags, and IsLock
 * evaluates the unlock rules by group. _isLock is linked to a per-UID new-stage PlayerPrefs flag:
 * Init derives _isLock from the flag, and IsLock sets the flag the first time a locked track meets
 * its conditions. IsNew and MSCatalog.HasNewTrack then read that flag.
 */
using UnityEngine;
using System;
using Newtonsoft.Json.Linq;

public class MSTrack 
{
	protected MSConstTrack _constData = new MSConstTrack();
	
	protected bool _isClear = false;
	protected bool _isPaid = false;

	protected bool _isLock = true;
	
	public MSTrack()
	{

	}
	
	public string 				Name
	{
		get { return _constData != null ? _constData.Name : "TRACK NAME"; }
	}
	
	public string 				UID
	{
		get { return _constData != null ? _constData.UID : "TRACK UID"; }
	}
	
	public string 				CoverURL
	{
		get { return _constData != null ? _constData.ImageURL : "TRACK URL"; }
	}

	public int					Order
	{
		get { return _constData != null ? _constData.Order : 0; }
	}
	
	public MS.Difficulty		Difficulty
	{
		get { return _constData != null ? _constData.Difficulty : MS.Difficulty.EASY; }
	}
	
	public int					Stamina
	{
		get { return _constData != null ? _constData.Stamina : 0; }
	}
	
	public MS.CatalogGroup Group
	{
		get { return _constData != null ? _constData.Group : MS.CatalogGroup.PAID; }
	}

	public AudioClip			AudioClip
	{
		// Each access repeats the JSON read of the mp3 name and the FindAsset call under Tracks/.
		get { return _constData != null ? dAssetBundle.FindAsset<AudioClip>( "Tracks/", _constData.JSON["asset"]["mp3"].Value<string>() ) : null; }
	}
	
	public string				NoteName
	{
		get { return _constData != null ? _constData.JSON["asset"]["note"].Value<string>() : "NO_NOTE"; }
	}

	public string				AssetBackground
	{
		get { return _constData != null ? _constData.JSON["asset"]["background_img"].Value<string>() : null; }
	}
	
		//초기화
	public virtual void Init( JObject json )
	{
		// Every key is optional, and an absent key leaves the current value. data is reused for
		// the nested cover lookup inside asset.
		JToken data;
		if( json.TryGetValue( "songid", out data ) )
		{
			_constData.UID = data.Value<string>();
		}
		if( json.TryGetValue( "name", out data ) )
		{
			_constData.Name = data.Value<string>();
		}
		if( json.TryGetValue( "stamina", out data ) )
		{
			_constData.Stamina = data.Value<int>();
		}
		if( json.TryGetValue( "songtype", out data ) )
		{
			_constData.Group = MS.GetCatalogGroup( data.Value<string>() );
		}
		if( json.TryGetValue( "difficulty", out data ) )
		{
			_constData.Difficulty = MS.GetDifficulty( data.Value<string>() );
		}
		if( json.TryGetValue( "asset", out data ) )
		{
			if( data.Value<JObject>().TryGetValue( "cover", out data ) )
			{
				_constData.ImageURL = data.Value<string>();
			}
		}
		if( json.TryGetValue( "order", out data ) )
		{
			_constData.Order = data.Value<int>();
		}
	
		_constData.JSON = json;

		// A track starts locked unless its new-stage flag is already 1, which an earlier IsLock
		// call sets when the track becomes available.
		_isLock = (PlayerPrefs.GetInt( MS.PREF_NEWSTAGE + UID, 0 ) == 0);
	}

	public virtual void Init( MSTrack track )
	{
		// Shares the fixed data by reference but copies the three state flags.
		_constData = track._constData;
		_isClear = track._isClear;
		_isPaid = track._isPaid;
		_isLock = track._isLock;
	}
	
	public virtual void SetValue( JObject json )
	{
		JToken data;
		if( json.TryGetValue( "isClear", out data ) )
		{
			_isClear = data.Value<bool>();
		}
		if( json.TryGetValue( "isPaid", out data ) )
		{
			_isPaid = data.Value<bool>();
		}
	}
	
	//조건을 변수로 받음.
	public virtual bool IsLock( ref JObject condition )
	{
		// This local is true when the unlock conditions are met; the method returns its negation,
		// so a result of true means still locked.
		bool isLock = false;
		
		// The unlock object goes back through the ref parameter, so a caller can show the rank or
		// prerequisite.
		condition = _constData.JSON["unlock"].Value<JObject>();
	
		switch( _constData.Group )
		{
		case MS.CatalogGroup.NORMAL:
			// Example: an account Level of 5 against a rank of 3 meets the rule. A named
			// prerequisite track must then also be cleared, and a songid that matches no track is
			// ignored.
			isLock = (MSAccount.Instance.Level >= condition["rank"].Value<int>());
			if( condition["songid"].Type == JTokenType.String )
			{
				MSTrack track = MSCatalog.Instance.GetTrack( condition["songid"].Value<string>() );
				if( track != null )
				{
					isLock = isLock && track.IsClear();
				}
			}
			break;
		case MS.CatalogGroup.PAID:
			// A paid track meets the rule only once bought, followed by the same prerequisite
			// check.
			isLock = _isPaid;
			if( condition["songid"].Type == JTokenType.String )
			{
				MSTrack track = MSCatalog.Instance.GetTrack( condition["songid"].Value<string>() );
				if( track != null )
				{
					isLock = isLock && track.IsClear();
				}
			}
			break;
		case MS.CatalogGroup.DAILY:
			{
				isLock = true;
				int type = _constData.JSON["daily_type"].Value<int>();
				
				// Server time in Unix seconds, shifted by MS.KST, becomes a weekday. DayOfWeek
				// counts Sunday as 0 through Saturday as 6, so a daily_type of 1 matches Monday.
				DateTime date = new DateTime(1970,1,1,0,0,0,DateTimeKind.Utc).AddSeconds( MSAccount.Instance.RealTime + MS.KST );
				if( type == (int)date.DayOfWeek )
				{
					JToken data = _constData.JSON["daily_special"];
					if( data.Type == JTokenType.Boolean && data.Value<bool>() )
					{
						long startTS = _constData.JSON["startTS"].Value<long>();
						long endTS = _constData.JSON["endTS"].Value<long>();
						long nowTS = MSAccount.Instance.RealTime;
						
						// The bounds are strict: when nowTS equals startTS or endTS, the rule is
						// not met.
						isLock = (startTS < nowTS && nowTS < endTS);
						if( condition["songid"].Type == JTokenType.String )
						{
							MSTrack track = MSCatalog.Instance.GetTrack( condition["songid"].Value<string>() );
							if( track != null )
							{
								isLock = isLock && track.IsClear();
							}
						}
					}
					else
					{
						if( condition["songid"].Type == JTokenType.String )
						{
							MSTrack track = MSCatalog.Instance.GetTrack( condition["songid"].Value<string>() );
							if( track != null )
							{
								isLock = isLock && track.IsClear();
							}
						}
					}
				}
				else
				{
					// On any other weekday the rule is not met, so the track reports locked.
					isLock = false;
				}
			}
			break;
		case MS.CatalogGroup.EVENT:
			isLock = true;
			if( condition["songid"].Type == JTokenType.String )
			{
				MSTrack track = MSCatalog.Instance.GetTrack( condition["songid"].Value<string>() );
				if( track != null )
				{
					isLock = isLock && track.IsClear();
				}
			}
			break;
		}
		
		// Marks the track new only on the change from locked to available; later calls find
		// _isLock false and leave the flag alone.
		if( _isLock && isLock )
		{
			PlayerPrefs.SetInt( MS.PREF_NEWSTAGE + UID, 1 );
		}
		_isLock = !isLock;
		
		return !isLock;
	}

	public virtual bool IsLock()
	{
		JObject condition = null;
		return IsLock( ref condition );
	}

	public virtual bool IsHidden()
	{
		//daily 특정 시간대에만 재생 가능
		MS.CatalogGroup group = _constData.Group;
		// Mirrors the DAILY branch of IsLock: the track is hidden on other weekdays, and on its
		// own weekday it is hidden outside the start-to-end window when daily_special is true.
		// Other groups are never hidden.
		if( group == MS.CatalogGroup.DAILY )
		{
			int type = _constData.JSON["daily_type"].Value<int>();
			
			DateTime date = new DateTime(1970,1,1,0,0,0,DateTimeKind.Utc).AddSeconds( MSAccount.Instance.RealTime + MS.KST );
			if( type == (int)date.DayOfWeek )
			{
				JToken data = _constData.JSON["daily_special"];
				if( data.Type == JTokenType.Boolean && data.Value<bool>() )
				{
					long startTS = _constData.JSON["startTS"].Value<long>();
					long endTS = _constData.JSON["endTS"].Value<long>();
					long nowTS = MSAccount.Instance.RealTime;
					
					return !(startTS < nowTS && nowTS < endTS);
				}
				else
				{
					return false;
				}
			}
			else
			{
				return true;
			}
		}
		return false;
	}
	
	//new 표시
	public virtual bool IsNew()
	{
		// IsLock is evaluated first and may itself set the flag read here.
		return (!IsLock() && (PlayerPrefs.GetInt( MS.PREF_NEWSTAGE + UID, 0 ) == 1));
	}
	
	public virtual bool IsClear()
	{
		return _isClear;
	}
	
	public virtual bool IsPaid()
	{
		return _isPaid;
	}
}
