/*
 * Registers every icon container and particle container found below this object as child dialogues
 * before ProcessChildren. Load-completed is raised in NotifyFinished after the base notification.
 * ReleaseChildren releases those containers before the base release.
 */
using Life.Unity.Utility;

using App.Actions;

public partial class LifeViewMonoBehaviour
{
public abstract class DialogueSimpleBase : DialogueBase
{
	#region Methods

	public override void AssignFacade (ContactPresenter cacheContext)
	{
		base.AssignFacade (cacheContext);
		
		RaiseLoadStarted ();
		foreach (var component in this.FindComponentsRecursively<DialogueIconContainerBase>(true))
		{
			GetChildDialogues().Add(component);
		}

        var particles = this.FindComponentsRecursively<DialogueParticleContainerBase>(true);
        GetChildDialogues().AddRange(particles);
		
		ProcessChildren ();
	}
	
	protected override void NotifyFinished ()
	{
		base.NotifyFinished ();
		
		RaiseLoadCompleted ();
	}
	
	public override void ReleaseChildren ()
	{
		// Both searches run again on release instead of reusing the registered list. Containers
		// added or removed in the meantime therefore change what gets released.
		foreach (var component in this.FindComponentsRecursively<DialogueIconContainerBase>(true))
		{
			component.ReleaseChildren();
		}

        var particles = this.FindComponentsRecursively<DialogueParticleContainerBase>(true);
        foreach (var particle in particles)
        {
            particle.ReleaseChildren();
        }
        
		base.ReleaseChildren ();
	}

	#endregion
}
}
