using System.Collections.Generic;

/// <summary>
/// Per-transport request settings: headers sent with every request and the timeout in
/// milliseconds (0 or less waits without limit).
/// </summary>
public interface IRequestTransport
{
    IDictionary<string, string> Headers();

    int A();
}
