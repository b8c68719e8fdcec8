namespace Behaviors
{
    using System;

    /// <summary>
    /// ActionRule over plain message objects: runs the action and succeeds. A label, when given,
    /// names the rule.
    /// </summary>
    public class ObjectActionRule : ActionRule<object>
    {
        public ObjectActionRule(Action<object> action) : base(action)
        {
        }

        public ObjectActionRule(Action<object> action, string label) : base(action)
        {
            this.Label = label;
        }

        public string Label { get; private set; }
    }
}
