/*
 * Static helpers: Unix-second and DateTime conversion, MD5 and Base64 of UTF-8 text, platform,
 * language and version strings, screen-to-canvas scaling, thousands separators, and sprite lookup
 * from Resources.
 */
using UnityEngine;
using System;
using System.Text;
using System.Security.Cryptography;

public class dUtils : MonoBehaviour {	
	public static void ShowBrowser( string url )
	{
	}
	
	public static void onDb()
	{
	}
	
	/// <summary>
	/// Treats timestamp as whole seconds since 1970-01-01 at 10,000,000 ticks per second, with no
	/// time-zone conversion. Example: 86400 gives 1970-01-02 00:00.
	/// </summary>
	public static DateTime DateTime( long timestamp )
	{
		DateTime orgin = new DateTime( 1970, 1, 1 );
		
		long ticks = timestamp * 10000000;
		
		return new DateTime( orgin.Ticks + ticks );
	}
	
	/// <summary>
	/// Inverse of DateTime(long). Integer division drops the sub-second part and truncates toward
	/// zero for dates before 1970. Example: 1970-01-01 00:00:01.9 gives 1.
	/// </summary>
	public static long TimeStamp( DateTime datetime )
	{
		long span = datetime.Ticks - new DateTime( 1970, 1, 1 ).Ticks;
		
		span /= 10000000;
		
		return span;
	}
	
	/// <summary>
	/// Hashes the UTF-8 bytes of the string with MD5. Each of the 16 bytes becomes two lowercase
	/// hex digits (10 gives "0a"), so the result is already 32 characters long.
	/// </summary>
	public static string Md5( string strToEncrypt )
	{
		UTF8Encoding ue = new UTF8Encoding();
		byte[] bytes = ue.GetBytes( strToEncrypt );
		
		MD5CryptoServiceProvider md5csp = new MD5CryptoServiceProvider();
		byte[] hashBytes = md5csp.ComputeHash( bytes );
		
		string strResult = string.Empty;
		for ( int i=0; i<hashBytes.Length; i++ )
		{
			strResult += Convert.ToString( hashBytes[i], 16 ).PadLeft( 2, '0' );
		}

		return strResult.PadLeft( 32, '0' );
	}
	
	public static string Base64Encode( string strToEncrypt )
	{
		byte[] data = System.Text.Encoding.UTF8.GetBytes( strToEncrypt );
		return Convert.ToBase64String( data );
	}
	
	/// <summary>
	/// Convert.FromBase64String throws FormatException on text that is not valid Base64.
	/// </summary>
	public static string Base64Decode( string EncryptToStr )
	{
		byte[] data = Convert.FromBase64String( EncryptToStr );
		return System.Text.Encoding.UTF8.GetString( data );
	}
	
	/// <summary>
	/// Gives "android" only on Android and "ios" on every other platform, unlike GetPlatform, which
	/// returns "etc".
	/// </summary>
	public static string Platform
	{
		get 
		{ 
			if ( Application.platform == RuntimePlatform.Android )
			{
				return "android";
			}
			else if ( Application.platform == RuntimePlatform.IPhonePlayer )
			{
				return "ios";
			}
			else if ( Application.platform == RuntimePlatform.WindowsEditor )
			{
				return "ios";
			}
			else if ( Application.platform == RuntimePlatform.WindowsPlayer )
			{
				return "ios";
			}
			else
			{
				return "ios";
			}
		}
	}
	
	/// <summary>
	/// Weights each dot-separated part by 1000 to the power of its distance from the right.
	/// Example: "1.2.3" gives 1*1000000 + 2*1000 + 3 = 1002003. Parts need to stay below 1000 to
	/// keep their slots apart, and a non-numeric part makes Convert.ToInt32 throw.
	/// </summary>
	public static int VersionIntToString( string version )
	{
		string[] splite = version.Split( '.' );
		
		int ret = 0;
		for ( int i=0; i<splite.Length; i++ )
		{
			ret += ( Convert.ToInt32( splite[i] ) * (int)Mathf.Pow( 10f, (float)( (splite.Length-1-i) * 3 )) );
		}
		
		return ret;
	}

	public static Vector4 GetSizeScreenToCanvas( int left, int top, int right, int bottom )
	{
		// Uses one width ratio for all four edges. Example: a 1080-wide screen with a 720
		// reference width gives 1.5, so left 10 becomes 15. Requires dScene.mainCanvas to be set.
		var wRatio = ((float)Screen.width / dScene.mainCanvas.referenceResolution.x);
		
		return new Vector4( left * wRatio, top * wRatio, right * wRatio, bottom * wRatio );
	}
	
	public static string getComma( ulong numberInt )
	{
		// A ulong can only reach this branch at 0.
		if ( numberInt <= 0 )
		{
			return "0";
		}
		
		string strNumber = numberInt.ToString();
		
		string strResult = string.Empty;
		ulong tempNumberInt = numberInt;
		// Writes digits from the highest place down and adds a comma when the number of remaining
		// places is a nonzero multiple of 3. Example: 1234567 has i = 7, so a comma follows the 1
		// (6 left) and the 4 (3 left), giving "1,234,567".
		for ( int tempIndex=1, i=strNumber.Length; tempIndex<=i; ++tempIndex )
		{
			var placeValue = power( i - tempIndex );
			
			strResult += ( tempNumberInt / placeValue ).ToString();
			
			if ( tempIndex < i && (i-tempIndex) % 3 == 0 )
			{
				strResult += ",";
			}
			
			tempNumberInt %= placeValue;
		}
		
		return strResult;
	}
	
	/// <summary>
	/// Recursive 10^y. getComma passes y of at most 19, because a ulong has at most 20 digits, and
	/// 10^19 fits in a ulong.
	/// </summary>
	public static ulong power( int y ) 
	{
		return y == 0 ? 1 : 10 * power( y - 1 );
	}
	
	/// <summary>
	/// Loads every Sprite under texPath in Resources and returns the first whose name matches
	/// exactly, or null if none does.
	/// </summary>
	public static Sprite GetSpriteFindInTexture( string texPath, string spriteName )
	{
		Sprite[] sprites = Resources.LoadAll<Sprite>( texPath );
		
		foreach ( var sprite in sprites )
		{
			if ( spriteName == sprite.name )
			{
				return sprite;
			}
		}
		
		return null;
	}
	
	public static string GetLanguage()
	{
		string language = Application.systemLanguage.ToString();
		
		// Maps the SystemLanguage name to a two-letter code. SerboCroatian maps to "sr", while
		// Unknown and any unlisted language fall back to "en".
		switch ( language )
		{
			case "Afrikaans"	: return "af";
			case "Arabic"		: return "ar" ;
			case "Basque"		: return "eu";
			case "Belarusian"	: return "be";
			case "Bulgarian"	: return "bg";
			case "Catalan"		: return "ca";
			case "Chinese"		: return "zh";
			case "Czech"		: return "cs";
			case "Danish"		: return "da";
			case "Dutch"		: return "nl" ;
			case "English"		: return "en" ;
			case "Estonian"		: return "et";
			case "Faroese"		: return "fo";
			case "Finnish"		: return "fi";
			case "French"		: return "fr";
			case "German"		: return "de";
			case "Greek"		: return "el";
			case "Hebrew"		: return "he";
			case "Icelandic"	: return "is";
			case "Indonesian"	: return "id";
			case "Italian"		: return "it";
			case "Japanese"		: return "ja";
			case "Korean"		: return "ko";
			case "Latvian"		: return "lv";
			case "Lithuanian"	: return "lt";
			case "Norwegian"	: return "no";
			case "Polish"		: return "pl";
			case "Portuguese"	: return "pt";
			case "Romanian"		: return "ro";
			case "Russian"		: return "ru";
			case "SerboCroatian": return "sr";
			case "Slovak"		: return "sk";
			case "Slovenian"	: return "sl";
			case "Spanish"		: return "es";
			case "Swedish" 		: return "sv";
			case "Thai"			: return "th";
			case "Turkish" 		: return "tr";
			case "Ukrainian"	: return "uk";
			case "Vietnamese"	: return "vi";
			case "Unknown"		: return "en";
			case "Hungarian"	: return "hu";
			default				: return "en";
		}
	}
	
	public static string GetBundleVersion()
	{
		// PlayerPrefs.GetString returns an empty string when the key has not been stored.
		return PlayerPrefs.GetString( "BundleVersion" );
	}
	
	public static string GetPlatform()
	{
		if ( Application.platform == RuntimePlatform.IPhonePlayer)
		{
			return "ios";
		}
		else if ( Application.platform == RuntimePlatform.Android )
		{
			return "android";
		}
		return "etc";
	}
	
	public static string GetWritablePath( string path )
	{
		// Joins the path with "/" under Application.persistentDataPath.
		return Application.persistentDataPath + "/" + path;
	}
	
	public static void DebugAnalizeCode()
	{
	}
}
