/// <summary>
/// A dMonitor subscriber, alerted when its key fires.
/// </summary>
public interface dObserver
{
	void OnAlert();
}
