// Stands in for the parameter of an inspector delegate message: the value passed to the method.
[System.Serializable]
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
