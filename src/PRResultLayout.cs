/*
 * Hosts the game result screen. Start sends the current game data through PRCatalog.ResultGame,
 * and the callback builds ResultObject and sets resultFinished. WaitForRequest polls that flag
 * once per frame, so the choice of view runs only after a reply. A cleared game with a new-user
 * friend shows PRResultFriendView first; otherwise PRResultScoreView is shown. Outside the
 * tutorial the callback also reports achievements and the best score; inside it, tutorial steps 4
 * and 7 move the tutorial scene to steps 24 and 41.
 */
using UnityEngine;
using System.Collections;

using Newtonsoft.Json.Linq;

public class PRResultLayout : dLayout {

	/// <summary>
	/// Identifier keys passed to PRApplication's leaderboard and achievement updates.
	/// </summary>
	const string LEADERBOARD_BEST_SCORE = "LEADERBOARD_ID_BEST_SCORE";
	const string ACHIEVEMENT_TOTAL_SCORE_10000 = "ACHIEVEMENT_ID_TOTAL_SCORE_10000";
	const string ACHIEVEMENT_TOTAL_SCORE_20000 = "ACHIEVEMENT_ID_TOTAL_SCORE_20000";
	const string ACHIEVEMENT_TOTAL_SCORE_30000 = "ACHIEVEMENT_ID_TOTAL_SCORE_30000";
	const string ACHIEVEMENT_TOTAL_SCORE_50000 = "ACHIEVEMENT_ID_TOTAL_SCORE_50000";
	const string ACHIEVEMENT_TOTAL_SCORE_100000 = "ACHIEVEMENT_ID_TOTAL_SCORE_100000";
	const string ACHIEVEMENT_TOTAL_SCORE_150000 = "ACHIEVEMENT_ID_TOTAL_SCORE_150000";
	const string ACHIEVEMENT_TOTAL_SCORE_200000 = "ACHIEVEMENT_ID_TOTAL_SCORE_200000";
	const string ACHIEVEMENT_TOTAL_SCORE_300000 = "ACHIEVEMENT_ID_TOTAL_SCORE_300000";
	const string ACHIEVEMENT_TOTAL_SCORE_500000 = "ACHIEVEMENT_ID_TOTAL_SCORE_500000";
	const string ACHIEVEMENT_TOTAL_SCORE_1000000 = "ACHIEVEMENT_ID_TOTAL_SCORE_1000000";
	const string ACHIEVEMENT_CLEAR_1 = "ACHIEVEMENT_ID_CLEAR_1";
	const string ACHIEVEMENT_CLEAR_2 = "ACHIEVEMENT_ID_CLEAR_2";
	const string ACHIEVEMENT_CLEAR_3 = "ACHIEVEMENT_ID_CLEAR_3";
	const string ACHIEVEMENT_CLEAR_4 = "ACHIEVEMENT_ID_CLEAR_4";
	const string ACHIEVEMENT_CLEAR_5 = "ACHIEVEMENT_ID_CLEAR_5";
	const string ACHIEVEMENT_CLEAR_6 = "ACHIEVEMENT_ID_CLEAR_6";
	const string ACHIEVEMENT_CLEAR_7 = "ACHIEVEMENT_ID_CLEAR_7";
	const string ACHIEVEMENT_CLEAR_8 = "ACHIEVEMENT_ID_CLEAR_8";
	const string ACHIEVEMENT_CLEAR_9 = "ACHIEVEMENT_ID_CLEAR_9";
	const string ACHIEVEMENT_CLEAR_10 = "ACHIEVEMENT_ID_CLEAR_10";
	const string ACHIEVEMENT_FIRST_GRADE_F = "ACHIEVEMENT_ID_GRADE_F";
	const string ACHIEVEMENT_FIRST_GRADE_C = "ACHIEVEMENT_ID_GRADE_C";
	const string ACHIEVEMENT_FIRST_GRADE_B = "ACHIEVEMENT_ID_GRADE_B";
	const string ACHIEVEMENT_FIRST_GRADE_A = "ACHIEVEMENT_ID_GRADE_A";
	const string ACHIEVEMENT_FIRST_GRADE_S = "ACHIEVEMENT_ID_GRADE_S";

	public GameObject _viewContent;

	public PRResult ResultObject
	{
		get;
		set;
	}
	
	bool resultFinished;
	
	IEnumerator Start () {
        // Captured before the request, so the friend check below uses the same object that was
        // sent.
        MSStoreData gameData = PRCatalog.Instance.GameData;
		
		if(PRAccount.Instance.TutorialStep != -1)
		{
			PRTutorialScene.Instance.StartAnimation("clear");
		}
		
		PRCatalog.Instance.ResultGame( PRCatalog.Instance.GameData,
			delegate(int status, JObject json, PRCard[] card) {
		        // Statuses 1 and 25 are both accepted. Any other status leaves resultFinished
		        // false, so Start does not get past WaitForRequest.
		        if (status == 1 || status == 25) {
			        ResultObject = new PRResult(json["data"].Value<JObject>(),card);
					
					if( PRAccount.Instance.TutorialStep == -1 )
					{
						UpdateAchievementboard(ResultObject);
						UpdateLeaderboard(ResultObject);
					}
					
					resultFinished = true;
		        }});
		
		yield return StartCoroutine( WaitForRequest() );

        // The friend view needs all three conditions: a clear, a friend, and that friend being a
        // new user.
        if (ResultObject.gameData.IsClear() && gameData.Friend != null && gameData.Friend.IsNewUser())
        {
            AddView("PRResultFriendView");
        }
        else
        {
            AddView("PRResultScoreView");
        }

		if(PRAccount.Instance.TutorialStep != -1)
		{
			int step = PRAccount.Instance.TutorialStep;
			
			if(step == 4)
			{
				PRTutorialScene.Instance.tutorial_step = 24;
				PRTutorialScene.Instance.NextAnimation();
			}
			else if(step == 7)
			{
				PRTutorialScene.Instance.tutorial_step = 41;
				PRTutorialScene.Instance.NextAnimation();
			}
		}
	}
	
	IEnumerator WaitForRequest()
	{
		while ( !resultFinished ) {
			yield return null;
		}
	}
	
	public GameObject AddView(string viewName)
	{
		// Fetches the named layout from PRApplication, mounts it under _viewContent, and returns
		// the mounted object.
		GameObject go = PRApplication.Instance.GetLayout(viewName);
		return this.AddLayout(_viewContent, go);
	}
	
	void UpdateLeaderboard(PRResult result)
	{
		PRApplication.Instance.UpdateLeaderboard( LEADERBOARD_BEST_SCORE, result.bestScore );
	}
	
	void UpdateAchievementboard(PRResult result)
	{
		// The thresholds are separate ifs, so one result reports every level it reaches. For
		// example, 120000 reports 10000, 20000, 30000, 50000 and 100000.
		if( result.totalScore >= 10000 )
		{
			PRApplication.Instance.UpdateAchievement( ACHIEVEMENT_TOTAL_SCORE_10000 );
		}
		
		if( result.totalScore >= 20000 )
		{
			PRApplication.Instance.UpdateAchievement( ACHIEVEMENT_TOTAL_SCORE_20000 );
		}
		
		if( result.totalScore >= 30000 )
		{
			PRApplication.Instance.UpdateAchievement( ACHIEVEMENT_TOTAL_SCORE_30000 );
		}
		
		if( result.totalScore >= 50000 )
		{
			PRApplication.Instance.UpdateAchievement( ACHIEVEMENT_TOTAL_SCORE_50000 );
		}
		
		if( result.totalScore >= 100000 )
		{
			PRApplication.Instance.UpdateAchievement( ACHIEVEMENT_TOTAL_SCORE_100000 );
		}
		
		if( result.totalScore >= 150000 )
		{
			PRApplication.Instance.UpdateAchievement( ACHIEVEMENT_TOTAL_SCORE_150000 );
		}
		
		if( result.totalScore >= 200000 )
		{
			PRApplication.Instance.UpdateAchievement( ACHIEVEMENT_TOTAL_SCORE_200000 );
		}
		
		if( result.totalScore >= 300000 )
		{
			PRApplication.Instance.UpdateAchievement( ACHIEVEMENT_TOTAL_SCORE_300000 );
		}
		
		if( result.totalScore >= 500000 )
		{
			PRApplication.Instance.UpdateAchievement( ACHIEVEMENT_TOTAL_SCORE_500000 );
		}
		
		if( result.totalScore >= 1000000 )
		{
			PRApplication.Instance.UpdateAchievement( ACHIEVEMENT_TOTAL_SCORE_1000000 );
		}
		
		// A clear passes 1 to all ten clear achievements at once.
		if( result.gameData.IsClear() )
		{
			PRApplication.Instance.UpdateAchievement( ACHIEVEMENT_CLEAR_1, 1 );
			PRApplication.Instance.UpdateAchievement( ACHIEVEMENT_CLEAR_2, 1 );
			PRApplication.Instance.UpdateAchievement( ACHIEVEMENT_CLEAR_3, 1 );
			PRApplication.Instance.UpdateAchievement( ACHIEVEMENT_CLEAR_4, 1 );
			PRApplication.Instance.UpdateAchievement( ACHIEVEMENT_CLEAR_5, 1 );
			PRApplication.Instance.UpdateAchievement( ACHIEVEMENT_CLEAR_6, 1 );
			PRApplication.Instance.UpdateAchievement( ACHIEVEMENT_CLEAR_7, 1 );
			PRApplication.Instance.UpdateAchievement( ACHIEVEMENT_CLEAR_8, 1 );
			PRApplication.Instance.UpdateAchievement( ACHIEVEMENT_CLEAR_9, 1 );
			PRApplication.Instance.UpdateAchievement( ACHIEVEMENT_CLEAR_10, 1 );
		}
		
		// The grade is compared case-insensitively. Only F, C, B, A and S are reported, so any
		// other grade adds nothing.
		if( result.grade.ToUpper() == "F" )
		{
			PRApplication.Instance.UpdateAchievement( ACHIEVEMENT_FIRST_GRADE_F );
		}
		else if( result.grade.ToUpper() == "C" )
		{
			PRApplication.Instance.UpdateAchievement( ACHIEVEMENT_FIRST_GRADE_C );
		}
		else if( result.grade.ToUpper() == "B" )
		{
			PRApplication.Instance.UpdateAchievement( ACHIEVEMENT_FIRST_GRADE_B );
		}
		else if( result.grade.ToUpper() == "A" )
		{
			PRApplication.Instance.UpdateAchievement( ACHIEVEMENT_FIRST_GRADE_A );
		}
		else if( result.grade.ToUpper() == "S" )
		{
			PRApplication.Instance.UpdateAchievement( ACHIEVEMENT_FIRST_GRADE_S );
		}
	}
}
