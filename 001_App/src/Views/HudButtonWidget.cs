/*
 * A HUD widget for one NodeGroup2. Its view name is a prefix plus the node's display name. When
 * ready, it hooks every ButtonHudEventBase in the content to HandleHudEvent, gives each
 * WidgetMultiSpriteBase the node's parent as value source, looks up an optional IEntryWriter and
 * attaches itself to the HintController. HUD events become HintController calls that take their
 * string arguments from the button. Quest-state changes are forwarded to the entry writer when one
 * exists. Back deactivates the controller.
 */
using static LifeViewMonoBehaviour;

using Algorithms;
using Logging;
using App.Core;
using Core;
using App.Views;

using global::Life.Unity.Utility;
using App.Actions;
using App.Scenes;
using Nodes;
using Text2;

namespace Views
{
    public sealed class HudButtonWidget : WidgetBase
    {
        private readonly HintController hintController;
        private readonly NodeGroup2 node;
        private readonly string webUrl;
        /// <summary>
        /// Null when the view has no IEntryWriter; each use checks for that.
        /// </summary>
        private IEntryWriter entryWriter;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public HudButtonWidget(HintController hintController, NodeGroup2 node, string webUrl)
            : base(((ViewMediator<HintController>)hintController).GetName())
        {
            this.hintController = hintController;
            this.node = node;
            this.webUrl = webUrl;

            LoadView(Messages2.IS() + ((Sessions.RequirementNode)node.GetNode()).DisplayName);
        }

        /// <summary>
        /// オーバーライド
        /// </summary>
        protected override void NotifyReady()
        {
            // The window component gets the scope before the content is searched and hooked.
            base.View().WindowComponent().A(scope);

            var content = ((Table<WidgetWindow, WidgetWindowBase>)base.View()).B().gameObject;
            var objs = UnityGameObjectHelper.FindComponentsRecursively<LifeViewMonoBehaviour.ButtonHudEventBase>(content, true);
            foreach (var obj in objs)
            {
                obj.EventCallbacks += HandleHudEvent;
            }

            // Runs ApplyValueSource on each WidgetMultiSpriteBase under the content transform.
            UnityBehaviourHelper<LifeViewMonoBehaviour.WidgetMultiSpriteBase>.Call(content.transform, ApplyValueSource);

            this.entryWriter = base.View().FindComponent<IEntryWriter>(true) as IEntryWriter;

            ((ViewMediator<HintController>)this.hintController).Attach(this);
        }

        internal void View()
        {
            base.View().SetAttached(true);
        }

        internal void NotifyListener(TimedRecord record, Quality quality)
        {
            if (this.entryWriter != null)
            {
                this.entryWriter.OnQuestStateChanged(record, quality);
            }
        }

        internal void IgnoreEvent(TimedRecord record, GroupRecord state)
        {
        }

        /// <summary>
        /// Cases read args by index without checks, so buttons must supply at least one argument,
        /// or two for OpenShopPopupCategory; only OpenWeb copes with an empty array.
        /// </summary>
        private void HandleHudEvent(ButtonHudEventBase.HudEvent hudEvent, string[] args)
        {
            switch (hudEvent)
            {
                case ButtonHudEventBase.HudEvent.OpenShopPopup:
                    // No category, so the entry is shown without a category filter.
                    this.hintController.ShowEntry(args[0], null);
                    break;
                case ButtonHudEventBase.HudEvent.OpenShopPopupCategory:
                    this.hintController.ShowEntry(args[0], args[1]);
                    break;
                case ButtonHudEventBase.HudEvent.OpenQuestBook:
                    this.hintController.ShowInfo(args[0]);
                    if (this.entryWriter != null)
                    {
                        // Runs after ShowInfo, and only when an entry writer was found.
                        this.entryWriter.GetPropertyBag();
                    }
                    break;
                case ButtonHudEventBase.HudEvent.OpenOptions:
                    this.hintController.SetTag(args[0]);
                    break;
                case ButtonHudEventBase.HudEvent.OpenInventory:
                    // Every argument is passed on, so any count is accepted.
                    this.hintController.ShowItemsMessage(args);
                    break;
                case ButtonHudEventBase.HudEvent.OpenWeb:
                    // Falls back to the stored URL when no argument or an empty first argument is
                    // given; an args of [""] opens webUrl.
                    if (args.Length == 0 || string.IsNullOrEmpty(args[0]))
                    {
                        this.hintController.ShowDetails(this.webUrl);
                    }
                    else
                    {
                        this.hintController.ShowDetails(args[0]);
                    }
                    break;
                case ButtonHudEventBase.HudEvent.OpenHelp:
                    this.hintController.GetName();
                    break;
            }
        }

        protected override bool HandleBack()
        {
            this.hintController.Deactivate();

            return true;
        }

        private void ApplyValueSource(LifeViewMonoBehaviour.WidgetMultiSpriteBase comp)
        {
            // Each sprite widget reads from the node's parent, not from the node itself.
            comp.SetValueSource(((Sessions.MessageBase)this.node).GetParent());
        }
    }
}
