/*
 * Shows a tile object's details as label values. AssignFacade clears the value bags, passes its
 * map item to every other entity handler below it and makes those handlers child dialogues. Show
 * records the first map item and fills its root level and block details, and GetRequiredComponent
 * adds per-offer scale and charge values for wall and floor decoration offers bound to speed-up
 * buttons. Values are kept in two bags, labels and details, which GetChildDialogues merges into
 * the base property bag. Live charge values are placeholders that read the offer's current charges
 * each time they are evaluated and raise TriggerOfferUpdate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Life.Unity.Utility;

public partial class ApplicationViewMonoBehaviour
{
  public abstract class DialogueTileObjectBase : LifeViewMonoBehaviour.DialogueBase, App.Scenes.IEntityHandler, Hud.IOfferUpdateSource
  {
    /// <summary>
    /// Detail values for offers and charges, filled by GetRequiredComponent.
    /// </summary>
    protected readonly Core.PropertyBag detailValues = new Core.PropertyBag();

    protected readonly Core.PropertyBag labelValues = new Core.PropertyBag();

    public override void AssignFacade(App.Actions.ContactPresenter a_Facade)
    {
      base.AssignFacade(a_Facade);
      // The merge into the base bag runs before both bags are cleared below.
      GetChildDialogues();
      detailValues.Clear();
      labelValues.Clear();
      base.GetChildDialogues().Clear();
      App.Scenes.IEntityHandler[] handlers = FindChildComponents<App.Scenes.IEntityHandler>(true);
      foreach (App.Scenes.IEntityHandler handler in handlers)
      {
        // This object also implements the interface, so it is skipped and does not handle its own
        // item.
        if ((object)handler != this)
        {
          handler.Show(new Nodes.MapItem[] { GetContentItems() });
          base.GetChildDialogues().Add(handler as LifeViewMonoBehaviour.DialogueBase);
        }
      }
    }

    public virtual void Show(IEnumerable<Nodes.MapItem> a_MapItems)
    {
      // First throws on an empty sequence; items after the first are ignored.
      Nodes.MapItem mapItem = a_MapItems.First();
      SetSource(mapItem);
      labelValues.SetValue(Text2.Messages2.aca(), mapItem.GetFootprint().GetRootLevel(((Sessions.MessageBase)mapItem).GetParent()));
      FillDetails(mapItem.GetFootprint(), string.Empty);
    }

    protected new void GetChildDialogues()
    {
      base.GetPropertyBag().MergeFrom(labelValues, detailValues);
    }

    /// <summary>
    /// Hides the base member and returns 0, so the share passed with TriggerOfferUpdate from live
    /// charges is 1.
    /// </summary>
    protected new virtual float GetPropertyBag()
    {
      return 0f;
    }

    protected override void NotifyFinished()
    {
      base.NotifyFinished();
      RaiseLoadCompleted();
    }

    [Obfuscation(Exclude = true)]
    public event Action<Nodes.Unit, float> TriggerOfferUpdate;
    /// <summary>
    /// Must be set through SetOffers before GetRequiredComponent runs.
    /// </summary>
    protected ICollection<Nodes.Unit> offers;

    protected void GetRequiredComponent(bool a_LiveCharges)
    {
      IEnumerable<LifeViewMonoBehaviour.ButtonCustomEventBase> buttons = UnityGameObjectHelper.FindComponentsRecursively<LifeViewMonoBehaviour.ButtonCustomEventBase>(gameObject, true).Where(IsTriggerButton);
      IEnumerator<LifeViewMonoBehaviour.ButtonCustomEventBase> buttonEnumerator = buttons.GetEnumerator();
      int offerIndex = 0;
      // Only wall and floor decoration offers take a button and a number; other offers are skipped
      // without using either.
      foreach (Nodes.Unit offer in offers)
      {
        if (offer.GetParent() == Archive.EffectTable.WallDecoration || offer.GetParent() == Archive.EffectTable.FloorDecoration)
        {
          if (!buttonEnumerator.MoveNext())
          {
            // Offers beyond the number of speed-up buttons are left out.
            break;
          }
          Models.Component2 definition = offer.GetBonus();
          List<Handlers.CostedNode.CostSummary> charges = offer.bindings.ToList();
          buttonEnumerator.Current.ObjectParameter = offer;
          Models.ScaleSetting scaleSetting = definition.GetOwner() as Models.ScaleSetting;
          // Keys are numbered from 1, so the second matching offer gets number 2. The scale is
          // stored as a truncated percentage, with 0.755 giving 75.
          detailValues.SetValue(Text2.Messages2.acB() + (offerIndex + 1) + Text2.Messages2.acb(), (int)(scaleSetting.Scale * 100f));
          for (int chargeIndex = 0; chargeIndex < charges.Count; chargeIndex++)
          {
            string icon = UnityUIHelper.GetIconString(charges[chargeIndex].GetNode().DisplayName);
            if (a_LiveCharges)
            {
              // The placeholder stores chargeIndex as its argument. When evaluated, it raises
              // TriggerOfferUpdate and returns the spent amount at that index in the offer's
              // current bindings, so the label follows later spending.
              detailValues.SetValue(Text2.Messages2.acB() + (offerIndex + 1) + Text2.Messages2.acC() + (chargeIndex + 1) + Text2.Messages2.acc(), Core.PlaceholderExtensions.ToPlaceholderWithArguments(offer, (a_Sender, a_Args) =>
              {
                int argumentIndex = (int)a_Args[0];
                Nodes.Unit senderOffer = a_Sender as Nodes.Unit;
                TriggerOfferUpdate(senderOffer, 1f - GetPropertyBag());
                List<Handlers.CostedNode.CostSummary> currentCharges = offer.bindings.ToList();
                return currentCharges[argumentIndex].spent;
              }, new object[] { chargeIndex }));
            }
            else
            {
              // Otherwise the spent amount is copied now and does not change.
              long spent = charges[chargeIndex].spent;
              detailValues.SetValue(Text2.Messages2.acB() + (offerIndex + 1) + Text2.Messages2.acC() + (chargeIndex + 1) + Text2.Messages2.acc(), spent);
            }
            detailValues.SetValue(Text2.Messages2.acB() + (offerIndex + 1) + Text2.Messages2.acC() + (chargeIndex + 1) + Text2.Messages2.acD(), icon);
          }
          offerIndex++;
        }
      }
    }

    protected void FillDetails(Handlers.Block a_Block, string a_Name)
    {
      // Each key starts with a_Name, so one bag can hold details for several blocks under
      // different prefixes.
      labelValues.SetValue(a_Name + Text2.Messages2.fI(), a_Block.Level);
      labelValues.SetValue(a_Name + Text2.Messages2.Gx(), Core.PlaceholderExtensions.ToPlaceholder(((Sessions.RequirementNode)a_Block).Description, (Func<object, object>)null));
      // Opacity and Scale are stored twice: as time strings of their truncated integer values and
      // as raw values.
      labelValues.SetValue(a_Name + Text2.Messages2.acd(), UnityUIHelper.GetTimeString((int)a_Block.Opacity));
      labelValues.SetValue(a_Name + Text2.Messages2.acE(), UnityUIHelper.GetTimeString((int)a_Block.Scale));
      labelValues.SetValue(a_Name + Text2.Messages2.ace(), a_Block.Opacity);
      labelValues.SetValue(a_Name + Text2.Messages2.acF(), a_Block.Scale);
      List<Handlers.MappedEntry> entries;
      Nodes.SceneNode sceneNode = (object)a_Block as Nodes.SceneNode;
      // Only scene nodes add the owner entries and the two extra time values.
      if (null != sceneNode)
      {
        // Owner entries are filtered by scope against the facade's context, as are all entry lists
        // below.
        entries = new List<Handlers.MappedEntry>(Core.ScopeExtensions.FilterByScope(sceneNode.GetOwner(), ((Configuration.TrackerBase)GetFacade()).Context()));
        for (int index = 1; index <= entries.Count; index++)
        {
          Handlers.MappedEntry entry = entries[index - 1];
          labelValues.SetValue(a_Name + Text2.Messages2.acf() + index + Text2.Messages2.acc(), entry.Multiplier);
          labelValues.SetValue(a_Name + Text2.Messages2.acf() + index + Text2.Messages2.acG(), Core.PlaceholderExtensions.ToPlaceholder(entry.GetParent().Description, (Func<object, object>)null));
          labelValues.SetValue(a_Name + Text2.Messages2.acf() + index + Text2.Messages2.acD(), UnityUIHelper.GetIconString(entry.GetParent().DisplayName));
        }
        labelValues.SetValue(a_Name + Text2.Messages2.acg(), UnityUIHelper.GetTimeString((int)sceneNode.Opacity2));
        labelValues.SetValue(a_Name + Text2.Messages2.acH(), UnityUIHelper.GetTimeString((int)sceneNode.Offset));
        labelValues.SetValue(a_Name + Text2.Messages2.ach(), sceneNode.Opacity2);
        labelValues.SetValue(a_Name + Text2.Messages2.acI(), sceneNode.Offset);
      }
      // Children and targets are numbered as one list, so with two children and one target, the
      // target is entry 3.
      entries = new List<Handlers.MappedEntry>(Core.ScopeExtensions.FilterByScope(a_Block.ResolveChildren(), ((Configuration.TrackerBase)GetFacade()).Context()));
      entries.AddRange(Core.ScopeExtensions.FilterByScope(a_Block.ResolveTargets(), ((Configuration.TrackerBase)GetFacade()).Context()));
      for (int index = 1; index <= entries.Count; index++)
      {
        Handlers.MappedEntry entry = entries[index - 1];
        labelValues.SetValue(a_Name + Text2.Messages2.aci() + index + Text2.Messages2.acc(), entry.Multiplier);
        labelValues.SetValue(a_Name + Text2.Messages2.aci() + index + Text2.Messages2.acD(), UnityUIHelper.GetIconString(entry.GetParent().DisplayName));
      }
      // Sources and then groups share one numbering in the same way.
      entries = new List<Handlers.MappedEntry>(Core.ScopeExtensions.FilterByScope(a_Block.ResolveSources(), ((Configuration.TrackerBase)GetFacade()).Context()));
      entries.AddRange(Core.ScopeExtensions.FilterByScope(a_Block.ResolveGroups(), ((Configuration.TrackerBase)GetFacade()).Context()));
      for (int index = 1; index <= entries.Count; index++)
      {
        Handlers.MappedEntry entry = entries[index - 1];
        labelValues.SetValue(a_Name + Text2.Messages2.acJ() + index + Text2.Messages2.acc(), entry.Multiplier);
        labelValues.SetValue(a_Name + Text2.Messages2.acJ() + index + Text2.Messages2.acD(), UnityUIHelper.GetIconString(entry.GetParent().DisplayName));
      }
      // Refs and then secondary nodes are numbered likewise.
      entries = new List<Handlers.MappedEntry>(Core.ScopeExtensions.FilterByScope(a_Block.ResolveRefs(), ((Configuration.TrackerBase)GetFacade()).Context()));
      entries.AddRange(Core.ScopeExtensions.FilterByScope(((Sessions.RequirementNode)a_Block).GetSecondaryNodes(), ((Configuration.TrackerBase)GetFacade()).Context()));
      for (int index = 1; index <= entries.Count; index++)
      {
        Handlers.MappedEntry entry = entries[index - 1];
        labelValues.SetValue(a_Name + Text2.Messages2.acj() + index + Text2.Messages2.acc(), entry.Multiplier);
        labelValues.SetValue(a_Name + Text2.Messages2.acj() + index + Text2.Messages2.acD(), UnityUIHelper.GetIconString(entry.GetParent().DisplayName));
      }
    }

    [Obfuscation(Exclude = true)]
    void OnTriggerBoostUpdate(Nodes.Unit a_Args, float a_Share)
    {
      // With no subscribers, forwarding does nothing.
      if (null != TriggerOfferUpdate)
      {
        TriggerOfferUpdate(a_Args, a_Share);
      }
    }

    public void SetOffers(ICollection<Nodes.Unit> a_PossibleOffers)
    {
      offers = a_PossibleOffers;
    }

    Nodes.MapItem source;

    public new Nodes.MapItem GetContentItems()
    {
      return source;
    }

    void SetSource(Nodes.MapItem a_MapItem)
    {
      source = a_MapItem;
    }

    static bool IsTriggerButton(LifeViewMonoBehaviour.ButtonCustomEventBase a_ButtonCustomEvent)
    {
      // Only buttons whose click event is the speed-up action receive offers.
      return a_ButtonCustomEvent.OnClickEvent == Game2.ButtonAction.OnClickSpeedUp;
    }
  }
}
