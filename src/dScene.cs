/*
 * Abstract scene layer. Awake first runs the subclass's Active, then finds the CanvasScaler on the
 * object tagged MainCanvas and caches it in a static field shared by every scene.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class dScene : dLayout
{

    //static var
    private static CanvasScaler _canvas=null;
    public static CanvasScaler mainCanvas { get { return _canvas; } }
	
    // Use this for initialization
	protected void Awake () {
	    Active();

        // The search repeats on each Awake until a tagged canvas is found.
        if (_canvas == null)
        {
            GameObject canvasTag = GameObject.FindGameObjectWithTag("MainCanvas");
            if (canvasTag == null)
            {
                dLog.Warning("If you use canvas, please set tag 'MainCanvas'");
            }
            else
            {
                _canvas = canvasTag.GetComponent<CanvasScaler>();
            }
        }
	}
    
    #region 抽象方法定義
    //-------------------------abstract method
    protected abstract void Active();
    //--------------------------------------
    #endregion


}
