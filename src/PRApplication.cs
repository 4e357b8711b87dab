using UnityEngine;

/// <summary>
/// The game's application: joins the PR* models to the MS* singletons before the shared start-up
/// runs, and reports achievements and leaderboard scores to Google Play.
/// </summary>
public class PRApplication : MSApplication
{
	// Set when a show ends, so the main scene opens the result screen instead of the main view.
	public static bool IsResultView = false;

	public static new PRApplication Instance
	{
		get
		{
			if (dApplication.instance == null)
			{
				dApplication.instance = new PRApplication();
			}
			return (PRApplication)dApplication.instance;
		}
	}

	public PRApplication()
	{
	}

	public override void Awake()
	{
		// MSApplication.RefreshData and MSHttpPost go through the MS* instances, so the PR* models
		// take their places first.
		PRUI.Integrate();
		PRShop.Integrate();
		PRDeck.Integrate();
		PRCatalog.Integrate();
		_ = PRAccount.Instance;

		base.Awake();
	}

	#region GOOGLE PLAY
	public void UpdateAchievement(string id)
	{
		SA_Singleton<GooglePlayManager>.instance.UnlockAchievement(id);
	}

	public void UpdateAchievement(string id, int steps)
	{
		SA_Singleton<GooglePlayManager>.instance.IncrementAchievement(id, steps);
	}

	public void UpdateLeaderboard(string id, int score)
	{
		SA_Singleton<GooglePlayManager>.instance.SubmitScore(id, score);
	}
	#endregion
}
