/*
 * Holds one pointer's finger id, touch phase and screen position for input callbacks.
 */
using System;
using UnityEngine;

public class dAction : UnityEngine.Object
{
	public dAction () {}
	
	// Input
	public int			fingerId	{get;set;}
	
	// Output
	public TouchPhase	phase		{get;set;}
	public Vector2		position	{get;set;}
}
