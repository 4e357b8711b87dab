/*
 * Registers UI objects through AddMask, and Invalidate rebuilds a copy of each under this
 * transform. Each copy keeps only its Image or RawImage, RectTransform and CanvasRenderer, and its
 * material is swapped for the Resources material "Shaders/Depth Mask". Awake first matches this
 * canvas's render mode, camera and scaler settings to dCanvas.main. Each LateUpdate moves every
 * copy to its source's position, offset on z. Unless IgnoreDisable is set, LateUpdate also leaves
 * only the registered Buttons interactable and only the registered ScrollRects enabled. Clear
 * empties the registration list, but existing copies stay until the next Invalidate.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class DepthMaskLayer : MonoBehaviour {

	/// <summary>
	/// Source objects in registration order; MaskObject[i] pairs with CopyObject[i] only while both
	/// lists have the same count. A null entry gets no copy, so the counts then differ and
	/// LateUpdate stops syncing positions.
	/// </summary>
	private List<GameObject> MaskObject;
	private List<GameObject> CopyObject;
	
	public GameObject Rings;
	/// <summary>
	/// Instance of Rings parented to the last copy; both Invalidate and Clear destroy it.
	/// </summary>
	private GameObject _useRing;
	
	/// <summary>
	/// Left false, LateUpdate rewrites the state of every Button and ScrollRect in the scene on
	/// every frame.
	/// </summary>
	private bool _ignoreDisable = false;
	public bool IgnoreDisable
	{
		get{ return _ignoreDisable;	}
		set{ _ignoreDisable = value; }
	}
	
	void Awake()
	{
		Canvas main_canvas = dCanvas.main;
		
		Canvas canvas = GetComponent<Canvas>();
		// Without a Canvas here only the lists are created; with one, dCanvas.main must find its
		// tagged canvas and both canvases need a CanvasScaler, since none of these results is
		// null-checked.
		if( canvas != null )
		{
			canvas.renderMode = main_canvas.renderMode;
			canvas.worldCamera = main_canvas.worldCamera;
			if( main_canvas.renderMode == RenderMode.ScreenSpaceCamera )
			{
				// Example: main plane distance 100 and order 0 give this canvas distance 101 and
				// order 1000, so it sorts above the main canvas.
				canvas.planeDistance = main_canvas.planeDistance+1f;
				canvas.sortingOrder = main_canvas.sortingOrder + 1000;
			}
			
			CanvasScaler main_canvasScaler = main_canvas.GetComponent<CanvasScaler>();
			CanvasScaler canvasScaler = canvas.GetComponent<CanvasScaler>();
			
			canvasScaler.uiScaleMode = main_canvasScaler.uiScaleMode;
			// Only the fields used by the main scaler's mode are copied; the final else covers the
			// remaining mode, scale with screen size.
			if( main_canvasScaler.uiScaleMode == CanvasScaler.ScaleMode.ConstantPixelSize )
			{
				canvasScaler.scaleFactor = main_canvasScaler.scaleFactor;
				canvasScaler.referencePixelsPerUnit = main_canvasScaler.referencePixelsPerUnit;
			}
			else if( main_canvasScaler.uiScaleMode == CanvasScaler.ScaleMode.ConstantPhysicalSize )
			{
				canvasScaler.fallbackScreenDPI = main_canvasScaler.fallbackScreenDPI;
				canvasScaler.defaultSpriteDPI = main_canvasScaler.defaultSpriteDPI;
				canvasScaler.referencePixelsPerUnit = main_canvasScaler.referencePixelsPerUnit;
			}
			else
			{
				canvasScaler.referenceResolution = main_canvasScaler.referenceResolution;
				canvasScaler.screenMatchMode = main_canvasScaler.screenMatchMode;
				canvasScaler.matchWidthOrHeight = main_canvasScaler.matchWidthOrHeight;
				canvasScaler.referencePixelsPerUnit = main_canvas.referencePixelsPerUnit;
			}
		}
		
		// The lists exist only after Awake, so AddMask, Clear and Invalidate must not be called
		// earlier.
		CopyObject = new List<GameObject>();
		MaskObject = new List<GameObject>();
	}
	
	public void Invalidate()
	{
		if( _useRing != null )
		{
			Destroy(_useRing);
		}
		
		foreach( GameObject _copyObj in CopyObject )
		{
			Destroy(_copyObj);
		}
		
		CopyObject.Clear();
		
		foreach( GameObject _maskObj in MaskObject )
		{
			if( _maskObj == null )
				continue;
			
			// The clone carries every child and component of the source; the two loops below strip
			// it down.
			GameObject _copyObj = Instantiate(_maskObj, _maskObj.transform.position, _maskObj.transform.rotation ) as GameObject;
			Component[] _comps = _copyObj.GetComponents<Component>();
			
			// Runs backwards by index, so each GetChild(i) still points at a live child.
			for( int i = _copyObj.transform.childCount-1 ; i >= 0 ; i-- )
			{	// Remove sub-objects, if any
				Destroy( _copyObj.transform.GetChild(i).gameObject );
			}
			
			for( int i = _comps.Length-1 ; i >= 0 ; i-- )
			{	// Remove the other components excepts for Transform and Image
				Component c = _comps[i];
				
				// Exact type checks: a subclass of Image or RawImage falls through to Destroy with
				// the other components.
				if( c.GetType() == typeof(Image) )
				{
					Image img = c as Image;
					img.material = Resources.Load<Material>("Shaders/Depth Mask");
				}
				else if( c.GetType() == typeof(RawImage) )
				{
					RawImage img = c as RawImage;
					img.material = Resources.Load<Material>("Shaders/Depth Mask");
				}
				else if( c.GetType() == typeof(RectTransform) )
				{
					RectTransform rt = c as RectTransform;
					// Centered anchors with an explicit size keep the copy at the source's
					// on-screen size under any parent; a stretched source measuring 300x80 becomes
					// a fixed 300x80 rect.
					rt.anchorMax = new Vector2(0.5f, 0.5f);
					rt.anchorMin = new Vector2(0.5f, 0.5f);
					rt.sizeDelta = _maskObj.GetComponent<RectTransform>().rect.size;
				}
				else if( c.GetType() != typeof(CanvasRenderer) )
				{
					Destroy( c );
				}
			}
			
			// With worldPositionStays false the clone keeps its local values; LateUpdate then sets
			// its real position every frame.
			_copyObj.transform.SetParent( transform, false );
			
			_copyObj.name = "Depth Mask("+_maskObj.name+")";
			
			CopyObject.Add(_copyObj);

			// IndexOf returns the first match, so if the last object was also registered earlier,
			// no ring is created.
			if( MaskObject.IndexOf(_maskObj) == MaskObject.Count-1 )
			{
				if( Rings != null )
				{
					// Create Spirals.
					_useRing = Instantiate(Rings) as GameObject;
					// Zero is set before parenting; SetParent with false keeps it as the local
					// position, placing the ring on the copy's pivot.
					_useRing.transform.localPosition = new Vector3(0 , 0 , 0 );
					_useRing.transform.SetParent( _copyObj.transform, false );
					// Raising the render queue by 50 draws the particles after materials at the
					// base queue.
					_useRing.GetComponent<ParticleRenderer>().material.renderQueue += 50;
					_useRing.GetComponent<ParticleRenderer>().sortingLayerName = "UI";
				}
			}
		}
		
		if( Rings != null )
		{
			// The Rings template itself is switched on as well as its instance.
			Rings.gameObject.SetActive(true);
		}
	}
	
	public void Clear()
	{
		if( _useRing != null )
		{
			Destroy(_useRing);
		}
		
		// Copies are not destroyed here; after Clear the counts differ, so LateUpdate leaves them
		// where they are.
		MaskObject.Clear();
	}
	
	public void AddMask(GameObject obj)
	{
		MaskObject.Add(obj);
	}
	
	void LateUpdate()
	{
		if( MaskObject.Count == CopyObject.Count )
		{
			for( int i = 0 ; i < MaskObject.Count ; i++ )
			{
				GameObject from = MaskObject[i];
				GameObject to = CopyObject[i];
			
				// Adds 0.5 on z to the source's position on every frame.
				to.transform.position = new Vector3(from.transform.position.x,from.transform.position.y, from.transform.position.z+0.5f);
			}
		}

		// Matching is by GameObject identity, so a Button on a child of a registered object still
		// ends up non-interactable. With an empty list, every Button and ScrollRect is disabled.
		if( _ignoreDisable == false )
		{
			// FIX for ScrollRect, Button...... So ugly
			
			Button[] _woundButtonObj = FindObjectsOfType<Button>();
			foreach( Button _button in _woundButtonObj )
			{
				bool isActiveButton = false;
				
				foreach( GameObject _maskObj in MaskObject )
				{
					if( _maskObj == _button.gameObject )
					{
						isActiveButton = true;
						break;
					}
				}
				
				_button.interactable = isActiveButton;
			}
			
			
			ScrollRect[] _wounScrollRectObj = FindObjectsOfType<ScrollRect>();
			foreach( ScrollRect _scrollRect in _wounScrollRectObj )
			{
				bool isActiveScrollRect = false;
				
				foreach( GameObject _maskObj in MaskObject )
				{
					if( _maskObj == _scrollRect.gameObject )
					{
						isActiveScrollRect = true;
						break;
					}
				}
				
				// 배너가 있는 건 그냥 무조건 TRUE!!!!!!!
				if( _scrollRect.name == "tblBanner"  ){ isActiveScrollRect = true; }
				
				// ScrollRects named tblBanner stay enabled whether registered or not.
				_scrollRect.enabled = isActiveScrollRect;
			}
		}
	}

	public void SetEnable(bool isEnable)
	{
		// Toggles every child, which includes the copies and the ring.
		for( int i = 0 ; i < transform.childCount ; i++ )
		{
			transform.GetChild(i).gameObject.SetActive(isEnable);
		}
	}
	
	void OnDestroy()
	{
		// Destroys the ring; the copies are children of this object and go with it.
		Clear();
	}
}
