// Stands in for Stan's Assets' SA_Singleton<T>: one lazily made instance of each Android plugin manager.
public static class SA_Singleton<T> where T : class, new()
{
	static T _instance;

	public static T instance
	{
		get { if (_instance == null) _instance = new T(); return _instance; }
	}
}
