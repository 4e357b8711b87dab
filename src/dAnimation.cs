/*
 * Wraps iTween calls for this GameObject. Each short overload fills in defaults and forwards to
 * one full overload per animation, which packs its arguments into an iTween Hashtable and starts
 * the tween. A completion callback is added only when targetObj is non-null, naming callFuncName
 * on that object and, when given, sendParams. FadeTo and ProgressTo tween a bare float with
 * iTween.ValueTo and apply each step through the private setAlpha or setProgress.
 * AnimationCallBack passes an index from an animation event on to the AniCallBack delegate.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;


public class dAnimation : MonoBehaviour
{
	// Step3-2.  애니메이션 콜백 구독하기.
	public delegate void didAniCallBack(int index);
	
	// Step3-1.  애니메이션 콜백 등록하기.
	public didAniCallBack AniCallBack { get ; set ; }
	
	// Step2.    애니메이션 콜백 발생시키기.
	public void AnimationCallBack(int index)
	{
		// Logged on every call; with no delegate set, the index is only logged.
		dLog.Debug("AnimationCallBack step : "+index );
		
		// Step3-3.  콜백이 등록되어있으면 콜백호출
		if( AniCallBack != null ){ AniCallBack(index); }
	}

	// begin animation
	public void MoveTo(  float time
	                   , Vector3 TargetPos
	                   , iTween.LoopType loopType
	                   , iTween.EaseType easeType
	                   , string callFuncName
	                   , GameObject targetObj
	                   , float delay
	                   , object sendParams )
	{
		// Unity's overloaded equality makes this false once the component is destroyed, so a call
		// on a destroyed component starts nothing.
		if( this != null )
		{
			Hashtable ht = new Hashtable();
			ht.Add("time", time);
			ht.Add("position", TargetPos);
			ht.Add("looptype", loopType);
			ht.Add("easetype", easeType);
			ht.Add("delay", delay);
			// With islocal, the target position is read in the parent's space rather than in world
			// space.
			ht.Add("islocal", true);
			
			// The short overloads pass "" and null, so they add no completion callback.
			if( targetObj != null )
			{
				ht.Add("oncomplete", callFuncName);
				ht.Add("oncompletetarget", targetObj);
				
				if (sendParams != null)
				{
					ht.Add("oncompleteparams", sendParams);
				}
			}
			
			iTween.MoveTo(this.gameObject, ht);
		}
	}
	public void MoveTo(  float time
	                   , Vector3 TargetPos
	                   , iTween.EaseType easeType
	                   , string callFuncName
	                   , GameObject targetObj
	                   , float delay )
	{
		// Same as the full form with no looping and no completion parameters.
		MoveTo(time, TargetPos, iTween.LoopType.none, easeType, callFuncName, targetObj, delay, null);
	}
	public void MoveTo(  float time
	                   , Vector3 TargetPos
	                   , iTween.EaseType easeType
	                   , string callFuncName
	                   , GameObject targetObj
	                   , float delay
	                   , object sendParams)
	{
		MoveTo(time, TargetPos, iTween.LoopType.none, easeType, callFuncName, targetObj, delay, sendParams);
	}
	public void MoveTo( float time, Vector3 TargetPos, iTween.LoopType loopType, iTween.EaseType easeType )
	{
		// No callback and no delay; the tween simply runs.
		MoveTo(time, TargetPos, loopType, easeType, "", null, 0, null);
	}
	public void MoveTo( float time, Vector3 TargetPos, iTween.EaseType easeType, string callFuncName, GameObject targetObj )
	{
		MoveTo(time, TargetPos, iTween.LoopType.none, easeType, callFuncName, targetObj, 0, null);
	}
	public void MoveTo( float time, Vector3 TargetPos, iTween.LoopType loopType, iTween.EaseType easeType, string callFuncName, GameObject targetObj, float delay )
	{
		MoveTo(time, TargetPos, loopType, easeType, callFuncName, targetObj, delay, null);
	}
	// end animation

	// begin animation
	public void FadeTo(  float time
	                   , float alpha
	                   , iTween.LoopType loopType
	                   , iTween.EaseType type
	                   , string callFuncName
	                   , GameObject targetObj
	                   , float delay)
	{
		FadeTo(time, alpha, loopType, type, callFuncName, targetObj, delay, null);
	}
	public void FadeTo(  float time
	                   , float alpha
	                   , iTween.EaseType type
	                   , string callFuncName
	                   , GameObject targetObj
	                   , float delay )
	{
		FadeTo(time, alpha, iTween.LoopType.none, type, callFuncName, targetObj, delay, null);
	}
	public void FadeTo(  float time
	                   , float alpha
	                   , iTween.LoopType loopType
	                   , iTween.EaseType type
	                   , string callFuncName
	                   , GameObject targetObj
	                   , float delay
	                   , object sendParams)
	{
		// Prefers Image and falls back to Text; the shared Graphic base supplies the color.
		Graphic image = this.gameObject.GetComponent<Image>();
		if ( image == null )  image = this.gameObject.GetComponent<Text>();
		
		// With neither component, no tween starts and no completion callback ever fires.
		if( image != null )
		{
			Hashtable ht = new Hashtable();
			ht.Add("time", time);
			// Starts from the current alpha, so FadeTo(0.5f, 1f, …) on an alpha of 0.2 tweens 0.2
			// to 1 over half a second.
			ht.Add("from", image.color.a);
			ht.Add("to", alpha);
			ht.Add("looptype", loopType);
			ht.Add("easetype", type);
			ht.Add("delay", delay);
			// iTween calls setAlpha by name on this object, so that method must keep its name and
			// single float parameter.
			ht.Add("onupdate", "setAlpha");
			ht.Add("onupdatetarget", this.gameObject);
			
			if( targetObj != null )
			{
				ht.Add("oncomplete", callFuncName);
				ht.Add("oncompletetarget", targetObj);
				
				if (sendParams != null)
				{
					ht.Add("oncompleteparams", sendParams);
				}
			}
			
			iTween.ValueTo(this.gameObject, ht);
		}
		
	}
	
	private void setAlpha(float newAlpha)
	{
		// Looks the Graphic up again on every step and changes only alpha, keeping r, g and b.
		Graphic image = this.gameObject.GetComponent<Image>();
		if ( image == null )  image = this.gameObject.GetComponent<Text>();
		
		if( image != null )
		{
			image.color = new Color( image.color.r, image.color.g, image.color.b, newAlpha );
		}
	}
	public void FadeTo( float time, float alpha, iTween.EaseType type )
	{
		FadeTo(time, alpha, iTween.LoopType.none, type, "", null, 0, null);
	}
	public void FadeTo( float time, float alpha, iTween.LoopType loopType, iTween.EaseType type )
	{
		FadeTo(time, alpha, loopType, type, "", null, 0, null);
	}
	public void FadeTo( float time, float alpha, iTween.EaseType type, string callFuncName, GameObject targetObj )
	{
		FadeTo(time, alpha, iTween.LoopType.none, type, callFuncName, targetObj, 0, null);
	}
	public void FadeTo( float time, float alpha, iTween.LoopType loopType, iTween.EaseType type, string callFuncName, GameObject targetObj )
	{
		FadeTo(time, alpha, loopType, type, callFuncName, targetObj, 0, null);
	}
	// end animation

	// begin animation
	public void RotateTo(  float time
	                     , Vector3 rotation
	                     , iTween.LoopType loopType
	                     , iTween.EaseType easeType
	                     , string callFuncName
	                     , GameObject targetObj
	                     , float delay)
	{
		RotateTo(time, rotation, loopType, easeType, callFuncName, targetObj, delay, null);
	}
	public void RotateTo(  float time
	                     , Vector3 rotation
	                     , iTween.LoopType loopType
	                     , iTween.EaseType easeType
	                     , string callFuncName
	                     , GameObject targetObj
	                     , float delay
	                     , object sendParams)
	{
		if( this != null )
		{
			Hashtable ht = new Hashtable();
			// Local rotation, as Euler angles, relative to the parent.
			ht.Add("islocal", true);
			ht.Add("rotation", rotation);
			ht.Add("time", time);
			ht.Add("looptype", loopType);
			ht.Add("easetype", easeType);
			ht.Add("delay", delay);
			
			if( targetObj != null )
			{
				ht.Add("oncomplete", callFuncName);
				ht.Add("oncompletetarget", targetObj);
				
				if (sendParams != null)
				{
					ht.Add("oncompleteparams", sendParams);
				}
			}
			
			iTween.RotateTo(this.gameObject, ht);
		}
	}
	public void RotateTo( float time, Vector3 rotation, iTween.LoopType loopType, iTween.EaseType easeType, string callFuncName, GameObject targetObj )
	{
		RotateTo(time, rotation, loopType, easeType, callFuncName, targetObj, 0, null);
	}
	// end animation
	
	// begin animation
	public void ScaleTo(  float time
	                    , Vector3 scale
	                    , iTween.LoopType loopType
	                    , iTween.EaseType easeType
	                    , string callFuncName
	                    , GameObject targetObj
	                    , float delay )
	{
		ScaleTo(time, scale, loopType, easeType, callFuncName, targetObj, delay, null);
	}
	public void ScaleTo(  float time
	                    , Vector3 scale
	                    , iTween.LoopType loopType
	                    , iTween.EaseType easeType
	                    , string callFuncName
	                    , GameObject targetObj
	                    , float delay
	                    , object sendParams)
	{
		if( this != null )
		{
			Hashtable ht = new Hashtable();
			ht.Add("scale", scale);
			ht.Add("time", time);
			ht.Add("looptype", loopType);
			ht.Add("easetype", easeType);
			ht.Add("delay", delay);
			
			if( targetObj != null )
			{
				ht.Add("oncomplete", callFuncName);
				ht.Add("oncompletetarget", targetObj);
				
				if (sendParams != null)
				{
					ht.Add("oncompleteparams", sendParams);
				}
			}
			
			iTween.ScaleTo(this.gameObject, ht);
		}
	}
	public void ScaleTo( float time, Vector3 scale, iTween.LoopType loopType, iTween.EaseType easeType, string callFuncName, GameObject targetObj )
	{
		ScaleTo(time, scale, loopType, easeType, callFuncName, targetObj, 0, null);
	}
	// end animation
	
	
	// begin animation
	public void ProgressTo(  float time
	                       , float amount
	                       , iTween.EaseType easeType
	                       , string callFuncName
	                       , GameObject targetObj
	                       , float delay )
	{
		ProgressTo(time, amount, easeType, callFuncName, targetObj, delay, null);
	}
	public void ProgressTo(  float time
	                       , float amount
	                       , iTween.EaseType easeType
	                       , string callFuncName
	                       , GameObject targetObj
	                       , float delay
	                       , object sendParams
	                       )
	{
		Image image = this.gameObject.GetComponent<Image>();
		// Only Filled images have a fillAmount to tween; any other image or none starts nothing.
		if( image != null && image.type == Image.Type.Filled )
		{
			Hashtable ht = new Hashtable();
			// Starts from the current fill, so ProgressTo(1f, 1f, …) on a fill of 0.25 fills the
			// remaining three quarters over one second.
			ht.Add("from", image.fillAmount);
			ht.Add("to", amount);
			ht.Add("time", time);
			ht.Add("easetype", easeType);
			ht.Add("delay", delay);
			// Each step reaches setProgress by name on this object.
			ht.Add("onupdate", "setProgress");
			ht.Add("onupdatetarget", this.gameObject);
			
			if( targetObj != null )
			{
				ht.Add("oncomplete", callFuncName);
				ht.Add("oncompletetarget", targetObj);
				
				if (sendParams != null)
				{
					ht.Add("oncompleteparams", sendParams);
				}
			}
			
			iTween.ValueTo(this.gameObject, ht);
		}
		
	}
	
	private void setProgress(float newValue)
	{
		Image image = this.gameObject.GetComponent<Image>();
		// Checked again on each step, so a change of image type mid-tween stops the updates.
		if( image != null && image.type == Image.Type.Filled )
		{
			image.fillAmount = newValue;
		}
	}
	public void ProgressTo( float time, float amount, iTween.EaseType easeType, string callFuncName, GameObject targetObj )
	{
		ProgressTo(time, amount, easeType, callFuncName, targetObj, 0, null);
	}
	// end animation

	public void ValueTo(  float time
	                    , float from
	                    , float to
	                    , iTween.EaseType easeType
	                    , string callFuncName
	                    , GameObject targetObj
	                    , string callFuncName_update
	                    , float delay
	                    )
	{
		Hashtable ht = new Hashtable();
		ht.Add("time", time);
		ht.Add("from", from);
		ht.Add("to", to);
		ht.Add("easetype", easeType);
		ht.Add("delay", delay);
		// Unlike FadeTo, updates go to targetObj under callFuncName_update, and both are added
		// even when null.
		ht.Add("onupdate", callFuncName_update);
		ht.Add("onupdatetarget", targetObj);
		
		if( targetObj != null )
		{
			ht.Add("oncomplete", callFuncName);
			ht.Add("oncompletetarget", targetObj);
		}
		
		// The tween runs on this GameObject, while its callbacks go to targetObj.
		iTween.ValueTo(this.gameObject, ht);
	}
}
