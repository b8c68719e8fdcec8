namespace App.Core
{
	/// <summary>
	/// Policy a work item carries; no caller reads a value of it yet.
	/// </summary>
	public enum ExecutionPolicy
	{
	}
}
