/*
 * Keeps a purchase context and an item source. GetContentItems, declared new, hides the inherited
 * member and returns the source.
 */
using Game2;
using Handlers;
using Nodes;

public partial class LifeViewMonoBehaviour
{
public abstract partial class DialoguePromptPurchaseBase : DialoguePromptBase, IDialoguePrompt
{
	#region Fields

    protected QuantifiedNode purchaseContext;
    private Unit itemSource;
    
	#endregion

	public new Unit GetContentItems()
	{
		return itemSource;
	}
}
}
