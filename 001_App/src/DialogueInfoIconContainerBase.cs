/*
 * Loads a texture by the name set through SetIconName when a facade is assigned, and puts it on
 * this object's UIAdvancedTexture. Load-started and load-completed are raised when the texture
 * arrives, or at once when there is no such component. The pending load handle is kept so that
 * ReleaseChildren can call ReadLine(true) on it if the load has not finished.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Life.Unity.Utility;

using Algorithms;
using App.Actions;
using App.Threading;

public partial class LifeViewMonoBehaviour
{
public abstract class DialogueInfoIconContainerBase : DialogueBase
{
	#region Fields

    private String iconName;
    private IStreamReader iconHandle;

	#endregion
	
	#region Methods

	public override void AssignFacade (ContactPresenter cacheContext)
	{
		base.AssignFacade (cacheContext);
		
        if (null == this.GetComponent<UIAdvancedTexture>())
        {
            RaiseLoadStarted();
            RaiseLoadCompleted();
            return;
        }

		// iconName must be set by SetIconName before this call, because the load is started here.
		iconHandle = cacheContext.Store().LoadAsset<Texture2D> (iconName, OnIconLoaded, true);
	}

    public override void ReleaseChildren()
    {
        if (iconHandle != null)
        {
            iconHandle.ReadLine(true);
            iconHandle = null;
        }

        base.ReleaseChildren();
    }

    public void SetIconName(String name)
    {
        iconName = name;
    }

    private void OnIconLoaded(Dictionary<String, Texture2D> loaded, object[] args)
    {
        // Clearing the handle here marks the load as finished, so a later ReleaseChildren does not
        // touch it.
        iconHandle = null;
        // An empty result leaves the texture unchanged, but both load events still fire.
        if (0 < loaded.Count)
        {
            var icon = Enumerables.FirstOrDefault(loaded);
            this.GetComponent<UIAdvancedTexture>().mainTexture = icon.Value;
            UnityUIHelper.MakePixelPerfect(transform);
        }

        RaiseLoadStarted();
        RaiseLoadCompleted();
    }

	#endregion
	
	
}
}
