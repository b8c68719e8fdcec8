/*
 * Shows one quantified item. SetItem keeps the item and writes its description as the title, along
 * with the reserve amount and an item name, into the property bag. AssignFacade raises both load
 * events at once. ApplyState(Highlight) switches on every WidgetHighlightIconBase underneath,
 * while Normal switches nothing off.
 */
using System;

using Life.Unity.Utility;

using App.Actions;
using App.Core;
using Core;
using Handlers;
using Text2;

public partial class LifeViewMonoBehaviour
{
public abstract class DialogueRootItemContainerBase : DialogueBase
{
    public enum State
    {
        Normal, Highlight
    }
	
	#region Fields

    private QuantifiedNode rootItem;

	#endregion
	
	#region Properties

	public QuantifiedNode GetContentItems()
	{
		return rootItem;
	}

	private void SetRootItem(QuantifiedNode value)
	{
		rootItem = value;
	}

	#endregion
	
	#region Methods
	
	public override void AssignFacade(ContactPresenter cacheContext)
	{
		base.AssignFacade(cacheContext);

        RaiseLoadStarted();
        RaiseLoadCompleted();
	}
	
	/// <summary>
	/// DialogueTileObjectItemContainerBase overrides this to keep the item as a MapItem before
	/// calling it.
	/// </summary>
	public virtual void SetItem(QuantifiedNode item, Int64 AmountToReserve)
	{
        this.SetRootItem(item);
        
        this.GetPropertyBag().SetValue(Messages2.Title(), PlaceholderExtensions.ToPlaceholder(item.GetNode().Description, null));
        this.GetPropertyBag().SetValue(Messages2.Amount(), AmountToReserve);

        // For a ValueRange node the item name is its linked nodes; any other node supplies Limit2
        // instead.
        if (TypeUtil.Is<ValueRange>(item.GetNode()))
        {
            this.GetPropertyBag().SetValue(Messages2.ItemName(), ((object)item.GetNode() as ValueRange).GetLinkedNodes());
        }
        else
        {
            this.GetPropertyBag().SetValue(Messages2.ItemName(), item.GetNode().Limit2);
        }

	}

    public void ApplyState(State state)
    {
        if (State.Highlight == state)
        {
            var highlightArr = gameObject.FindComponentsRecursively<WidgetHighlightIconBase>(true);
            foreach (var highlight in highlightArr)
            {
                highlight.gameObject.SetActive(true);
            }
        }
    }
	#endregion
}
}
