// Stands in for Stan's Assets' AndroidNotificationManager: records the local notifications scheduled and cancelled.
using System.Collections.Generic;

public class AndroidNotificationManager
{
	public readonly List<(string title, string message, int seconds)> Scheduled = new List<(string, string, int)>();
	public int CancelAllCount;

	public int ScheduleLocalNotification(string title, string message, int seconds)
	{
		Scheduled.Add((title, message, seconds));
		UnityEngine.Debug.Log("LocalNotification \"" + title + "\" in " + seconds + " s: " + message);
		return Scheduled.Count;
	}

	public void CancelAllLocalNotifications()
	{
		Scheduled.Clear();
		CancelAllCount++;
	}
}
