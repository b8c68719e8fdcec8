/*
 * Controls a widget window whose buttons all raise one trigger callback, with activation stored so
 * it survives view loading. SetActive2 records the wanted state and attaches or detaches the view
 * if it exists. When the view is ready, every ButtonCustomEventBase under it is wired to the
 * trigger. A one-shot OnLoadComplete handler reapplies the stored state once loading finishes. The
 * session is kept in a field, but nothing here reads it.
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
	internal sealed class WidgetWindowController : WidgetBase
	{
		private readonly ISession session;
		private Action triggered;
		/// <summary>
		/// Stored so OnLoadComplete can reapply activation requested before the view was loaded.
		/// </summary>
		private bool active;

		public void AddTriggerHandler(Action handler)
		{
			this.triggered = (Action)Delegate.Combine(this.triggered, handler);
		}

		public void RemoveTriggerHandler(Action handler)
		{
			this.triggered = (Action)Delegate.Remove(this.triggered, handler);
		}

		public WidgetWindowController(ISession session, string viewPath) : base(session.GetName())
		{
			this.session = session;
			this.LoadView(viewPath);
		}

		internal void View()
		{
			// Showing is activation with true; callers hide the window through SetActive2(false).
			this.SetActive2(true);
		}

		internal void SetActive2(bool isActive)
		{
			this.active = isActive;
			bool hasView = base.View() != null;
			if (hasView)
			{
				base.View().SetAttached(isActive);
			}
		}

		protected override void NotifyReady()
		{
			base.NotifyReady();
			base.View().WindowComponent().SetDepthGroup(scope);
			GameObject gameObject = ((Table<WidgetWindow, WidgetWindowBase>)base.View()).B().gameObject;
			ButtonCustomEventBase[] buttons = UnityGameObjectHelper.FindComponentsRecursively<ButtonCustomEventBase>(gameObject, true);
			for (int i = 0; i < buttons.Length; i++)
			{
				ButtonCustomEventBase button = buttons[i];
				// Every button under the window, found recursively, invokes the same trigger
				// handlers regardless of its payload.
				button.OnTriggerEvent += new Action<object, PayloadEventArgs>(this.OnButtonTriggered);
			}
			// Subscribed after the buttons are wired, so the stored activation is applied once
			// loading finishes.
			base.View().WindowComponent().OnLoadComplete += new EventHandler<EventArgs>(this.OnLoadComplete);
			base.View().WindowComponent().SetDepthGroup(scope);
		}

		private void OnLoadComplete(object sender, EventArgs args)
		{
			// The handler removes itself through delegate equality, so it runs once per
			// NotifyReady.
			base.View().WindowComponent().OnLoadComplete -= new EventHandler<EventArgs>(this.OnLoadComplete);
			this.SetActive2(this.active);
		}

		private void OnButtonTriggered(object sender, PayloadEventArgs args)
		{
			// Pressing a button with no trigger handlers attached does nothing.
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
