using System.Globalization;

/// <summary>
/// Formatting in the device's culture.
/// </summary>
public static class CultureHelper
{
	/// <summary>
	/// string.Format with the current culture: "{0:C}" and 1.23 give "$1.23" in en-US.
	/// </summary>
	public static string FormatForCulture(string format, float value)
	{
		return string.Format(CultureInfo.CurrentCulture, format, value);
	}
}
