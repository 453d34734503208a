using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;

public sealed class VersionDeserializationBinder : SerializationBinder
{
	public VersionDeserializationBinder()
		: base()
	{
	}

	public override Type BindToType(string assemblyName, string typeName)
	{
		if (!string.IsNullOrEmpty(assemblyName) &&
			!string.IsNullOrEmpty(typeName))
		{
			Type typeToDeserialize = null;
			string fileAssemblyName = assemblyName;

			// A type found in the executing assembly is used first, whatever assembly or version
			// the file names.
			assemblyName = Assembly.GetExecutingAssembly().FullName;

			// The following line of code returns the type.
			typeToDeserialize = Type.GetType(String.Format("{0}, {1}",
				typeName, assemblyName));

			if (typeToDeserialize != null)
				return typeToDeserialize;
			// else where the file names it, if it is allowed
			typeToDeserialize = Type.GetType(String.Format("{0}, {1}",
				typeName, fileAssemblyName));
			// Otherwise only types that pass IsAllowed are accepted. Null or empty names also fall
			// through to the exception.
			if (IsAllowed(typeToDeserialize))
				return typeToDeserialize;
		}

		// any other type is refused: a save file can't make any other object
		throw new SerializationException("Type not allowed in a save file: " + typeName);
	}

	// besides this assembly's types: primitives, strings, and the framework's generic collections over allowed types
	private static bool IsAllowed(Type a_type)
	{
		if (a_type == null)
			return false;
		if (a_type.Assembly == Assembly.GetExecutingAssembly() || a_type.IsPrimitive || a_type == typeof(string))
			return true;
		// The type arguments are checked recursively. For example, List<int> passes, but
		// List<object> is refused because object is neither primitive, string nor from this
		// assembly.
		return a_type.IsGenericType && a_type.Namespace == "System.Collections.Generic" &&
			(a_type.Assembly == typeof(List<>).Assembly || a_type.Assembly == typeof(SortedDictionary<,>).Assembly) &&
			Array.TrueForAll(a_type.GetGenericArguments(), IsAllowed);
	}
}
