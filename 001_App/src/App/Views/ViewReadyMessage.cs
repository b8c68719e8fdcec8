/*
 * Data model carrying a selected view, its owner node and its tag; ViewPresenter dispatches it
 * when SceneObjectManager reports a selection. The setters are private, so values are fixed at
 * construction.
 */
namespace App.Views
{
    public sealed class ViewReadyMessage : App.Actions.DataModel<ViewReadyMessage>
    {
        public ViewReadyMessage(Game2.ButterflyBody view, Handlers.QuantifiedNode location, string label)
        {
            this.View = view;
            this.Location = location;
            this.Label = label;
        }

        public Game2.ButterflyBody View
        {
            get { return this.view; }
            private set { this.view = value; }
        }

        public Handlers.QuantifiedNode Location
        {
            get { return this.location; }
            private set { this.location = value; }
        }

        public string Label
        {
            get { return this.label; }
            private set { this.label = value; }
        }

        private Game2.ButterflyBody view;
        private Handlers.QuantifiedNode location;
        private string label;
    }
}
