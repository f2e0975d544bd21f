using System;
using System.Reflection;

/// <summary>Sets and reads the private fields that the Inspector or a scene would fill.</summary>
internal static class Part3Fields
{
	const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

	static FieldInfo Find(Type type, string name)
	{
		for (var t = type; t != null; t = t.BaseType)
		{
			var f = t.GetField(name, All);
			if (f != null) return f;
		}
		throw new MissingFieldException(type.Name, name);
	}

	public static T Set<T>(this T target, string name, object value) where T : class
	{
		Find(target.GetType(), name).SetValue(target, value);
		return target;
	}

	public static void SetStatic(Type type, string name, object value) => Find(type, name).SetValue(null, value);
	public static object Get(object target, string name) => Find(target.GetType(), name).GetValue(target);
	public static object GetStatic(Type type, string name) => Find(type, name).GetValue(null);
}
