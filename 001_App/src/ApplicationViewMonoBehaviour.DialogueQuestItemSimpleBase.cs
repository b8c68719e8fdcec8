/*
 * Shows a quest's text as pages. AssignFacade fetches the fallback chain for the tagged
 * description from the tracker's cache, drops its first entry and keeps the rest in pendingLines.
 * Each ButtonAction.Tv trigger shows the next entry in the description property and consumes it.
 * Once none remain the trigger passes to the base, and other triggers always go to the base.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Core;
using Game2;
using App.Actions;

using Life.Unity.Utility;

public partial class ApplicationViewMonoBehaviour {
	public abstract class DialogueQuestItemSimpleBase : DialogueQuestItemBase {
		private IList<String> pendingLines;

		public override void AssignFacade(ContactPresenter context) {
			base.AssignFacade(context);
			RaiseLoadStarted();

			pendingLines = ((Configuration.TrackerBase)GetFacade()).Cache().GetFallbackChain(WithDescriptionTag(quest.GetContainer().Description), 100);
			// An empty chain makes RemoveAt(0) throw.
			pendingLines.RemoveAt(0);
			
			ProcessChildren();
		}

		public override void ReleaseChildren() {
			pendingLines = null;

			base.ReleaseChildren();
		}

		public override void RaiseTrigger(PayloadEventArgs data) {
			switch (data.GetSource()) {
				case ButtonAction.Tv: {
						// Example: a chain of 3 entries leaves 2, so two Tv triggers show them and
						// the third one goes to the base.
						if (0 < pendingLines.Count) {
							String newValue = pendingLines[0];
							GetPropertyBag().SetValue(DescriptionKey, PlaceholderExtensions.ToPlaceholder(newValue, null));

							foreach (LifeViewMonoBehaviour.WidgetLabelBase label in UnityComponentHelper.FindComponentsRecursively<LifeViewMonoBehaviour.WidgetLabelBase>(this, true)) {
								label.GetPreloader();
							}

							pendingLines.RemoveAt(0);
							return;
						}
						else {
							base.RaiseTrigger(data);
							return;
						}
					}
				default: {
						base.RaiseTrigger(data);
						return;
					}
			}
		}
	}
}
