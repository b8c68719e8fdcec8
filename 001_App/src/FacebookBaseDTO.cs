/*
 * Data holders for a friends response, holding a friend list with next and previous paging values;
 * each prints itself as indented JSON through the base class.
 */
using System.Collections.Generic;
using System.Reflection;
using Prime31;

[Obfuscation( Exclude = true )]
public class FacebookBaseDTO
{
	public override string ToString()
	{
		// The ?? fallback returns an empty string instead of null when the printer yields null.
		return JsonFormatter.prettyPrint( Json.encode( this ) ) ?? string.Empty;
	}
}


[Obfuscation( Exclude = true )]
public class FacebookFriendsResult : FacebookBaseDTO
{
	public FacebookResultsPaging paging;
	public List<FacebookFriend> data = new List<FacebookFriend>();
}


[Obfuscation( Exclude = true )]
public class FacebookResultsPaging : FacebookBaseDTO
{
	public string next;
	public string previous;
}


[Obfuscation( Exclude = true )]
public class FacebookFriend : FacebookBaseDTO
{
	public string name;
	public string id;
}
