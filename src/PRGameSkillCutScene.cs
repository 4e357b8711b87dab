/*
 * Helpers for a skill cut scene that slides images in and out and tilts a rail. Each side's In/Out
 * call moves a back image and a front image with dMoveTo to an in or out position, and tweens a
 * rail angle with dValueTo. Callbacks are sent by name to responseObj. Images registered with
 * registerRotObj spin about z while updateRotateAction is called from outside and the status is
 * ING or STOP; setRotateActive turns them on and off by name. Update is empty, so nothing here
 * runs on its own.
 */
using UnityEngine;
using System.Collections.Generic;

public class PRGameSkillCutScene : MonoBehaviour {	

	private dMoveTo _dMoveTo;
	private dValueTo _dValueTo;
	private float move_Time_In 	= 0.4f;
	private float move_Time_Out 	= 0.4f;
	private float angleY_Tilt 	= 12.0f;
	private float railOutTime 	= 0.6f;
	private float railInTime 		= 0.6f;

	private Vector3 _leftInPos;
	private Vector3 _leftOutPos;
	
	private Vector3 _rightInPos;
	private Vector3 _rightOutPos;
	
	private float move_Pos;
	/// <summary>
	/// move_Delay_In and move_Delay_Out are never assigned, so they stay at 0 and every move starts
	/// at once.
	/// </summary>
	private float move_Delay_In;
	private float move_Delay_Out;

	private float angleY_Rest = 0.0f;
	private List<clsRotObj> rotObj;
	
	/// <summary>
	/// Only the constructors set this, to CUTSCENE_PRE; code outside must advance it to ING or STOP
	/// for rotation to run.
	/// </summary>
	public cutSceneStatus	curCutSceneAniStatus;

	public enum cutSceneStatus
	{
		CUTSCENE_PRE,
		CUTSCENE_ING,
		CUTSCENE_STOP,
	}


	// Use this for initialization
	public PRGameSkillCutScene()
	{
		move_Pos = 700.0f;
		_dMoveTo = new dMoveTo ();
		_dValueTo = new dValueTo ();	
		
		// The parameterless constructor uses Vector3.one as the in position, while the int
		// constructor below uses Vector3.zero. Out positions are 700 units to the left or right.
		_leftInPos = Vector3.one;
		_leftOutPos = new Vector3 (-move_Pos, 0, 0);
		
		_rightInPos = Vector3.one;
		_rightOutPos = new Vector3 (move_Pos, 0, 0);	
		
		rotObj = new List<clsRotObj>(); 			// rotate ani 용
		
		curCutSceneAniStatus = cutSceneStatus.CUTSCENE_PRE;	
	}
	
	// Use this for initialization
	public PRGameSkillCutScene(int type)
	{
		move_Pos = 700.0f;
		_dMoveTo = new dMoveTo ();
		_dValueTo = new dValueTo ();	
		
		_leftInPos = Vector3.zero;
		_leftOutPos = new Vector3 (-move_Pos, 0, 0);
		
		_rightInPos = Vector3.zero;
		_rightOutPos = new Vector3 (move_Pos, 0, 0);	
		
		rotObj = new List<clsRotObj>(); 			// rotate ani 용
		
		curCutSceneAniStatus = cutSceneStatus.CUTSCENE_PRE;	
	}
	void Start()
	{
	}

	// Update is called once per frame
	void Update () 
	{
	}

	/*
	 * cutScene에 rotate 가 필요한 Image등록
	 */
	public void registerRotObj(string name, GameObject obj, float rotSpeed, bool isRotate)
	{
		clsRotObj temp = new clsRotObj (obj, name, rotSpeed, isRotate);
		if (rotObj != null)
		{
			// Names are not checked for duplicates, so several entries may share one name.
			rotObj.Add(temp);
		}
	}	
	
	/*
	 * cutScene순서에 맞게 rotte ani.
	 */
	public void setRotateActive(string name, bool isAcitve)
	{
		for (int i = 0; i < rotObj.Count; i++)
		{
            // Every entry with a matching name is changed, not just the first.
            if (rotObj[i]._name.CompareTo(name) == 0)
            {
                rotObj[i]._isRot = isAcitve;
            }
		}
	}
	
	/*
	 * cutScene순서에 맞게 update rotate ani.
	 */
	public void updateRotateAction()
	{
		if (curCutSceneAniStatus == cutSceneStatus.CUTSCENE_ING || curCutSceneAniStatus == cutSceneStatus.CUTSCENE_STOP)
		{
			for (int i = 0; i < rotObj.Count; i++)
			{
				if (rotObj[i]._isRot)				
				{
					// The angle grows by _rotSpeed degrees per call, not per second, and is never
					// wrapped. Setting the whole eulerAngles also keeps x and y at 0. The object
					// needs a RectTransform.
					rotObj[i]._rotVector.z += rotObj[i]._rotSpeed;						
					rotObj[i]._obj.GetComponent<RectTransform>().eulerAngles = rotObj[i]._rotVector;
				}
			}
		}
	}	
	
	//cutScene의 좌측 Mask Show
	public void LeftCutSceneIn(GameObject back, string funcName_back, GameObject front, string funcName_front, GameObject rail, string funcName_update, string funcName_end, GameObject responseObj)
	{		
		//aniDepth 낮은쪽이 위로 나옴.
		MoveLeftCutSceneIn (front, funcName_back, responseObj);
		// In this left-in call the front image gets funcName_back and the back image gets
		// funcName_front, and the front is moved first. The other three calls pair each image with
		// its own callback and move the back first.
		MoveLeftCutSceneIn (back, funcName_front, responseObj);
		RailLeftCuSceneIn (rail, funcName_update, funcName_end, responseObj);
	}	

	//cutScene의 좌측 Mask Hide
	public void LeftCutSceneOut(GameObject back, string funcName_back, GameObject front, string funcName_front, GameObject rail, string funcName_update, string funcName_end, GameObject responseObj)
	{		
		//aniDepth 낮은쪽이 위로 나옴.
		MoveLeftCutSceneOut (back, funcName_back, responseObj);
		MoveLeftCutSceneOut(front, funcName_front, responseObj);	
		
		
		RailLeftCuSceneOut(rail, funcName_update, funcName_end, responseObj);
	}		
	
	//cutScene의 우측 Mask Show
	public void RightCutSceneIn(GameObject back, string funcName_back, GameObject front, string funcName_front, GameObject rail, string funcName_update, string funcName_end, GameObject responseObj)
	{
		//aniDepth 낮은쪽이 위로 나옴.
		MoveRightCutSceneIn (back, funcName_back, responseObj);
		MoveRightCutSceneIn(front, funcName_front, responseObj);
		
		
		RailRightCutSceneIn(rail, funcName_update, funcName_end, responseObj);
	}
	
	//cutScene의 우측 Mask Hide
	public void RightCutSceneOut(GameObject back, string callBackFuc_back,GameObject front,  string callBackFuc_front, GameObject rail, string funcName_update, string funcName_end, GameObject responseObj)
	{
		//aniDepth 낮은쪽이 위로 나옴.
		MoveRightCutSceneOut (back, callBackFuc_back, responseObj);
		MoveRightCutSceneOut(front, callBackFuc_front, responseObj);
		
		
		RailRightCutSceneOut(rail, funcName_update, funcName_end, responseObj);
	}	
	
	
	//cutScene의 좌측 Image In Ani
	public void MoveLeftCutSceneIn(GameObject pObj, string funcName, GameObject responseObj)
	{
		dMoveTo moveToScript = pObj.GetComponent<dMoveTo> ();
		if (moveToScript != null)
		{
			// This is the pattern for all four moves: objects without a dMoveTo are skipped
			// silently. In moves use easeInExpo and out moves use easeOutExpo, each over 0.4 s.
			moveToScript.MoveTo(move_Time_In, move_Delay_In, _leftInPos,iTween.EaseType.easeInExpo,  funcName, responseObj);
		}
	}	
	
	//cutScene의 좌측 Image Out Ani
	public void MoveLeftCutSceneOut(GameObject pObj, string funcName, GameObject responseObj)
	{
		dMoveTo moveToScript = pObj.GetComponent<dMoveTo> ();
		if (moveToScript != null)
		{			
			moveToScript.MoveTo(move_Time_Out, move_Delay_Out, _leftOutPos,iTween.EaseType.easeOutExpo,  funcName, responseObj);
		}
	}	
	
	//cutScene의 우측 Image In Ani
	public void MoveRightCutSceneIn(GameObject pObj, string funcName, GameObject responseObj)
	{
		dMoveTo moveToScript = pObj.GetComponent<dMoveTo> ();
		if (moveToScript != null)
		{
			moveToScript.MoveTo(move_Time_In, move_Delay_In, _rightInPos,iTween.EaseType.easeInExpo,  funcName, responseObj);
		}
	}	
	
	//cutScene의 우측 Image Out Ani
	public void MoveRightCutSceneOut(GameObject pObj, string funcName, GameObject responseObj)
	{
		dMoveTo moveToScript = pObj.GetComponent<dMoveTo> ();
		if (moveToScript != null)
		{
			moveToScript.MoveTo(move_Time_Out, move_Delay_Out, _rightOutPos, iTween.EaseType.easeOutExpo,  funcName, responseObj);
		}
	}		
	

	//Rail Ani
	public void RailLeftCuSceneIn(GameObject railObj, string funcName_update, string funcName_end, GameObject responseObj)
	{
		// Rail objects without dValueTo are skipped; each tweened value goes to funcName_update on
		// responseObj.
		dValueTo valueTo = railObj.GetComponent<dValueTo> ();
		if (valueTo != null)
		{
			// The left rail tilts from 0 to +12 and back; the right rail tilts from 0 to -12 and
			// back. The left side uses railInTime both ways and the right side uses railOutTime,
			// and both are 0.6 s.
			valueTo.ValueTo(angleY_Rest, angleY_Tilt, railInTime, iTween.EaseType.easeInExpo,  funcName_update, funcName_end, responseObj);
		}
	}
	
	//Rail Ani
	public void RailLeftCuSceneOut(GameObject railObj, string funcName_update, string funcName_end, GameObject responseObj)
	{
		dValueTo valueTo = railObj.GetComponent<dValueTo> ();
		if (valueTo != null)
		{
			valueTo.ValueTo(angleY_Tilt, angleY_Rest, railInTime, iTween.EaseType.easeOutExpo,  funcName_update, funcName_end, responseObj);
		}
	}
	
	public void RailRightCutSceneIn(GameObject railObj, string funcName_update, string funcName_end, GameObject responseObj)
	{
		dValueTo valueTo = railObj.GetComponent<dValueTo> ();
		if (valueTo != null)
		{
			valueTo.ValueTo(angleY_Rest, -angleY_Tilt, railOutTime, iTween.EaseType.easeInExpo,  funcName_update, funcName_end, responseObj);
		}
	}

	public void RailRightCutSceneOut(GameObject railObj, string funcName_update, string funcName_end, GameObject responseObj)
	{
		dValueTo valueTo= railObj.GetComponent<dValueTo> ();
		if (valueTo != null)
		{
			valueTo.ValueTo(-angleY_Tilt, angleY_Rest, railOutTime, iTween.EaseType.easeOutExpo,  funcName_update, funcName_end, responseObj);
		}
	}
	
	
	void OnDestroy(){
		rotObj = null;
	}
}

/// <summary>
/// Per-image rotation state kept by PRGameSkillCutScene. _rotVector starts at zero, so spinning
/// begins from angle 0 whatever the image's own rotation was.
/// </summary>
public class clsRotObj
{
	public string _name;
	public GameObject _obj;
	public bool _isRot;
	public float _rotSpeed;
	public Vector3 _rotVector;
	public clsRotObj(GameObject obj, string name, float rotSpeed, bool isRot)
	{
		_name = name;
		_obj = obj;
		_isRot = isRot;
		_rotSpeed = rotSpeed;
		_rotVector = Vector3.zero;
	}
}
