using Life.Unity.Model;

namespace Game2
{
    /// <summary>
    /// A view component that reads the custom data set it is shown with.
    /// </summary>
    public interface IDialogueTriggers
    {
        void A(ViewCustomDataSet data);
    }
}
