/*
 * Shows one shop offer: once the offer is assigned and a facade arrives, it adds a row per
 * selected charge to the charge grid and feeds the offer's bonus to each icon container beneath
 * it. ReleaseChildren undoes this by closing active views, releasing pooled content, destroying
 * charge rows and releasing icons before the base release.
 */
using System.Collections.Generic;
using System.Linq;
using Life.Unity.Utility;
using UnityEngine;

public partial class ApplicationViewMonoBehaviour
{
  public abstract class DialogueShopOfferBase : LifeViewMonoBehaviour.DialogueBase, App.Scenes.IItemHandler
  {
    public override void AssignFacade(App.Actions.ContactPresenter a_Facade)
    {
      base.AssignFacade(a_Facade);
      // Without an offer from AssignOfferItem beforehand, no charges or icons are built.
      if (null != GetContentItems())
      {
        RebuildCharges();
        RebuildIcons();
      }
    }

    public override void ReleaseChildren()
    {
      // Each active view is read with true before the list is emptied.
      foreach (App.Threading.IStreamReader view in activeViews)
      {
        view.ReadLine(true);
      }
      activeViews.Clear();
      // Enumerates the base class content items, not the offer that the new GetContentItems
      // returns.
      foreach (App.Scenes.IPoolable poolable in base.GetContentItems())
      {
        poolable.Release();
      }
      base.GetContentItems().Clear();
      foreach (GameObject chargeObject in chargeObjects)
      {
        UnityGameObjectHelper.FindComponent<DialogueShopChargeContainerBase>(chargeObject, true).ReleaseChildren();
        Destroy(chargeObject);
      }
      foreach (LifeViewMonoBehaviour.DialogueDefinitionIconContainerBase icon in UnityGameObjectHelper.FindComponentsRecursively<LifeViewMonoBehaviour.DialogueDefinitionIconContainerBase>(gameObject, true))
      {
        icon.ReleaseChildren();
      }
      chargeObjects.Clear();
      base.ReleaseChildren();
    }

    void RebuildCharges()
    {
      // The first prefab on the grid's UIPrefab is the row template; it is hidden so only the
      // clones show.
      GameObject prefab = UnityComponentHelper.FindComponent<UIPrefab>(ChargeGrid, true).Prefabs[0];
      UnityUIHelper.HidePrefabs(prefab);
      IEnumerable<Handlers.CostedNode.CostSummary> charges = GetContentItems().bindings.Where(IsChargeEnabled);
      foreach (Handlers.CostedNode.CostSummary charge in charges)
      {
        GameObject chargeObject = UnityUIHelper.CreateChild(ChargeGrid.gameObject, prefab, false);
        DialogueShopChargeContainerBase container = UnityGameObjectHelper.FindComponent<DialogueShopChargeContainerBase>(chargeObject.gameObject, true);
        container.ApplyInvoice(charge);
        base.GetChildDialogues().Add(container);
        chargeObjects.Add(chargeObject);
        chargeObject.SetActive(true);
      }
      // The grid is laid out once, after every row is active.
      ChargeGrid.Reposition();
    }

    void RebuildIcons()
    {
      // Unlike the category grid, every icon container is filled here, empty or not.
      foreach (LifeViewMonoBehaviour.DialogueDefinitionIconContainerBase icon in UnityGameObjectHelper.FindComponentsRecursively<LifeViewMonoBehaviour.DialogueDefinitionIconContainerBase>(gameObject, true))
      {
        icon.CollectViewData((Sessions.RequirementNode)GetContentItems().GetBonus());
        base.GetChildDialogues().Add(icon);
      }
    }

    public UIRepositionGrid ChargeGrid;
    protected readonly List<App.Threading.IStreamReader> activeViews = new List<App.Threading.IStreamReader>();
    /// <summary>
    /// Charge rows stay here until ReleaseChildren destroys them.
    /// </summary>
    readonly List<GameObject> chargeObjects = new List<GameObject>();
    Nodes.Unit offerItem2;

    public new Nodes.Unit GetContentItems()
    {
      return offerItem2;
    }

    void SetOfferItem(Nodes.Unit a_Offer)
    {
      offerItem2 = a_Offer;
    }

    public void AssignOfferItem(Nodes.Unit a_Offer)
    {
      SetOfferItem(a_Offer);
    }

    static bool IsChargeEnabled(Handlers.CostedNode.CostSummary a_Charge)
    {
      return a_Charge.IsDisabled();
    }
  }
}
