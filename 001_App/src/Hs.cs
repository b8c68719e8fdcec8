/// <summary>
/// Chartboost settings: wy is the app id and wZ the app signature, set before the plugin starts.
/// </summary>
public static class Hs
{
	public static string wy;
	public static string wZ;
}
