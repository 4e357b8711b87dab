// Stands in for the parameter of an inspector delegate message: the value passed to the method.
public class DelegateParameter
{
	public object value;
	public System.Type type;

	public void SetValue(object value, System.Type type)
	{
		this.value = value;
		this.type = type;
	}
}
