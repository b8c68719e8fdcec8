/*
 * Base class for reward panels. It keeps a parent session and a panel key, exposes the window
 * publicly, and turns the back action into a Back trigger.
 */
using System;
using App.Actions;
using App.Scenes;
using App.Views;
using Game2;

namespace Views
{
    public abstract class RewardPanelBase : WidgetBase
    {
        protected readonly ISession parentScope;
        protected readonly String panelKey;

        public RewardPanelBase(ISession parentScope, ContactPresenter presenter, String popId) : base(presenter)
        {
            this.parentScope = parentScope;
            this.panelKey = popId;
        }

        /// <summary>
        /// Re-declared with new, so callers get the base window through this type.
        /// </summary>
        public new WidgetWindow View()
        {
            return base.View();
        }

        protected new void Root()
        {
            // Only a ViewNavigator parent has GetTag called; with any other parent this method
            // does nothing.
            if (this.parentScope is ViewNavigator)
            {
                (this.parentScope as ViewNavigator).GetTag();
            }
        }

        /// <summary>
        /// Returns true after raising Back, so the back action counts as handled here.
        /// </summary>
        protected override Boolean HandleBack()
        {
            this.RaiseTrigger(this, new PayloadEventArgs(ButtonAction.Back));
            return true;
        }
    }
}
