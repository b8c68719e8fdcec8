namespace Game2
{
    /// <summary>
    /// Base of the rule sets whose nodes send through an entity context (ActorNodeBase,
    /// RuleDefinition, ActorStateBase, EntityHandlerBase). A() returns that context; each owner
    /// supplies its own.
    /// </summary>
    public abstract class RuleBase
    {
        public abstract App.Threading.IEntityContext A();
    }
}
