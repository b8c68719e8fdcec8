/*
 * Wraps a delegate as a work item that reports DataKind.Unknown and, on Execute, calls the
 * delegate only when GetSource() returns true and a delegate was supplied.
 */
namespace App.Actions
{
    using App.Core;

    public sealed class CallbackTask : App.Threading.WorkItemBase
    {
        private readonly System.Action callback;

        public override DataKind GetLength()
        {
            return DataKind.Unknown;
        }

        public CallbackTask( System.Action callback )
        {
            this.callback = callback;
        }

        public override void Execute()
        {
            if ( GetSource() && null != callback )
            {
                callback();
            }
        }
    }
}
