/*
 * Static helpers for the canvas tagged MainCanvas: main searches for it by tag on every access,
 * and rect reports its scaler's reference resolution as a rect at the origin.
 */
using UnityEngine;
using UnityEngine.UI;

public class dCanvas : dLayout
{
	public static Canvas main
	{
		get
		{
			GameObject main = GameObject.FindGameObjectWithTag("MainCanvas");

			if( main == null ){
				dLog.Error("Cannot find tag 'MainCanvas'");
				return null;
			}
			
			return main.GetComponent<Canvas>();
		}
	}
	
	public static Rect rect
	{
		get
		{
			Canvas canvas						= main;
			CanvasScaler canvas_scaler			= canvas.GetComponent<CanvasScaler>();
			
			Rect canvas_rect	= new Rect();
			// Gives design units, not screen pixels: a 720x1280 reference resolution yields (0, 0,
			// 720, 1280) on any screen.
			canvas_rect.x		= canvas_rect.y  = 0;
			canvas_rect.width	= canvas_scaler.referenceResolution.x;
			canvas_rect.height	= canvas_scaler.referenceResolution.y;

			return canvas_rect;
		}
	}
	
	void Start()
	{
		GameObject _obj = GameObject.Find("Canvas/PRShowCell");
	}
}
