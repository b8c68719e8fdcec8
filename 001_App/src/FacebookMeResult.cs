using System.Reflection;

/// <summary>
/// The logged-in user as GetMe requests it (only the id field). Field names must match the
/// response's JSON keys, since decoding fills fields by name.
/// </summary>
[Obfuscation( Exclude = true )]
public class FacebookMeResult : FacebookBaseDTO
{
	public string id;
}
