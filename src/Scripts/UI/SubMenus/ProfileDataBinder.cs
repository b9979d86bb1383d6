using System;
using System.Runtime.Serialization;

// Lets a character profile file make only the types a CharacterFile holds; any other type in a file is refused.
public class ProfileDataBinder : SerializationBinder
{
	static readonly Type[] _profileTypes =
	{
		typeof(CharacterFile), typeof(PlayerAppearance_Profile), typeof(ColorAdjustShader_Profile), typeof(PlayerStats_Profile), typeof(AttributeStruct),
		typeof(PlayerCasting_SkillsProfile), typeof(SkillStruct), typeof(ItemData), typeof(StatStruct),
		typeof(string), typeof(bool), typeof(int), typeof(float)
	};

	/// <summary>
	/// Only the full type name is matched; assemblyName is ignored, so the same type from any
	/// assembly is accepted.
	/// </summary>
	public override Type BindToType(string assemblyName, string typeName)
	{
		foreach (Type _type in _profileTypes)
		{
			if (typeName == _type.FullName)
				return _type;

			// One-dimensional arrays of a listed type are accepted too, as with ItemData[]; arrays
			// of arrays are not.
			if (typeName == _type.MakeArrayType().FullName)
				return _type.MakeArrayType();
		}

		throw new SerializationException("Profile files may not hold the type " + typeName);
	}
}
