using UnityEngine;

namespace ZallaVan {
	/// <summary>
	/// Attribute to make serialized fields read-only in the inspector.
	/// </summary>
	public class ReadOnlyAttribute : PropertyAttribute
	{

	}
}
