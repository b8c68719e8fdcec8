/*
 * Opens a CountdownDialog for each tracked entity announced by TrackedItemMarker and closes it on
 * TrackedItemFlag, with dialogs keyed by entity. A click on a dialog button of kind TU sends
 * TrackedItemLabel for that entity, which SelectionController turns into its screen.
 * CountdownDialog loads its window from the formatted URL and stays disabled until the window
 * reports its load as complete. It also sets a placeholder on the dialogue whose value comes from
 * the entity's remaining seconds.
 */
using System;
using Life.Unity.Utility;

namespace Features
{
    internal sealed class DialogManager : Nodes.ViewMediator<DialogManager>
    {
        /// <summary>
        /// Filled by string.Format with the parent's DisplayName to build the URL each dialog
        /// loads.
        /// </summary>
        private readonly string titleFormat = Text2.Messages2.gu();

        private System.Collections.Generic.Dictionary<Nodes.EntityBase, Views.CountdownDialog> dialogs = new System.Collections.Generic.Dictionary<Nodes.EntityBase, Views.CountdownDialog>();

        public DialogManager()
        {
        }

        public override void Activate()
        {
            ((App.Actions.Context<DialogManager>)this).B().Attach((App.Threading.IEntity)this, new string[]
            {
                App.Actions.EventKey<TrackedItemMarker>.BCc,
                App.Actions.EventKey<TrackedItemFlag>.BCc
            });
        }

        public override void HandleMessage(App.Threading.IMessage pEvent)
        {
            if (App.Actions.EventKey<TrackedItemMarker>.BCc == ((App.Threading.IMessage)pEvent).GetKey())
            {
                TrackedItemMarker tMarker = pEvent as TrackedItemMarker;
                this.OpenDialog(tMarker.Target);
                return;
            }
            if (App.Actions.EventKey<TrackedItemFlag>.BCc == ((App.Threading.IMessage)pEvent).GetKey())
            {
                TrackedItemFlag tFlag = pEvent as TrackedItemFlag;
                this.CloseDialog(tFlag.Target);
            }
        }

        public override void GetSettings()
        {
            base.GetSettings();
        }

        public override void GetContext()
        {
            // The keys are copied into a list first, because CloseDialog removes from dialogs
            // while the loop runs.
            global::Algorithms.Enumerables.i<Nodes.EntityBase>(this.dialogs.Keys).ForEach(new System.Action<Nodes.EntityBase>(this.ReleaseDialog));
            base.GetContext();
        }

        /// <summary>
        /// Entities whose parent has no DisplayName get no dialog, and a second marker for the same
        /// entity is ignored.
        /// </summary>
        private void OpenDialog(Nodes.EntityBase pTask)
        {
            if (string.IsNullOrEmpty(pTask.GetParent().DisplayName))
            {
                return;
            }
            if (this.dialogs.ContainsKey(pTask))
            {
                return;
            }

            Views.CountdownDialog p = new Views.CountdownDialog(this.GetName(), string.Format(this.titleFormat, pTask.GetParent().DisplayName), pTask);
            ((App.Actions.WidgetBase)p).AddItemsChangedHandler(new System.EventHandler<Game2.PayloadEventArgs>(this.OnButtonClicked));
            this.dialogs.Add(pTask, p);
        }

        private void CloseDialog(Nodes.EntityBase pTask)
        {
            if (!this.dialogs.ContainsKey(pTask))
            {
                return;
            }
            // The dialog is disposed before its entry is removed, so no entry remains that points
            // at a disposed dialog.
            this.dialogs[pTask].Dispose();
            this.dialogs.Remove(pTask);
        }

        /// <summary>
        /// Only TU clicks matter. The payload is cast to an entity, and the TrackedItemLabel
        /// carries no Label, so SelectionController titles its screen with the parent's
        /// DisplayName.
        /// </summary>
        private void OnButtonClicked(object pSender, Game2.PayloadEventArgs pEventArg)
        {
            Game2.ButtonAction ar = pEventArg.GetSource();
            if (ar != Game2.ButtonAction.TU)
            {
                return;
            }
            Nodes.EntityBase nQ = pEventArg.GetPayload() as Nodes.EntityBase;
            ((Logging.Dispatcher)((App.Actions.Context<DialogManager>)this).B()).A((App.Threading.IMessage)new TrackedItemLabel
            {
                Target = nQ
            });
        }

        private void ReleaseDialog(Nodes.EntityBase pTask)
        {
            this.CloseDialog(pTask);
        }
    }
}

namespace Views
{
    public sealed class CountdownDialog : App.Actions.WidgetBase
    {
        private LifeViewMonoBehaviour.DialogueBase dialogue;

        private Nodes.EntityBase task;

        private UIRepositionGrid grid;

        private static System.Func<LifeViewMonoBehaviour.ButtonCustomEventBase, bool> isTrackButton;

        public CountdownDialog(App.Actions.ContactPresenter pScene, string pUIURL, Nodes.EntityBase pTask) : base(pScene)
        {
            this.task = pTask;
            base.LoadView(pUIURL);
        }

        /// <summary>
        /// Clears the entity and disposes the base widget, then repositions the grid if NotifyReady
        /// attached this window to one.
        /// </summary>
        public override void Dispose()
        {
            this.task = null;
            base.Dispose();
            if (null != this.grid)
            {
                this.grid.Reposition();
            }
            this.grid = null;
        }

        /// <summary>
        /// The view is kept disabled until HandleLoadComplete runs.
        /// </summary>
        protected override void NotifyReady()
        {
            this.View().SetEnabled(false);
            this.View().SetAttached(true);
            this.dialogue = (this.View().WindowComponent() as LifeViewMonoBehaviour.DialogueBase);
            // Every button whose OnClickEvent is TU gets the entity as its ObjectParameter;
            // DialogManager.OnButtonClicked expects the payload of a TU click to be an EntityBase.
            LifeViewMonoBehaviour.ButtonCustomEventBase[] tButtonComponents = Life.Unity.Utility.UnityComponentHelper.FindComponentsRecursively<LifeViewMonoBehaviour.ButtonCustomEventBase>(this.dialogue, true);
            if (CountdownDialog.isTrackButton == null)
            {
                CountdownDialog.isTrackButton = new Func<LifeViewMonoBehaviour.ButtonCustomEventBase, bool>(CountdownDialog.IsTrackButton);
            }
            foreach (LifeViewMonoBehaviour.ButtonCustomEventBase current in global::Algorithms.Enumerables.H<LifeViewMonoBehaviour.ButtonCustomEventBase>((System.Collections.Generic.IEnumerable<LifeViewMonoBehaviour.ButtonCustomEventBase>)tButtonComponents, CountdownDialog.isTrackButton))
            {
                current.ObjectParameter = this.task;
            }
            // Only a dialogue without a UIAdvancedAnchor is moved under the root object and laid
            // out by that object's UIRepositionGrid. The window is renamed using the parent's
            // Score before the grid repositions.
            if (null == Life.Unity.Utility.UnityComponentHelper.FindComponentRecursively<UIAdvancedAnchor>(this.dialogue, true))
            {
                UnityEngine.GameObject tRootGameObject = UnityEngine.GameObject.Find(Text2.Messages2.aCp());
                if (null != tRootGameObject)
                {
                    this.grid = UnityGameObjectHelper.FindComponent<UIRepositionGrid>(tRootGameObject, true);
                    if (null != this.grid)
                    {
                        ((UnityEngine.Object)((App.Core.Table<App.Views.WidgetWindow, LifeViewMonoBehaviour.WidgetWindowBase>)this.View()).B()).name = string.Format(Text2.Messages2.aCQ(), ((Core.ModelEntity)this.task.GetParent()).Score);
                        ((UnityEngine.Component)((App.Core.Table<App.Views.WidgetWindow, LifeViewMonoBehaviour.WidgetWindowBase>)this.View()).B()).transform.parent = tRootGameObject.transform;
                        this.grid.Reposition();
                    }
                }
            }
            // The placeholder gets its value from GetRemainingSeconds, not from a fixed number.
            this.dialogue.GetPropertyBag().SetValue(Text2.Messages2.VK(), Core.PlaceholderExtensions.ToPlaceholder(this.dialogue, new Func<object, object>(this.GetRemainingSeconds)));
            this.View().WindowComponent().OnLoadComplete += new EventHandler<EventArgs>(this.HandleLoadComplete);
            this.View().WindowComponent().A(this.scope);
            base.NotifyReady();
        }

        /// <summary>
        /// Runs once: it unsubscribes itself before enabling the view.
        /// </summary>
        private void HandleLoadComplete(object sender, EventArgs e)
        {
            this.View().WindowComponent().OnLoadComplete -= new EventHandler<EventArgs>(this.HandleLoadComplete);
            this.View().SetEnabled(true);
        }

        /// <summary>
        /// Returns false for every back request.
        /// </summary>
        protected override bool HandleBack()
        {
            return false;
        }

        private static bool IsTrackButton(LifeViewMonoBehaviour.ButtonCustomEventBase pCustomComponent)
        {
            return Game2.ButtonAction.TU == pCustomComponent.OnClickEvent;
        }

        /// <summary>
        /// Takes the entity's bonus value minus the context's GetTotalBytes value, floored at zero,
        /// and reads it as TimeSpan ticks of 100 ns. For example, a difference of 25,000,000 is 2.5
        /// s, returned as 2 because the cast to long truncates.
        /// </summary>
        private object GetRemainingSeconds(object pUserToken)
        {
            long value = ((Configuration.TrackerBase)this.scope).Context().GetTotalBytes();
            long ticks = System.Math.Max(0L, this.task.GetBonus() - value);
            return (long)System.TimeSpan.FromTicks(ticks).TotalSeconds;
        }
    }
}
