/// <summary>
/// Ad location passed to the Chartboost calls.
/// </summary>
public enum Ht
{
	Xo
}
