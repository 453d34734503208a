using System;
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

			assemblyName = Assembly.GetExecutingAssembly().FullName;

			// The following line of code returns the type.
			typeToDeserialize = Type.GetType(String.Format("{0}, {1}",
				typeName, assemblyName));

			if (typeToDeserialize != null)
				return typeToDeserialize;
		}

		// only this assembly's types are read: a save file can't make any other object
		throw new SerializationException("Type not allowed in a save file: " + typeName);
	}
}
