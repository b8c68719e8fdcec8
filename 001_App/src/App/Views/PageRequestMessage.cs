/*
 * Data model with a location node and a label; ViewPresenter subscribes to its event key.
 */
namespace App.Views
{
    public sealed class PageRequestMessage : App.Actions.DataModel<PageRequestMessage>
    {
		public Handlers.QuantifiedNode Location;
        public string Label;
    }
}
