/*
 * Shows one offer unit by pairing each entry of OfferStates with the StateItems entry at the same
 * index. The object for the unit's parent state is switched on, and every other state object is
 * switched off, along with DefaultStateItem when a match exists. The unit arrives through
 * SetOfferItems or the IAvailableSlotReceiver interface. It is also written as ObjectParameter on
 * every ButtonCustomEventBase under this object. AssignFacade builds the map before applying the
 * offer, because the toggling reads it. InitializeChildren applies the offer again and refreshes
 * the panels.
 */
using System.Collections.Generic;

using UnityEngine;

using Life.Unity.Utility;

using Algorithms;
using App.Actions;
using App.Threading;
using Archive;
using Game2;
using Nodes;

public partial class LifeViewMonoBehaviour
{
public abstract class DialogueOfferItemStatesContainerBase : DialogueBase, IAvailableSlotReceiver
{
	#region Fields

    /// <summary>
    /// Index i here pairs with index i of StateItems, so StateItems needs at least as many entries,
    /// and a repeated state makes Dictionary.Add throw in BuildStateMap.
    /// </summary>
    public EffectTable[] OfferStates;
    public GameObject[] StateItems;
    public GameObject DefaultStateItem;

    private IStreamReader loadHandle;

    /// <summary>
    /// Filled by BuildStateMap and emptied, not set to null, by ReleaseChildren.
    /// </summary>
    private Dictionary<EffectTable, GameObject> stateItemMap;

    private Unit currentOffer;

	#endregion
	
	#region Properties

	public Unit GetContentItems()
	{
		return currentOffer;
	}

	private void SetOfferItem(Unit value)
	{
		currentOffer = value;
	}

	#endregion
	
	#region Methods

	public override void AssignFacade (ContactPresenter cacheContext) 
	{
		base.AssignFacade (cacheContext);
		
		BuildStateMap ();
        ApplyOfferItem();
		RaiseLoadStarted ();
		ProcessChildren ();
	}
	
	public override void ReleaseChildren ()
	{
        if (loadHandle != null)
        {
            loadHandle.ReadLine(true);
            loadHandle = null;
        }

        if (null != stateItemMap)
        {
            stateItemMap.Clear();
        }
        
	    base.ReleaseChildren ();
	}	
	
	public override void InitializeChildren ()
	{
        ApplyOfferItem();

        // Relies on the map from AssignFacade; after ReleaseChildren it is empty, so only the
        // default item gets refreshed.
        foreach (GameObject gameObject in stateItemMap.Values)
        {
            UnityUIHelper.RefreshParentPanels(gameObject);
        }

        UnityUIHelper.RefreshParentPanels(DefaultStateItem);

        base.InitializeChildren();
	}

	#endregion

	public void SetOfferItems (IEnumerable<Unit> offerItem)
	{
		SetOfferItem (Enumerables.SingleOrDefault (offerItem));
	}

	void IAvailableSlotReceiver.a (IEnumerable<Unit> offerItem) { SetOfferItems (offerItem); }

	/// <summary>
	/// Load-completed is raised before the base notification here, unlike the prompt classes.
	/// </summary>
	protected override void NotifyFinished()
	{
        RaiseLoadCompleted();
		
		base.NotifyFinished();
	}
	
	#region Helpers
    //--------------------------------------------------

    private void BuildStateMap()
    {
        stateItemMap = new Dictionary<EffectTable, GameObject>(OfferStates.Length);
        for (int i = 0; i < OfferStates.Length; i++)
        {
            stateItemMap.Add(OfferStates[i], StateItems[i]);
        }
    }
    //--------------------------------------------------

    private void ApplyOfferItem()
    {
        if (null != GetContentItems())
        {
            ButtonCustomEventBase[] arr = gameObject.FindComponentsRecursively<ButtonCustomEventBase>(true);
            foreach (var b in arr)
            {
                b.ObjectParameter = GetContentItems();
            }

            ToggleStateItems(GetContentItems());
        }
    }

    /// <summary>
    /// Example with OfferStates {A, B}: parent B turns on B's item and turns off A's item and the
    /// default. Parent C matches nothing, so the default turns on and both mapped items turn off.
    /// </summary>
    private void ToggleStateItems(Unit offerItem)
    {
        foreach (var item in GetStateItems(offerItem))
        {
            item.SetActive(true);
        }
        foreach (var item in CollectOtherStateItems(offerItem))
        {
            item.SetActive(false);
        }
    }

    private IEnumerable<GameObject> GetStateItems(Unit offerItem)
    {
        if (stateItemMap.ContainsKey(offerItem.GetParent()))
        {
            return new GameObject[] { stateItemMap[offerItem.GetParent()] };
        }
        else
        {
            return new GameObject[] { DefaultStateItem };
        }
    }

    private IEnumerable<GameObject> CollectOtherStateItems(Unit offerItem)
    {
        List<GameObject> result = new List<GameObject>(stateItemMap.Count + 1);
        foreach (var item in Enumerables.Where(stateItemMap, o => o.Key != offerItem.GetParent()))
        {
            result.Add(item.Value);
        }
        // The default is hidden only when a mapped item replaces it; otherwise GetStateItems has
        // just shown it.
        if (stateItemMap.ContainsKey(offerItem.GetParent()))
        {
            result.Add(DefaultStateItem);
        }

        return result;
    }

    #endregion
}
}
