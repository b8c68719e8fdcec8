/*
 * Raises both load events as soon as a facade is assigned. SetAmount writes an amount and an icon
 * string into the property bag. It hands the requirement's DisplayName, as a one-element array, to
 * every WidgetSpriteBase below this component, and the requirement itself to every
 * WidgetDefinitionSpriteBase.
 */
using System;



using Life.Unity.Utility;



using App.Actions;
using Sessions;
using Text2;



public partial class LifeViewMonoBehaviour
{
public abstract class DialoguePromptAmountContainerBase : DialogueBase

{

	#region Methods



	public override void AssignFacade (ContactPresenter cacheContext)

	{

		base.AssignFacade (cacheContext);

		

        RaiseLoadStarted ();

        RaiseLoadCompleted();

	}

    

    public void SetAmount(Int64 amount, RequirementNode definition)
    {
        this.GetPropertyBag().SetValue(Messages2.Amount(), amount);
        this.GetPropertyBag().SetValue(Messages2.Icon(), UnityUIHelper.GetIconString(definition.DisplayName));
        foreach (var bundleIconContainer in this.FindComponentsRecursively<WidgetSpriteBase>(true))
        {
            bundleIconContainer.SetSprites(new String[] { definition.DisplayName });
        }



        foreach (var definitionIconContainer in this.FindComponentsRecursively<WidgetDefinitionSpriteBase>(true))
        {
            definitionIconContainer.SetDefinition(definition);
        }
    }



	#endregion

	

	

}
}
