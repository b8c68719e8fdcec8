namespace Commands
{
	/// <summary>
	/// Marks the exceptions in which a command handler wraps its failures.
	/// </summary>
	public interface ICommandFault
	{
	}
}
