/*
 * Scene holding the main and popup canvases that forwards app pause to PRApplication.OnStop and
 * resume to OnStart.
 */
using UnityEngine;

public class PRUIScene : dScene
{

	public GameObject PRCanvas;
	public GameObject PRPopupCanvas;
	
	public PRUIScene()
	{
	}

	protected override void Active ()
	{
	}

	private void OnApplicationPause(bool pause){
		if (pause) {
			PRApplication.Instance.OnStop();
		} else {
			PRApplication.Instance.OnStart();
		}
	}
}
