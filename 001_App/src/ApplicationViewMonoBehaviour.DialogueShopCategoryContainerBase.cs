/*
 * Holds one shop category. The private SetCategory stores it, and GetContentItems, hiding the base
 * method, returns it, or null before any set.
 */
using Handlers;

public partial class ApplicationViewMonoBehaviour
{
	public abstract partial class DialogueShopCategoryContainerBase : LifeViewMonoBehaviour.DialogueBase
	{
		private LinkedNode category3;

		public new LinkedNode GetContentItems()
		{
			return category3;
		}

		private void SetCategory(LinkedNode category)
		{
			category3 = category;
		}
	}
}
