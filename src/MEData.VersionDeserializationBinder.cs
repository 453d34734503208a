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

			return typeToDeserialize;
		}

		return null;
	}
}
