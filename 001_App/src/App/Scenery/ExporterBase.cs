namespace App.Scenery
{
	/// <summary>
	/// Base of the exporters that write records into a stream.
	/// </summary>
	public abstract class ExporterBase
	{
	}
}
