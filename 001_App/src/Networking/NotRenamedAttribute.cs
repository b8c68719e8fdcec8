using System;

namespace Networking
{
	/// <summary>
	/// Marks a type or member whose name the obfuscator must keep.
	/// </summary>
	[AttributeUsage(AttributeTargets.All, Inherited = false)]
	public sealed class NotRenamedAttribute : Attribute
	{
	}
}
