/*
 * Abstract work item base whose GetLength always reports DataKind.Text.
 */
namespace App.Actions
{
    using App.Core;

    public abstract class SimpleTask : App.Threading.WorkItemBase
    {
        public override DataKind GetLength()
        {
            return DataKind.Text;
        }
    }
}
