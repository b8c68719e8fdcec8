/*
 * Work item base whose reported data kind is fixed to Binary.
 */
namespace App.Actions
{
    public abstract class StandardWorkItem : App.Threading.WorkItemBase
    {
        public override App.Core.DataKind GetLength()
        {
            return App.Core.DataKind.Binary;
        }
    }
}
