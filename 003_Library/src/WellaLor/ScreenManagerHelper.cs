/*
 * Finds derived types by reflection across every loaded assembly. An assembly that fails on some
 * types still contributes the ones that loaded, and abstract types and interfaces are skipped. The
 * query is lazy and runs again on each enumeration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace WellaLor
{
	public static class ScreenManagerHelper
	{
		/// <summary>Every concrete type of the domain's assemblies that derives from baseType.</summary>
		public static IEnumerable<Type> GetAllDerivedTypes(AppDomain domain, Type baseType)
		{
			return domain.GetAssemblies().SelectMany(assembly =>
			{
				try { return assembly.GetTypes(); }
				catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); }
			}).Where(t => t != baseType && !t.IsAbstract && baseType.IsAssignableFrom(t));
		}
	}
}
