/*
 * Controls a window that can be placed inside a named grid container and forwards any button press
 * to trigger handlers. Root and SetVisible store the wanted visibility and apply it to the view if
 * it exists. When the view is ready, every ButtonCustomEventBase beneath it is wired to the
 * handlers. If the container and its UIRepositionGrid are found, the window is renamed, reparented
 * under the container and laid out. A one-shot OnLoadComplete handler reapplies the stored
 * visibility once loading finishes.
 */
using System;
using App.Actions;
using App.Core;
using App.Views;
using Game2;
using Life.Unity.Utility;
using static LifeViewMonoBehaviour;
using UnityEngine;

namespace Views
{
	internal sealed class RepositionWindowController : WidgetBase
	{
		private Action triggered;
		/// <summary>
		/// Stored so OnLoadComplete can reapply a visibility requested before the view was loaded.
		/// </summary>
		private bool visible;
		private UIRepositionGrid grid;

		public void AddTriggerHandler(Action handler)
		{
			this.triggered = (Action)Delegate.Combine(this.triggered, handler);
		}

		public void RemoveTriggerHandler(Action handler)
		{
			this.triggered = (Action)Delegate.Remove(this.triggered, handler);
		}

		/// <summary>
		/// Set true by Root and never reset by this class.
		/// </summary>
		public bool View { get; private set; }

		public RepositionWindowController(ISession session, string viewPath) : base(session.GetName())
		{
			this.LoadView(viewPath);
		}

		public override void Dispose()
		{
			// The grid is repositioned after base disposal, then its reference is dropped so a
			// second Dispose skips the reposition.
			base.Dispose();
			bool hasGrid = null != this.grid;
			if (hasGrid)
			{
				this.grid.Reposition();
			}
			this.grid = null;
		}

		internal void Root()
		{
			this.View = true;
			this.SetVisible(true);
		}

		internal void SetVisible(bool isVisible)
		{
			this.visible = isVisible;
			bool hasView = base.View() != null;
			if (hasView)
			{
				base.View().SetAttached(isVisible);
			}
		}

		protected override void NotifyReady()
		{
			base.NotifyReady();
			base.View().WindowComponent().SetDepthGroup(scope);
			GameObject gameObject = ((Table<WidgetWindow, WidgetWindowBase>)base.View()).B().gameObject;
			ButtonCustomEventBase[] buttons = UnityGameObjectHelper.FindComponentsRecursively<ButtonCustomEventBase>(gameObject, true);
			// Every button under the window, found recursively, raises the same trigger handlers,
			// whatever its payload.
			for (int i = 0; i < buttons.Length; i++)
			{
				ButtonCustomEventBase button = buttons[i];
				button.OnTriggerEvent += new Action<object, PayloadEventArgs>(this.OnButtonTriggered);
			}
			// Without the container, or without a grid inside it, the window stays under its
			// loaded parent and is not renamed.
			GameObject container = GameObject.Find(Text2.Messages2.aCp());
			bool hasContainer = null != container;
			if (hasContainer)
			{
				this.grid = UnityGameObjectHelper.FindComponent<UIRepositionGrid>(container, true);
				bool hasGrid = null != this.grid;
				if (hasGrid)
				{
					((Table<WidgetWindow, WidgetWindowBase>)base.View()).B().name = string.Format(Text2.Messages2.aCQ(), 0);
					((Table<WidgetWindow, WidgetWindowBase>)base.View()).B().transform.parent = container.transform;
					this.grid.Reposition();
				}
			}
			base.View().WindowComponent().OnLoadComplete += new EventHandler<EventArgs>(this.OnLoadComplete);
			// The depth group is applied again after reparenting and subscribing, at the end of
			// setup.
			base.View().WindowComponent().SetDepthGroup(scope);
		}

		private void OnLoadComplete(object sender, EventArgs args)
		{
			// The handler removes itself, so the stored visibility is reapplied only once per
			// subscription.
			base.View().WindowComponent().OnLoadComplete -= new EventHandler<EventArgs>(this.OnLoadComplete);
			this.SetVisible(this.visible);
		}

		private void OnButtonTriggered(object sender, PayloadEventArgs args)
		{
			bool hasHandlers = this.triggered != null;
			if (hasHandlers)
			{
				this.triggered();
			}
		}

		protected override bool HandleBack()
		{
			return false;
		}
	}
}
