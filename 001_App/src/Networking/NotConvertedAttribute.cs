using System;

namespace Networking
{
	/// <summary>
	/// Marks a type whose code the obfuscator must leave unchanged.
	/// </summary>
	[AttributeUsage(AttributeTargets.All, Inherited = false)]
	public sealed class NotConvertedAttribute : Attribute
	{
	}
}
