/*
 * Data model describing a placement at a location node: data set, title, caption and offset, with
 * DefaultOffset starting as DirectionOffsets.UpBack; ViewPresenter subscribes to its event key.
 */
namespace App.Views
{
    public sealed class PlaceDataMessage : App.Actions.DataModel<PlaceDataMessage>
    {
        public Handlers.QuantifiedNode Location;
        public Life.Unity.Model.ViewCustomDataSet DataSet;
        public string Title;
        public string Caption;
        public Common2.ClientConfig Offset;
        public Common2.ClientConfig DefaultOffset = DirectionOffsets.UpBack;
    }
}
