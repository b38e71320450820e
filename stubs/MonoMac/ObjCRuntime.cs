// Stand-in for the MonoMac bindings (MonoMac.ObjCRuntime): maps the class names that nibs use
// to managed classes through their [Register] names.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MonoMac.Foundation;

namespace MonoMac.ObjCRuntime
{
	public static class Runtime
	{
		static readonly Dictionary<string, Type> s_Classes = new Dictionary<string, Type>();

		/// <summary>The managed class registered under name, or null.</summary>
		public static Type GetType(string name)
		{
			Type found;
			if (s_Classes.TryGetValue(name, out found))
				return found;

			foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try { types = assembly.GetTypes(); }
				catch (ReflectionTypeLoadException ex) { types = ex.Types.Where(t => t != null).ToArray(); }

				foreach (var type in types)
				{
					var register = type.GetCustomAttribute<RegisterAttribute>(false);
					bool isCocoa = type.Namespace != null && type.Namespace.StartsWith("MonoMac.", StringComparison.Ordinal);
					if ((register != null && (register.Name ?? type.Name) == name) || (isCocoa && type.Name == name))
						found = type;
				}
				if (found != null)
					break;
			}
			if (found != null)
				s_Classes[name] = found;
			return found;
		}
	}
}
