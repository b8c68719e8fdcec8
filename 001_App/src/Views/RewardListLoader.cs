/*
 * Loads the list widget that shows every quest-category record of the scope's context. The loader
 * stays registered with the scope catalog while it loads, and the view is enabled once its window
 * component finishes loading.
 */
using System;
using System.Collections.Generic;
using Algorithms;
using App.Actions;
using App.Scenes;
using Configuration;
using Core;
using Models;
using Nodes;

namespace Views
{
    public sealed class RewardListLoader : WidgetBase
    {
        private readonly string viewKey;

        public RewardListLoader(ContactPresenter presenter, string popId) : base(presenter)
        {
            // Registered before LoadView; it is unregistered in OnViewLoaded and in Dispose.
            this.scope.Catalog().Register(this);
            this.viewKey = Text2.Messages2.ViewPrefix() + popId;
            this.LoadView(this.viewKey);
        }

        public override void Dispose()
        {
            this.scope.Catalog().Unregister(this);
            base.Dispose();
        }

        protected override void NotifyReady()
        {
            IListHandler popLoad = this.View().FindComponent<IListHandler>(false) as IListHandler;
            NLListDescriptor39 records = ((TrackerBase)this.scope).Context().Segments();
            // Keeps records whose container category is Quest. For example, of three segments with
            // one quest container, one record is listed.
            List<TimedRecord> popList = Enumerables.ToList<TimedRecord>(Enumerables.Where<TimedRecord>(records, record => ((ModelEntity)record.GetContainer()).Category == ShortcutKey.Quest));
            popLoad.SetQuests(popList);
            // Disabled until OnViewLoaded re-enables it.
            this.View().SetEnabled(false);
            this.View().SetAttached(true);
            this.View().WindowComponent().OnLoadComplete += this.OnViewLoaded;
            this.View().WindowComponent().Load(this.scope);
        }

        private void OnViewLoaded(object sender, EventArgs e)
        {
            this.View().WindowComponent().OnLoadComplete -= this.OnViewLoaded;
            this.View().SetEnabled(true);
            // Leaves the catalog once loading is complete.
            this.scope.Catalog().Unregister(this);
        }
    }
}
