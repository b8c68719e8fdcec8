namespace Collections
{
	internal partial class BranchingRule
	{
		/// <summary>
		/// Closing step of the BranchingRule branches. Its steps are not in the code base, so it
		/// has none: it changes nothing and succeeds, so the sequences it ends go on.
		/// </summary>
		private sealed class BranchingRuleSteps :
			global::Behaviors.CompositeAny<global::Sessions.RuleContext2>
		{
			public BranchingRuleSteps(BranchingRule owner) : base()
			{
			}
		}
	}
}
