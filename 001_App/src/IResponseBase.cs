/// <summary>
/// Base of the HTTP replies.
/// </summary>
public interface IResponseBase
{
}
