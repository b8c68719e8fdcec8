namespace App.Core
{
	/// <summary>
	/// State of a unit of work. 0, the default, has no name and means not started yet.
	/// </summary>
	public enum WaitResult
	{
		DY = 1,
		Dy,
		DZ,
		Dz,
		dA,
		Done,
		Waiting
	}
}
