/*
 * Loads the widget for a single timed record and binds the record to the widget's row. It also
 * collects a unit for each material group's first component into a reward map. The view stays
 * disabled until its window component reports that loading is complete.
 */
using System;
using System.Collections.Generic;
using Algorithms;
using App.Actions;
using App.Scenes;
using App.Threading;
using Commands;
using Core;
using Models;
using Nodes;
using Sessions;

namespace Views
{
    public sealed class RewardItemLoader : WidgetBase
    {
        /// <summary>
        /// Prefix plus popId; public so that StoryRewardController can match it against the warning
        /// marker.
        /// </summary>
        public readonly String viewKey;
        private readonly ISession owner;
        private readonly TimedRecord record;

        public RewardItemLoader(ISession owner, TimedRecord record, String popId)
            : base(owner.GetName())
        {
            this.owner = owner;
            this.viewKey = Text2.Messages2.ViewPrefix() + popId;
            this.record = record;

            // Called after record is assigned, since NotifyReady reads it.
            this.LoadView(this.viewKey);
        }

        protected override void NotifyReady()
        {
            this.View().SetEnabled(false);
            this.View().SetAttached(true);

            // Row binding uses the record set in the constructor.
            IRowHandler row = this.View().FindComponent<IRowHandler>(false) as IRowHandler;
            row.BindQuest(this.record);

            IMapHandler map = this.View().FindComponent<IMapHandler>(true) as IMapHandler;
            // The map step is skipped when the view has no map component.
            if (map != null)
            {
                Dictionary<GroupRecord, Unit> itemMap = new Dictionary<GroupRecord, Unit>();
                foreach (GroupRecord group in this.record.GetContainer().Materials())
                {
                    // Groups without a Component-family item add no entry to the map.
                    Component2 component = Enumerables.FirstOrDefault<Component2>(((RequirementNode)group).GetItemsForFamily(ShortcutKey.Component));
                    // Each request's callback adds the returned unit under its group.
                    if (component != null)
                    {
                        ((IEntity)this.owner).GetTransform().Send(new ItemRequest { Item = component, Callback = unit => itemMap.Add(group, unit) });
                    }
                }
                map.SetRewards(itemMap);
            }

            // The handler is added before Load is called, and OnViewLoaded removes it so that it
            // runs once.
            this.View().WindowComponent().OnLoadComplete += this.OnViewLoaded;
            this.View().WindowComponent().Load(this.scope);
        }

        private void OnViewLoaded(object sender, EventArgs e)
        {
            this.View().WindowComponent().OnLoadComplete -= this.OnViewLoaded;
            this.View().SetEnabled(true);
        }
    }
}
