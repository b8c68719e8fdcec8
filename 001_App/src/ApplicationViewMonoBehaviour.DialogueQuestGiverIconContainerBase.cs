/*
 * Loads a quest-giver picture into this object's UIAdvancedTexture by asking the facade's store
 * for the asset named acQ plus the quest's display name. With no texture component, load
 * completion is signalled at once. Otherwise it comes from the callback, whether or not an asset
 * arrived. ReleaseChildren calls ReadLine(true) on a request that is still pending.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using App.Scenes;
using App.Views;
using App.Actions;
using App.Threading;
using Nodes;

using Life.Unity.Utility;

public partial class ApplicationViewMonoBehaviour {
	public abstract class DialogueQuestGiverIconContainerBase : LifeViewMonoBehaviour.DialogueBase, IRowHandler {
		private TimedRecord quest;
		/// <summary>
		/// Non-null from the LoadAsset call until OnTextureLoaded runs or ReleaseChildren clears
		/// it.
		/// </summary>
		private IStreamReader pendingRequest;

		#region Methods
		public override void AssignFacade(ContactPresenter context) {
			base.AssignFacade(context);

			if (null == GetComponent<UIAdvancedTexture>()) {
				RaiseLoadStarted();
				RaiseLoadCompleted();
				return;
			}

			pendingRequest = context.Store().LoadAsset<Texture2D>(Text2.Messages2.acQ() + quest.GetContainer().DisplayName, new Callback<Texture2D>(OnTextureLoaded), true);
		}

		public override void ReleaseChildren() {
			if (null != pendingRequest) {
				pendingRequest.ReadLine(true);
				pendingRequest = null;
			}

			base.ReleaseChildren();
		}

		/// <summary>
		/// Must run before AssignFacade when a texture component is present, since the asset key is
		/// built from the quest.
		/// </summary>
		public void BindQuest(TimedRecord context) {
			quest = context;
		}

		private void OnTextureLoaded(Dictionary<String, Texture2D> assets, object[] extraInfo) {
            pendingRequest = null;

			// Only the first asset is used; with none, the texture is left unchanged but load
			// still completes.
			if (0 < assets.Count) {
				KeyValuePair<String, Texture2D> resource = assets.First();
				GetComponent<UIAdvancedTexture>().mainTexture = resource.Value;
				UnityUIHelper.MakePixelPerfect(transform);
			}

			RaiseLoadStarted();
			RaiseLoadCompleted();
		}
		#endregion
	}
}
