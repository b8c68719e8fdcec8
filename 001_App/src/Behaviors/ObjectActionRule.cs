namespace Behaviors
{
    using System;

    /// <summary>
    /// ActionRule over plain message objects: runs the action and succeeds.
    /// </summary>
    public class ObjectActionRule : ActionRule<object>
    {
        public ObjectActionRule(Action<object> action) : base(action)
        {
        }
    }
}
