/*
 * Shows one requirement, the first of those passed in through SetDefinition or IPromptDefinition.
 * AssignFacade writes its name as the title, merges the view data from CollectViewData into the
 * property bag, and then loads children. NotifyFinished raises load-completed after the base
 * notification. ReleaseChildren forgets the requirement, so it must be set again before the next
 * AssignFacade.
 */
using System.Collections.Generic;

using Algorithms;
using App.Actions;
using Core;
using Game2;
using Sessions;
using Text2;

public partial class LifeViewMonoBehaviour
{
public abstract class DialoguePromptDefinitionBase : DialoguePromptBase, IPromptDefinition
{
	#region Fields

    private RequirementNode definition;

	#endregion
	
	#region Methods

	public override void AssignFacade (ContactPresenter cacheContext)
	{
		base.AssignFacade (cacheContext);
		
		BuildDefinition ();
		RaiseLoadStarted ();
		ProcessChildren ();
	}
	
	public override void ReleaseChildren ()
	{
		definition = null;

		base.ReleaseChildren ();
	}

    #endregion

    public void SetDefinition(IEnumerable<RequirementNode> value)
	{
		definition = Enumerables.FirstOrDefault(value);
	}

    void IPromptDefinition.SetRequirements(IEnumerable<RequirementNode> requirements) { SetDefinition(requirements); }


    protected override void NotifyFinished()
    {
        base.NotifyFinished();

        RaiseLoadCompleted();
    }
    
	
	
    #region Helpers
    //------------------------------------------------------

    private void BuildDefinition()
    {
        if (null != definition)
        {
            // The requirement must also be a ModelEntity, or this cast throws.
            GetPropertyBag().SetValue(Messages2.Title(), ((ModelEntity)definition).Name);
            GetPropertyBag().MergeFrom(new [] { base.CollectViewData(definition)});
        }
    }

    #endregion
}
}
