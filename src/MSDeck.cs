/*
 * Lazily created singleton holding two Hashtables keyed by card UID: fixed card data in
 * _constCards and the user's own cards in _myCards. The getters return single cards or array
 * snapshots of either table. RefreshData empties only the fixed table and SetValue only logs, so
 * neither adds entries.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Newtonsoft.Json.Linq;

/// <summary>
/// server에 저장되어 있는 카드들을 관리
/// </summary>
public class MSDeck : MSDelegate
{
	#region Singleton
	
	protected static MSDeck _instance = null;
	public static MSDeck Instance 
	{ 
		get
		{
			if ( _instance == null )
			{
				_instance = new MSDeck();
			}
			
			return _instance;
		}
	}
	
	#endregion	

	public MSDeck()
	{
	}

	//	원본
	//serialize 된 상태의 카드(서버 데이터)
	//	고정 정보
	protected Hashtable _constCards = new Hashtable();
	//	유저 정보
	protected Hashtable _myCards = new Hashtable();
	
	
	
	//보고 있는 object에 대한 delegate 해제.
	public void RemoveDelegate( UnityEngine.Object _object )
	{
		MSDelegateManager.Instance.Remove( this, _object );
	}
	
	//object에 대한 delegate 등록.
	public void AddDelegate( UnityEngine.Object _object, MSDelegateManager.RefreshDataDelegate _delegate )
	{
		MSDelegateManager.Instance.Add( this, _object, _delegate );
	}
	
	//데이터 갱신
	public virtual void RefreshData( JObject json )
	{
		_constCards.Clear();
	}
	
	//데이터 설정
	public virtual void SetValue( JObject json )
	{
		Debug.Log("MSDeck SetValue");
	}
	
	//카드 목록
	public virtual MSCard[] GetConstCards()
	{
		// The array follows Hashtable enumeration order, which is unspecified, so a caller that
		// needs an order must sort it.
		MSCard[] sortedCards = new MSCard[_constCards.Count];
		
		int i = 0;
		foreach( DictionaryEntry each in _constCards )
		{
			sortedCards[i++] = (MSCard)each.Value;
		}
		
		return sortedCards;
	}
	
	public virtual MSCard GetConstCard( string uid )
	{
		// A null uid makes ContainsKey throw ArgumentNullException; an absent uid returns null.
		if( !_constCards.ContainsKey( uid ) )
		{
			return null;
		}
		
		return (MSCard)_constCards[uid];
	}
	
	public virtual MSCard[] GetMyCards()
	{
		// Same snapshot as GetConstCards: a new array on each call, in Hashtable order.
		MSCard[] sortedCards = new MSCard[_myCards.Count];
		
		int i = 0;
		foreach( DictionaryEntry each in _myCards )
		{
			sortedCards[i++] = (MSCard)each.Value;
		}
		return sortedCards;
	}
	
	public virtual MSCard GetMyCard( string uid )
	{
		if( !_myCards.ContainsKey( uid ) )
		{
			return null;
		}
		
		return (MSCard)_myCards[uid];
	}
}
