using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

public class dHttpPost : MonoBehaviour
{
	public delegate void ResponseHandler(int status, JObject json);
	public delegate void ResponseDataHandler(int status, WWW www);
	
	public delegate void ResponseHandler<T>(int status, JObject json , T value);
	
	
	protected ResponseHandler _handler;
	protected ResponseDataHandler _dataHandler;
	
	protected dHttpPost()
	{
		_handler = null;
		_dataHandler = null;
	}
	
	
	public static void Get( string url , ResponseDataHandler callback )
	{
		// Needs Camera.main; each request gets its own component, so requests running at the same
		// time keep separate handlers.
		dHttpPost http = Camera.main.gameObject.AddComponent<dHttpPost>();
		
		http._dataHandler = callback;
		http.SendGet(url);
	}
	
	// 전송
	public static void Post( string url , JObject json , ResponseHandler callback )
	{
		dHttpPost http = Camera.main.gameObject.AddComponent<dHttpPost>();
		
		http._handler = callback;
		http.Send(url,json);
	}

	protected virtual WWW SendGet( string url)
	{
		dLog.Debug( "dHttpPost SendGet ("+url+")" );
		WWW www = new WWW(url);
		StartCoroutine(WaitForRequest(www));
		return www;
	}

	protected virtual WWW Send( string url , JObject json )
	{
		// A null body is sent as an empty object "{}".
		if( json == null ){ json = new JObject(); }
		dLog.Debug( "dHttpPost Send ("+url+"): \n"+json );
		WWWForm form = new WWWForm();
		form.AddField("data", json.ToString(Formatting.None));
		WWW www = new WWW( url , form);
		StartCoroutine(WaitForRequest(www));
		return www;
	}
	
	protected virtual IEnumerator WaitForRequest( WWW www )
	{
		yield return www;
		
		// The static entry points set only one of the two handlers; if both were set, only
		// _handler would run.
		if( _handler != null )
		{
			if( www == null || !www.isDone || www.error != null )
			{
				_handler( 0 , null );
			}
			else
			{
				JObject json = null;
				// Parse errors become status 0; other exceptions are not caught here.
				try { json = JObject.Parse( www.text ); }
				catch( JsonException ) { json = null; }
				if( json == null )
				{
					_handler( 0 , null );
				}
				else
				{
					_handler( 1 , json );
				}
			}
		}
		else if( _dataHandler != null )
		{
			if( www == null || !www.isDone || www.error != null )
			{
				_dataHandler( 0 , null );
			}
			else
			{
				// The WWW is disposed once the handler returns, so the handler must read its text
				// or bytes before then.
				_dataHandler( 1, www );
			}
		}
		
		// Runs even with no handler set, so every request cleans up its own component.
		www.Dispose();
		Destroy( this );
	}
}
