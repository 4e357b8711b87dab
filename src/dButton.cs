/*
 * Button subclass that fires an onDown UnityEvent when pressed and an onUp UnityEvent when
 * released, alongside the normal click handling. FormerlySerializedAs keeps listeners saved under
 * the fields' earlier names.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.EventSystems;

public class dButton : UnityEngine.UI.Button
{
	[Serializable]
	public class OnDownEvent : UnityEvent{}

	[Serializable]
	public class onUpnEvent : UnityEvent{}
	
	[FormerlySerializedAs("onDown")]
	[SerializeField]
	private OnDownEvent m_OnDown = new OnDownEvent();
	public OnDownEvent onDown { get { return m_OnDown; } set { m_OnDown = value; } }
	
	[FormerlySerializedAs("onUp")]
	[SerializeField]
	private onUpnEvent m_OnUp = new onUpnEvent();
	public onUpnEvent onUp { get { return m_OnUp; } set { m_OnUp = value; } }

	public override void OnPointerDown(PointerEventData eventData)
	{
		// When not interactable, the base press handling is skipped along with the event, so no
		// pressed visual state appears.
		if( !interactable )
		{ return; }
		
		base.OnPointerDown(eventData);
		m_OnDown.Invoke();
	}
	
	public override void OnPointerUp(PointerEventData eventData)
	{
		if( !interactable )
		{ return; }
		
		base.OnPointerUp(eventData);
		m_OnUp.Invoke();
	}
}
