/// <summary>
/// A model or UI manager that PRApplication joins into the application at start-up.
/// </summary>
public interface dAdapter
{
	void Integration();
}
