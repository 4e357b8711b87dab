// Stands in for one message of the inspector delegate binding: a method name on a scene component or GameObject, with its parameter.
using System.Reflection;
using UnityEngine;

[System.Serializable]
public class DelegateMessage
{
	public Object target;
	public string method;
	public DelegateParameter parameter = new DelegateParameter();

	public DelegateMessage() { }

	public DelegateMessage(Object target, string method)
	{
		this.target = target;
		this.method = method;
	}

	// Calls the method on the target component (any access level), or SendMessage on a target GameObject; a fault is logged as Unity would.
	public void Send()
	{
		object value = parameter.value;
		if (target is GameObject go)
		{
			if (go == null) return;
			if (value == null) go.SendMessage(method); else go.SendMessage(method, value);
			return;
		}
		Component component = target as Component;
		if (component == null) return;
		for (System.Type type = component.GetType(); type != null; type = type.BaseType)
			foreach (MethodInfo m in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				ParameterInfo[] ps = m.GetParameters();
				if (m.Name != method || ps.Length > 1 || (ps.Length == 1 && value != null && !ps[0].ParameterType.IsInstanceOfType(value))) continue;
				try { m.Invoke(component, ps.Length == 0 ? null : new[] { value }); }
				catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
				return;
			}
	}
}
