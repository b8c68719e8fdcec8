/*
 * A widget around a WidgetWindow group. It loads its view from a fixed resource name and
 * republishes button clicks from that view as DialogActionEventArgs. SetActive2 attaches or
 * detaches the group under webUrl and stores the wanted visibility in pendingActive. NotifyReady
 * runs once the view is ready: it hides the content object, hooks every ButtonCustomEventBase,
 * applies the stored visibility and registers with the root view. View() reads the stored value
 * back.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using static LifeViewMonoBehaviour;

using Algorithms;
using Logging;
using App.Core;
using Core;
using App.Views;

using global::Life.Unity.Utility;
using App.Actions;
using Game2;
using Text2;

namespace Views
{
    public sealed class DialogWindow : WidgetBase
    {
        /// <summary>
        /// A multicast delegate; Combine and Remove build new instances, so each add or remove
        /// replaces the field.
        /// </summary>
        private EventHandler<DialogActionEventArgs> actionHandlers;

        public void AddItemsChangedHandler(EventHandler<DialogActionEventArgs> value)
        {
            this.actionHandlers = (EventHandler<DialogActionEventArgs>)Delegate.Combine(this.actionHandlers, value);
        }

        public void RemoveItemsChangedHandler(EventHandler<DialogActionEventArgs> value)
        {
            // Removing a handler that was never added leaves the list unchanged.
            this.actionHandlers = (EventHandler<DialogActionEventArgs>)Delegate.Remove(this.actionHandlers, value);
        }

        private readonly ISession rootView;
        private readonly WidgetWindow group;
        private readonly string webUrl;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DialogWindow(ISession rootView, WidgetWindow group, string webUrl)
            : base(rootView.GetName())
        {
            this.rootView = rootView;
            this.group = group;
            this.webUrl = webUrl;

            LoadView(Messages2.aCT());
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        public bool View()
        {
            // An unset value counts as hidden.
            return this.pendingActive.HasValue && this.pendingActive.Value;
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        public void SetActive2(bool value)
        {
            // Showing attaches the group window under the URL group on the scope, and hiding
            // detaches it.
            if (value)
            {
                this.scope.Catalog().AddChildWidget(this.group, this.webUrl);
            }
            else
            {
                this.scope.Catalog().DetachWidget(this.group);
            }
            // Stored before the view calls so NotifyReady and View() see the latest request.
            this.pendingActive = value;

            base.View().SetAttached(value);

            base.View().SetEnabled(value);
        }

        /// <summary>
        /// オーバーライド
        /// </summary>
        protected override void NotifyReady()
        {
            // The content object of the loaded window is the root for the button search below.
            var content = ((Table<WidgetWindow, WidgetWindowBase>)base.View()).B().gameObject;

            // Deactivated here whatever visibility was requested; showing goes through attachment
            // and enabling instead.
            UnityUIHelper.SetActive(content, false);

            //イベント設定
            var objs = UnityGameObjectHelper.FindComponentsRecursively<LifeViewMonoBehaviour.ButtonCustomEventBase>(content, true);
            foreach (var obj in objs)
            {
                // Each button found under the content raises RaiseAction, so adding buttons to the
                // view needs no code change.
                obj.OnTriggerEvent += RaiseAction;
            }

            base.View().WindowComponent().A(scope);
            // Replays the visibility stored by SetActive2, including a request made before the
            // view was ready.
            base.View().OnActiveChanged(this.View());
            base.View().SetAttached(this.View());

            this.rootView.Attach(this);
        }

        private void RaiseAction(object sender, PayloadEventArgs e)
        {
            // Copied to a local so the null check and the call use the same delegate even if a
            // handler unsubscribes in between.
            var handlers = this.actionHandlers;
            if (handlers != null)
            {
                // Only the button's source and label are passed on; the original sender is
                // replaced by this window.
                handlers(this, new DialogActionEventArgs(e.GetSource(), e.GetLabel()));
            }
        }

        /// <summary>
        /// Setters are private, so the action and payload are fixed at construction.
        /// </summary>
        public class DialogActionEventArgs : EventArgs
        {
            private ButtonAction action;
            private string payload;

            public DialogActionEventArgs(ButtonAction action, string payload)
            {
                this.SetAction(action);

                this.SetPayload(payload);
            }

            [global::System.Runtime.CompilerServices.SpecialName]
            public ButtonAction GetAction()
            {
                return this.action;
            }

            [global::System.Runtime.CompilerServices.SpecialName]
            private void SetAction(ButtonAction value)
            {
                this.action = value;
            }

            [global::System.Runtime.CompilerServices.SpecialName]
            public string GetPayload()
            {
                return this.payload;
            }

            [global::System.Runtime.CompilerServices.SpecialName]
            private void SetPayload(string value)
            {
                this.payload = value;
            }
        }
    }
}
