namespace Views
{
    /// <summary>
    /// Manages the dialog for current offers in the market. Such a dialog allows to accept some specific offers
    /// and to ignore the others.
    /// </summary>
    public sealed class MarketOffersDialog : App.Actions.WidgetBase
    {
        /// <summary>
        /// Set only when the view loader completes; until then, calls just store offers.
        /// </summary>
        private bool loaded;
        /// <summary>
        /// Records whether the dialog should be visible, so OnViewLoaded applies a View or Root
        /// that came before loading finished.
        /// </summary>
        private bool allowed;
        private System.Collections.Generic.IList<Game2.Track> offers = new System.Collections.Generic.List<Game2.Track>();

        /// <param name="p_session">The session that owns the dialog.</param>
        /// <param name="p_dialogueId">Identifier of the dialog view to load.</param>
        public MarketOffersDialog(ISession p_session, string p_dialogueId) : base(p_session.GetName())
        {
            LoadView(p_dialogueId);
        }

        /// <summary>
        /// Allow dialog upcoming.
        /// </summary>
        public void View()
        {
            allowed = true;
            if (loaded)
            {
                // Rebuilds with the stored offers and clears the selection before the view is
                // shown.
                this.SetOffers(offers, false);
                this.ShowOffer(null, false);
                base.View().SetVisible(true);
            }
        }

        /// <summary>
        /// Disallow dialog upcoming.
        /// </summary>
        public void Root()
        {
            allowed = false;
            if (loaded) base.View().SetVisible(false);
        }

        /// <summary>
        /// Update currently opened dialog with new offers.
        /// </summary>
        /// <remarks>
        /// It may be used for refreshing offer status.
        /// </remarks>
        /// <param name="p_offers">All offers previously computed.</param>
        /// <param name="open">Open dialog</param>
        public void SetOffers(System.Collections.Generic.IList<Game2.Track> p_offers, bool open = true)
        {
            // Stored even while hidden or loading, so OnViewLoaded and View use the latest list.
            offers = p_offers;
            if (loaded && allowed)
            {
                var dialog = base.View().GetRequiredComponent<ApplicationViewMonoBehaviour.DialogueMarketOffersBase>(false) as ApplicationViewMonoBehaviour.DialogueMarketOffersBase;
                dialog.SetOfferGroups(offers);
                if (open == true) dialog.InitializeChildren();
            }
        }

        /// <summary>
        /// Update the currently opened dialog.
        /// </summary>
        /// <param name="p_le">The offer to refresh.</param>
        public void UpdateOffer(Game2.Track p_le)
        {
            // Unlike SetOffers, this rebuilds whenever the view is loaded, whether or not the
            // dialog is allowed.
            if (loaded)
            {
                var dialog = base.View().GetRequiredComponent<ApplicationViewMonoBehaviour.DialogueMarketOffersBase>(false) as ApplicationViewMonoBehaviour.DialogueMarketOffersBase;
                dialog.InitializeChildren();
            }
        }

        public void RefreshView(Game2.Track p_le)
        {
            // Passes no offer, so the selection is cleared.
            this.ShowOffer(null, true);
        }

        public void OnOfferChanged(Game2.Track p_le)
        {
            this.ShowOffer(null, true);
        }

        public void ShowOffer(Game2.Track p_le, bool open = true)
        {
            if (loaded)
            {
                var dialog = base.View().GetRequiredComponent<ApplicationViewMonoBehaviour.DialogueMarketOffersBase>(false) as ApplicationViewMonoBehaviour.DialogueMarketOffersBase;
                dialog.SelectOffer(p_le);
                if (open == true) dialog.InitializeChildren();
            }
        }

        /// <inheritdoc />
        protected override void NotifyReady()
        {
            base.View().SetVisible(false);
            base.View().SetLoading(true); var dialog = base.View().GetRequiredComponent<ApplicationViewMonoBehaviour.DialogueMarketOffersBase>(false)
                 as ApplicationViewMonoBehaviour.DialogueMarketOffersBase;
            dialog.SetOfferGroups(offers);
            // Subscribed before Load starts.
            base.View().GetLoader().OnLoadComplete += OnViewLoaded;
            base.View().GetLoader().Load(scope);
            base.NotifyReady();
        }

        private void OnViewLoaded(object sender, System.EventArgs e)
        {
            // The handler removes itself, so it runs only once.
            base.View().GetLoader().OnLoadComplete -= OnViewLoaded;

            // Set before the stored offers are applied, so calls from here on reach the view.
            loaded = true;
            var dialog = base.View().GetRequiredComponent<ApplicationViewMonoBehaviour.DialogueMarketOffersBase>(false) as ApplicationViewMonoBehaviour.DialogueMarketOffersBase;
            dialog.SetOfferGroups(offers);
            dialog.InitializeChildren();
            base.View().SetVisible(allowed);
        }
    }
}
