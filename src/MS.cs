/*
 * Holds the game's shared enums and constants, plus a lazily created singleton that supplies the
 * client code, version and server base URL through static accessors. The string-to-enum helpers
 * map server-side group and difficulty names to the enums and fall back to a fixed member when the
 * text matches none.
 */
using UnityEngine;

public class MS 
{
	public enum Badge
	{
		FRIEND_COUNT, FRIEND_RECEIVE, MESSAGE, GIFT, FEEDBACK
	}

	//アカウントタイプ
	public enum AccountType
	{
		DEFAULT, EMAIL, FACEBOOK
	}

	//楽曲グループ
	public enum CatalogGroup
	{
		NORMAL, EVENT, PAID, DAILY
	}

    // 楽曲難易度
    public enum Difficulty
    {
        EASY, NORMAL, HARD, EXTREME
    }

    // 礼装レアリティ
    public enum Grade
    {
        NORMAL = 1, RARE, SUPERRARE, EPIC, LEGEND
    }

	//商品グループ　SONG:楽曲、CASH:魔法石、GOLD:金貨
	public enum ProductGroup
	{
		SONG, CASH, GOLD
	}

	//ノートの種類:TIPはタップ、HOLDはロングノート
	public enum Type
	{
		NONE, TIP, HOLD
	}

	//レーン位置
	public enum Position
	{
		NONE, Left, Middle, Right
	}

	//ノートのアニメーション(AnimatorのNoteStatus)
	public enum NoteAnim
	{
		NONE, START_01
	}

	//韓国標準時のUTCとの差(秒)
	public const long KST = 9 * 60 * 60;

	public static readonly string PREF_NEWSTAGE = "pref_newstage_";

	public static readonly string AssetPath = "gameinfo.json";
	
	protected static MS _instance;
	protected static MS Instance
	{
		get{
			if(_instance == null){
				_instance = new MS();
			}
			return _instance;
		}
	}

	protected string _code      = "MSCODE";
    /// <summary>
    /// Read once when the singleton is built; when MS_SERVER_URL is unset a built-in base is used.
    /// URL() appends paths to it with no separator added, so the base must end with a slash.
    /// </summary>
    protected string _server_url = System.Environment.GetEnvironmentVariable("MS_SERVER_URL") ?? "http://test.api.example/";
	protected string _version	= "1.0.0";

	public static string Code
	{
		get{
			return Instance._code;
		}
	}

	public static string Version
	{
		get{
			return Instance._version;
		}
	}

	public static string CDN {get;set;}
	public static string ASSET_CDN {get;set;}

	public static string URL(string url){
		return Instance._server_url + url;
	}

	/// <summary>
	/// Plain cast with no range check: 3 gives SUPERRARE, while 0 or 6 give a Grade with no named
	/// member.
	/// </summary>
	public static Grade GetGrade(int grade)
	{
		return (Grade)(grade);
	}

	/// <summary>
	/// Exact, case-sensitive match; any other text, including null or "normal", maps to EVENT.
	/// </summary>
	public static CatalogGroup GetCatalogGroup(string group)
	{
		if (group == "NORMAL") {
			return CatalogGroup.NORMAL;
		}else if(group == "DAILY")
		{
			return CatalogGroup.DAILY;
		}else if(group == "EVENT")
		{
			return CatalogGroup.EVENT;
		}else if(group == "PAID")
		{
			return CatalogGroup.PAID;
		}
		return CatalogGroup.EVENT;
	}

	/// <summary>
	/// Anything other than EASY, NORMAL or HARD, including null or lowercase text, maps to EXTREME.
	/// </summary>
	public static Difficulty GetDifficulty(string difficulty)
	{
		if (difficulty == "EASY") {
			return Difficulty.EASY;
		}else if(difficulty == "NORMAL")
		{
			return Difficulty.NORMAL;
		}else if(difficulty == "HARD")
		{
			return Difficulty.HARD;
		}
		return Difficulty.EXTREME;
	}
}
