using UnityEngine;

public static class ComponentExtensions
{
	/// <summary>
	/// The names from the root down to the component's object, joined with "/", for log lines.
	/// </summary>
	public static string GetHierarchyName(this Component component)
	{
		var name = component.name;
		for (var parent = component.transform.parent; parent != null; parent = parent.parent)
		{
			name = parent.name + "/" + name;
		}
		return name;
	}
}
