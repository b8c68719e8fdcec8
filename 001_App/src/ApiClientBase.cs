/// <summary>
/// Base of the clients that talk to a web service of their own.
/// </summary>
public abstract class ApiClientBase
{
}
