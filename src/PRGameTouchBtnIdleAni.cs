/*
 * Pulses the alpha of the touch idle effects and tints the effects and the touch buttons in the
 * color of the leader card's brand. Start caches the MeshRenderers, looking up any missing idle
 * effect by a fixed name for its index. Each frame, Update flips the pulse direction at the
 * limits, picks the brand color, steps the alpha, and writes the colors to every cached renderer.
 * Buttons keep a fixed alpha of 0.6; only the effects pulse.
 */
using UnityEngine;

public class PRGameTouchBtnIdleAni : MonoBehaviour {

	public GameObject[] touchBtn;
	private MeshRenderer[] touchBtnMeshRenderer;
	public GameObject[] touchIdleEffect;
	private MeshRenderer[] touchIdleMeshRenderer;

	Vector4 idleEffColor;
	Vector4 btnColor;

	bool isAlphaDesc;

	public float deltaAlpha = 0.02f;
	public float UpperLimitAlpha = 1.0f;
	public float LowerLimitAlpha = 0.7f;
	
	// Use this for initialization
	void Start ()
	{
		idleEffColor = new Vector4(1.0f, 1.0f, 1.0f, 1.0f);

		btnColor = new Vector4(1.0f, 1.0f, 1.0f, 0.6f);
		isAlphaDesc = true;

		// Both renderer arrays have room for three entries, so touchBtn and touchIdleEffect may
		// hold at most three objects each.
		touchBtnMeshRenderer = new	MeshRenderer[3];

		if (touchBtn != null)
		{
			for( int i=0; i<touchBtn.Length; i++)
			{
				touchBtnMeshRenderer[i] = touchBtn[i].GetComponent<MeshRenderer>();
			}
		}

	

		touchIdleMeshRenderer = new MeshRenderer[3];
		if(touchIdleEffect != null )
		{
			for(int i=0; i<touchIdleEffect.Length; i++ )
			{
				// Only indexes 0 to 2 have a fallback name to look up.
				if(touchIdleEffect[i] == null)
				{
					switch(i)
					{
					case 0:
						touchIdleEffect[i] = GameObject.Find("TouchLeftIdleEffect");
						break;
					case 1:
						touchIdleEffect[i] = GameObject.Find("TouchCenterIdleEffect");
						break;
					case 2:
						touchIdleEffect[i] = GameObject.Find("TouchRightIdleEffect");
						break;
					default:
						break;
					}
				}			

				touchIdleMeshRenderer[i] = touchIdleEffect[i].GetComponent<MeshRenderer>();
			}
		}
	}
	
	// Update is called once per frame
	void Update () 
	{

		// The direction is checked before the step, so alpha passes each limit by up to one
		// deltaAlpha; with the defaults it swings between about 0.68 and 1.02. Start sets w to
		// 1.0, which is not above the upper limit, and isAlphaDesc starts true, so the first step
		// goes down.
		if(idleEffColor.w > UpperLimitAlpha)
		{
			isAlphaDesc = true;
		}
		else if(idleEffColor.w <LowerLimitAlpha)
		{
			isAlphaDesc = false;
		}

		// A brand with no case here keeps the last color set, which is white at start. The brand
		// is read every frame, so a change shows at once.
		switch(MSGameScript.Instance.myLeaderCardBrand)
		{
		case(PR.Brand.COOL):
			{
				//cool - blue
				idleEffColor.x = 95.0f/255.0f;
				idleEffColor.y = 0.0f/255.0f;
				idleEffColor.z = 1.0f;

				btnColor.x = 95.0f/255.0f;
				btnColor.y = 0.0f/255.0f;
				btnColor.z = 1.0f;
				break;
			}
		case(PR.Brand.ETHNIC):
			{
				//ethnic - green
				idleEffColor.x = 29.0f/255.0f;
				idleEffColor.y = 219.0f/255.0f;
				idleEffColor.z = (22.0f/255.0f);

				btnColor.x = 29.0f/255.0f;
				btnColor.y = 219.0f/255.0f;
				btnColor.z = (22.0f/255.0f);
				break;
			}
		case(PR.Brand.FEMININ):
			{
				//feminin - yellow
				idleEffColor.x = 1.0f;
				idleEffColor.y = 228.0f/255.0f;
				idleEffColor.z = (0.0f/255.0f);

				btnColor.x = 1.0f;
				btnColor.y = 228.0f/255.0f;
				btnColor.z = (0.0f/255.0f);

				break;
			}
		case(PR.Brand.LOVELY):
			{
				//lovely - magenta
				idleEffColor.x = 243.0f/255.0f;
				idleEffColor.y = 97.0f/255.0f;
				idleEffColor.z = (166.0f/255.0f);

				btnColor.x = 243.0f/255.0f;
				btnColor.y = 97.0f/255.0f;
				btnColor.z = (166.0f/255.0f);
				break;
			}
		case(PR.Brand.POP):
			{
				//pop - blue
				idleEffColor.x = 0.0f/255.0f;
				idleEffColor.y = 84.0f/255.0f;
				idleEffColor.z = 1.0f;

				btnColor.x = 0.0f/255.0f;
				btnColor.y = 84.0f/255.0f;
				btnColor.z = 1.0f;
				break;
			}
		case(PR.Brand.SEXY):
			{
				//sexy - red
				idleEffColor.x = 1.0f;
				idleEffColor.y = 0.0f/255.0f;
				idleEffColor.z = (0.0f/255.0f);

				btnColor.x = 1.0f;
				btnColor.y = 0.0f/255.0f;
				btnColor.z = (0.0f/255.0f);

				break;
			}
		case(PR.Brand.STAR):
			{
				//star - white
				idleEffColor.x = 234.0f/255.0f;
				idleEffColor.y = 234.0f/255.0f;
				idleEffColor.z = (234.0f/255.0f);

				btnColor.x = 234.0f/255.0f;
				btnColor.y = 234.0f/255.0f;
				btnColor.z = (234.0f/255.0f);
				break;
			}
		}
	

		if (isAlphaDesc)
		{			
			//alpha값이 점차 하향 
			idleEffColor.w -= deltaAlpha;
		}
		else
		{			
			//alpha값이 점차 상향 
			idleEffColor.w += deltaAlpha;
		}

		if ( touchIdleMeshRenderer != null)
		{
			for( int i=0; i< touchIdleMeshRenderer.Length; i++)
			{	
				if( touchIdleMeshRenderer[i] != null) 
				{
					// Renderer.material gives each renderer its own material instance, so tinting
					// one does not change other objects sharing the same material.
					touchIdleMeshRenderer[i].material.color = idleEffColor;
				}
			}
		}

		if ( touchBtnMeshRenderer != null)
		{
			for (int i=0; i<touchBtnMeshRenderer.Length; i++)
			{
				if (touchBtnMeshRenderer[i] != null)
				{
					touchBtnMeshRenderer[i].material.color = btnColor;
				}
			}
		}
	}
	void OnDestroy(){
		int i = 0;
		for( i=0; i<touchBtn.Length; i++)
		{
			touchBtn[i] = null;
		}
		for( i=0; i<touchIdleEffect.Length; i++ )
		{
			touchIdleEffect[i]= null;
		}
	}
}
