/*
 * Declares DefaultRule, which inherits BranchingRule's tree without changes.
 */
namespace Nodes
{
	internal sealed class DefaultRule :
		global::Collections.BranchingRule
	{
	}
}
