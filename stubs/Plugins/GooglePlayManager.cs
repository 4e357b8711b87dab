// Stands in for Stan's Assets' GooglePlayManager: records the Play Games screens opened, achievements and scores.
using System.Collections.Generic;

public class GooglePlayManager
{
	public int LeaderBoardsUIShown;
	public int AchievementsUIShown;
	public readonly List<string> UnlockedAchievements = new List<string>();
	public readonly Dictionary<string, int> AchievementSteps = new Dictionary<string, int>();
	public readonly List<(string leaderboardId, long score)> SubmittedScores = new List<(string, long)>();

	public void ShowLeaderBoardsUI() { LeaderBoardsUIShown++; }
	public void ShowAchievementsUI() { AchievementsUIShown++; }

	public void UnlockAchievement(string id)
	{
		if (!UnlockedAchievements.Contains(id)) UnlockedAchievements.Add(id);
	}

	public void IncrementAchievement(string id, int steps)
	{
		AchievementSteps.TryGetValue(id, out int done);
		AchievementSteps[id] = done + steps;
	}

	public void SubmitScore(string leaderboardId, long score) { SubmittedScores.Add((leaderboardId, score)); }
}
