/*
 * Loads the GameObject named by Asset when a facade is assigned, parents the first loaded object
 * under this transform with a reset transform, and then raises load-started and load-completed.
 * ReleaseChildren drops a pending load and destroys the placed object.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Life.Unity.Utility;

using App.Actions;
using App.Threading;

public partial class LifeViewMonoBehaviour
{
public abstract class DialogueParticleContainerBase : DialogueBase
{
	public string Asset;
	
	private IStreamReader assetHandle;
	private GameObject particleInstance;
	
	public override void AssignFacade(ContactPresenter cacheContext)
	{
		base.AssignFacade(cacheContext);
		
		assetHandle = cacheContext.Store().LoadAsset<GameObject>(Asset, OnAssetLoaded, true);
	}
	
	public override void ReleaseChildren()
	{
		if (assetHandle != null)
		{
			assetHandle.ReadLine(true);
			assetHandle = null;
		}

        if (null != particleInstance)
        {
            Destroy(particleInstance);
            particleInstance = null;
        }

		base.ReleaseChildren();
	}
	
	private void OnAssetLoaded(Dictionary<String, GameObject> loaded, object[] args)
	{
		// The handle is cleared first so that ReleaseChildren knows the load has ended. With an
		// empty result, neither load event is raised.
		assetHandle = null;
		
		using (Dictionary<String, GameObject>.Enumerator enumerator = loaded.GetEnumerator())
		{
			if (enumerator.MoveNext())
			{
                particleInstance = enumerator.Current.Value;
                particleInstance.transform.parent = transform;
				particleInstance.ResetTransform();
				RaiseLoadStarted ();
				RaiseLoadCompleted ();
			}
		}
	}
}
}
