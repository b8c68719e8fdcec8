/*
 * Supports a shop category grid: a static pool reuses item objects by type name, grid items tie a
 * category to its cell object, and small helper objects hold state for filtering, tagging and
 * scrolling to offers. AddGridItemOffer wires one offer into a cell's offer container and fills
 * its empty icon containers, forwarding container events through RaiseTrigger. ComputeOfferTags
 * picks the filter for a category, lets it tag the matching available offers and then passes that
 * tag map through every customizer. FindPaymentProduct pairs an offer with the market product
 * whose text equals the offer's bonus label.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Life.Unity.Utility;
using UnityEngine;

public partial class ApplicationViewMonoBehaviour
{
  public abstract partial class DialogueShopCategoryBase : LifeViewMonoBehaviour.DialogueBase, App.Scenes.ICategoryProvider, App.Scenes.IDescriptorHandler
  {
    /// <summary>
    /// Static, so every category dialogue shares one set of prefabs and pooled objects per item
    /// type.
    /// </summary>
    protected static class Pool
    {
      static Dictionary<string, GameObject> prefabsByName = new Dictionary<string, GameObject>();
      static Dictionary<string, List<GameObject>> pooledByName = new Dictionary<string, List<GameObject>>();
      /// <summary>
      /// Holds only instances handed out by Acquire and not yet recycled or destroyed.
      /// </summary>
      static Dictionary<GameObject, string> keysByInstance = new Dictionary<GameObject, string>();

      public static void Register(GameObject a_Prefab, string a_ItemType)
      {
        // The first prefab registered for a type is kept; later ones are ignored.
        if (prefabsByName.ContainsKey(a_ItemType))
        {
          return;
        }
        prefabsByName.Add(a_ItemType, a_Prefab);
        pooledByName.Add(a_ItemType, new List<GameObject>());
      }

      public static void Destroy(GameObject a_InPoolOrInstance)
      {
        if (keysByInstance.ContainsKey(a_InPoolOrInstance))
        {
          keysByInstance.Remove(a_InPoolOrInstance);
        }
        UnityEngine.Object.Destroy(a_InPoolOrInstance);
      }

      public static void Recycle(GameObject a_Instance)
      {
        // Only instances that came from Acquire return to the pool; any other object is destroyed
        // instead.
        if (keysByInstance.ContainsKey(a_Instance))
        {
          string itemType = keysByInstance[a_Instance];
          // Removing the entry lets Acquire add the instance again without a duplicate key.
          keysByInstance.Remove(a_Instance);
          pooledByName[itemType].Add(a_Instance);
        }
        else
        {
          UnityEngine.Object.Destroy(a_Instance);
        }
      }

      public static GameObject Acquire(string a_ItemType)
      {
        GameObject instance = null;
        // An unregistered type returns null.
        if (pooledByName.ContainsKey(a_ItemType))
        {
          if (pooledByName[a_ItemType].Count > 0)
          {
            // Pooled instances are reused oldest first, and a new copy of the prefab is made only
            // when the pool is empty.
            instance = pooledByName[a_ItemType][0];
            pooledByName[a_ItemType].Remove(instance);
          }
          else
          {
            instance = UnityEngine.Object.Instantiate(prefabsByName[a_ItemType]) as GameObject;
          }
          UnityGameObjectHelper.Init(instance);
          keysByInstance.Add(instance, a_ItemType);
        }
        return instance;
      }
    }

    protected class GridItem
    {
      Models.Component2 category2;
      string title;
      GameObject itemObject;

      public Models.Component2 GetCategory()
      {
        return category2;
      }

      void SetCategory(Models.Component2 a_Category)
      {
        category2 = a_Category;
      }

      public string GetTitle()
      {
        return title;
      }

      void SetTitle(string a_Title)
      {
        title = a_Title;
      }

      public GameObject GetItemObject()
      {
        return itemObject;
      }

      void SetItemObject(GameObject a_ItemObject)
      {
        itemObject = a_ItemObject;
      }

      public GridItem(Models.Component2 a_Category)
      {
        SetCategory(a_Category);
      }

      public void Bind(GameObject a_ItemInstance, string a_ItemIconName)
      {
        SetItemObject(a_ItemInstance);
        SetTitle(a_ItemIconName);
      }

      public bool MatchesTitle(string a_ItemIconName)
      {
        // string.Compare treats two null titles as equal, so an unbound item matches a null name.
        return 0 == string.Compare(GetTitle(), a_ItemIconName);
      }
    }

    /// <summary>
    /// State of one ShowOffers call: the offers shown for the category and the row to scroll to
    /// once the grid has been repositioned.
    /// </summary>
    protected sealed class OfferScrollContext
    {
      public GameObject scrollTo;
      public Dictionary<Nodes.Unit, string> offerItems;

      public bool IsNotInOffers(Nodes.Unit a_Offer)
      {
        return !offerItems.ContainsKey(a_Offer);
      }

      /// <summary>
      /// Springs the scroll view above scrollTo so that the row is moved to the panel's center.
      /// </summary>
      public void ScrollToTarget()
      {
        UnityUIHelper.SpringPanelTo(scrollTo);
      }
    }

    /// <summary>
    /// Matches offers to one payment product by the rule of FindPaymentProduct.
    /// </summary>
    protected sealed class PaymentProductFilter
    {
      public Core.TextEntry paymentProduct;

      public bool MatchesProduct(Nodes.Unit a_Offer)
      {
        return 0 == string.Compare(paymentProduct.Text, a_Offer.GetBonus().Label);
      }
    }

    /// <summary>
    /// Collects the tag of each offer from the first category that lists it.
    /// </summary>
    protected sealed class TagFilter
    {
      public Dictionary<Nodes.Unit, string> tagsByOfferItems;

      public bool IsUntagged(KeyValuePair<Nodes.Unit, string> a_OfferTag)
      {
        // True when the pair's offer has not been tagged yet.
        return !tagsByOfferItems.ContainsKey(a_OfferTag.Key);
      }
    }

    readonly List<string> offerTags = new List<string>();
    readonly Dictionary<Nodes.Unit, GridItem> gridItemsByOffer = new Dictionary<Nodes.Unit, GridItem>();
    /// <summary>
    /// Offers whose icons were filled by an unregistered AddGridItemOffer call, so that filling
    /// happens once per offer.
    /// </summary>
    readonly List<Nodes.Unit> addedOffers = new List<Nodes.Unit>();
    readonly Dictionary<Models.Component2, GridItem> gridItemsByCategory = new Dictionary<Models.Component2, GridItem>();
    public string ItemIconName = Text2.Messages2.acA();

    void AddGridItemOffer(GridItem a_GridItem, Nodes.Unit a_Offer, bool a_Register)
    {
      DialogueShopOfferContainerBase container = UnityGameObjectHelper.FindComponent<DialogueShopOfferContainerBase>(a_GridItem.GetItemObject(), true);
      container.ApplyButtonParameter(a_Offer, HandleOfferContainerEvent);
      base.GetChildDialogues().Add(container);
      LifeViewMonoBehaviour.DialogueDefinitionIconContainerBase[] icons = UnityGameObjectHelper.FindComponentsRecursively<LifeViewMonoBehaviour.DialogueDefinitionIconContainerBase>(a_GridItem.GetItemObject(), true);
      // Only icon containers with no content yet are filled. The filter is lazy and runs when each
      // loop below enumerates it.
      IEnumerable<LifeViewMonoBehaviour.DialogueDefinitionIconContainerBase> emptyIcons = icons.Where(IsMissingIconContainer);
      // Registering fills the empty icons and adds each as a child dialogue on every call;
      // otherwise the icons are filled but not added, and only the first time an offer comes
      // through.
      if (a_Register)
      {
        foreach (LifeViewMonoBehaviour.DialogueDefinitionIconContainerBase icon in emptyIcons)
        {
          icon.CollectViewData((Sessions.RequirementNode)a_Offer.GetBonus());
          base.GetChildDialogues().Add(icon);
        }
      }
      else if (!addedOffers.Contains(a_Offer))
      {
        addedOffers.Add(a_Offer);
        foreach (LifeViewMonoBehaviour.DialogueDefinitionIconContainerBase icon in emptyIcons)
        {
          icon.CollectViewData((Sessions.RequirementNode)a_Offer.GetBonus());
        }
      }
    }

    [Obfuscation(Exclude = true)]
    void HandleOfferContainerEvent(object a_Sender, Game2.PayloadEventArgs a_Args)
    {
      RaiseTrigger(a_Args);
    }

    Dictionary<Nodes.Unit, string> ComputeOfferTags(Handlers.LinkedNode a_FilterCategory)
    {
      DialogueShopFilterDefaultBase[] filters = UnityComponentHelper.FindComponents<DialogueShopFilterDefaultBase>(this, true);
      // The first filter in the hierarchy that claims the category decides the tags.
      DialogueShopFilterDefaultBase filter = filters.FirstOrDefault(a_Filter => a_Filter.MatchesCategory(a_FilterCategory));
      if (null != filter)
      {
        // Only available offers whose bonus tags include the category reach the filter.
        IEnumerable<Nodes.Unit> offers = AvailableOffers.Where(a_Offer => a_Offer.GetBonus().Tags2().Contains(a_FilterCategory));
        filter.SetContext(GetFacade());
        Dictionary<Nodes.Unit, string> tags = filter.FilterOffers(offers, ((Configuration.TrackerBase)GetFacade()).Context());
        // Each customizer may change the same map in turn, in the order the components are found.
        foreach (DialogueShopOfferCustomizerBase customizer in UnityComponentHelper.FindComponents<DialogueShopOfferCustomizerBase>(this, true))
        {
          customizer.Customize(tags, GetFacade());
        }
        return tags;
      }
      else
      {
        // A category that no filter claims gets an empty map.
        return new Dictionary<Nodes.Unit, string>();
      }
    }

    Core.TextEntry FindPaymentProduct(Nodes.Unit a_Offer, IEnumerable<Core.TextEntry> a_MarketProducts)
    {
      if (null != a_MarketProducts)
      {
        // A null product list or no matching text yields null.
        return a_MarketProducts.FirstOrDefault(a_MarketProduct => 0 == string.Compare(a_MarketProduct.Text, a_Offer.GetBonus().Label));
      }
      return null;
    }

    static bool HasIconContainer(LifeViewMonoBehaviour.DialogueDefinitionIconContainerBase a_IconContainer)
    {
      return null != a_IconContainer.GetContentItems();
    }

    static bool IsMissingIconContainer(LifeViewMonoBehaviour.DialogueDefinitionIconContainerBase a_IconContainer)
    {
      return null == a_IconContainer.GetContentItems();
    }
  }
}
