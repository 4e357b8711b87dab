/*
 * Shows the mission panel for the finished track after the score and reward pages, reading the
 * result from the grandparent PRResultLayout; its OK button leaves the result screen for the main
 * view.
 */
using UnityEngine;
using System.Xml.Serialization;

public class PRResultMissionView : dLayout
{
	private PRTrack _song;

	public PRMissionViewComponent _missionView;

	#region Main

	void Awake()
	{
		PRUI.Instance.MainBack._prTopBack.SetActive (false);
	}

	public void InitSong(PRTrack song)
	{
		_song = song;

		PRResultLayout layout = transform.parent.parent.GetComponent<PRResultLayout>();
		_missionView.InitView(song, PRMissionViewComponent.ViewType.RESULT, layout.ResultObject);
	}

	#endregion
	
	#region Event Listener

	public void btnOkTouch()
	{
		PRApplication.IsResultView = false;
		
		PRUI.Instance.removeAllView();
		PRUI.Instance.AddView(PRUI.UI_TYPE.MAIN);

		// SHOW_MAIN is added only outside the tutorial, when the step is -1.
		if( PRAccount.Instance.TutorialStep == -1 )
		{
			PRUI.Instance.AddView(PRUI.UI_TYPE.SHOW_MAIN);
		}
	}
	
	#endregion
}
