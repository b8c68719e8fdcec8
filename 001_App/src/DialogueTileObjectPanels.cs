/*
 * Dialogue and widget behaviours for tile objects. Production dialogues bind production slots to
 * trade buttons and fill label or detail values from timed nodes. The monster variant also shows
 * upgrade-offer containers and registers them as child dialogues. The repair variant binds repair
 * slots that are handed in through IOfferBinder before the facade is assigned. A shop filter
 * decides which free and SMS-dependent offers stay, and a tutorial icon is re-wrapped in a fresh
 * highlight container each time it is enabled.
 */
using Algorithms;
using App.Actions;
using App.Core;
using App.Scenes;
using App.Threading;
using Archive;
using Configuration;
using Core;
using Features;
using Game2;
using Handlers;
using Hud;
using Nodes;
using AnimationData;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Life.Unity.Utility;
using Messages2 = Text2.Messages2;

public partial class ApplicationViewMonoBehaviour
{
    public abstract partial class DialogueTileObjectProductionBase : DialogueTileObjectBase, IOfferBinder, IProductionHandler
    {
        /// <summary>
        /// Pairs each production slot whose parent is EffectTable.my or EffectTable.mw with the
        /// next TradeClick button, in the order the recursive search returns them. It sets the slot
        /// as that button's parameter and writes the count and icon of each disabled binding into
        /// detailValues. Other slots are skipped without using up a button, and binding stops as
        /// soon as the buttons run out, leaving any extra slots unbound.
        /// </summary>
        private void BindSlots()
        {
            if ((null == ProductionSlots) || 0 == ProductionSlots.Count())
            {
                return;
            }

            //ボタンに設定
            var buttons = gameObject.FindComponentsRecursively<LifeViewMonoBehaviour.ButtonCustomEventBase>(true);
            var buttonEnumerator = buttons.Where(item => ButtonAction.TradeClick == item.OnClickEvent).GetEnumerator();
            var count = 0;
            foreach (var current in ProductionSlots)
            {
                if (EffectTable.my != current.GetParent() && EffectTable.mw != current.GetParent())
                {
                    continue;
                }

                if (!buttonEnumerator.MoveNext())
                {
                    break;
                }

                var dList = current.bindings.Where(o => o.IsDisabled());
                // count is pre-incremented only for slots that reach here, so tags number the
                // bound slots 1, 2 and so on. For example, the third bound slot's tag is the
                // prefix, 3 and the suffix, and its first disabled binding adds a separator, 1 and
                // a value suffix.
                var itemVariableTag = Messages2.aEt() + ++count + Messages2.cU();
                buttonEnumerator.Current.ObjectParameter = current;

                // j restarts for each slot and is written as j + 1, so binding keys are 1-based.
                int j = 0;
                foreach (var dItem in dList)
                {
                    long number = dItem.spent;
                    string icon = UnityUIHelper.GetIconString(dItem.GetNode().DisplayName);
                    detailValues.SetValue(itemVariableTag + Messages2.aEU() + (j + 1) + Messages2.acc(), number);
                    detailValues.SetValue(itemVariableTag + Messages2.aEU() + (j + 1) + Messages2.acD(), icon);
                    j++;
                }

                // 生産に必要なアイテムのスプライト指定
                FillDetails(current.GetBonus().GetOwner() as Block, itemVariableTag);
            }
        }

        /// <summary>
        /// For a TimedNode, stores two placeholders built from the node with GetRemainingSeconds
        /// and GetPercentCeiling. It then writes a count, formatted description and icon for each
        /// entry left after filtering the parent's owner by the facade context. Any other MapItem
        /// leaves labelValues untouched.
        /// </summary>
        private void BindProductionInfo(MapItem objectTypeDate)
        {
            if (!TypeUtil.Is<TimedNode>(objectTypeDate))
            {
                return;
            }

            //マテリアルに値を設定
            labelValues.SetValue(Messages2.VK(), PlaceholderExtensions.ToPlaceholder(
                objectTypeDate,
                GetRemainingSeconds));

            labelValues.SetValue(Messages2.aEu(), PlaceholderExtensions.ToPlaceholder(
                objectTypeDate,
                GetPercentCeiling));

            // 生産に必要なアイテムのスプライト指定
            TimedNode business = objectTypeDate as TimedNode;
            if (null != business)
            {
                List<MappedEntry> items = new List<MappedEntry>(ScopeExtensions.FilterByScope(business.GetParent().GetOwner(), ((TrackerBase)GetFacade()).Context()));
                
                // The loop runs from 1 so the index goes straight into the keys, while items[i -
                // 1] reads the matching entry; an empty list writes no keys.
                for(int i=1; i<=items.Count; i++)
                {
                    var item = items[i - 1];
                    labelValues.SetValue(Messages2.acf() + i + Messages2.acc(), item.Multiplier);
                    labelValues.SetValue(Messages2.acf() + i + Messages2.acG(), ((TrackerBase)GetFacade()).Cache().GetFormattedMessage(item.GetParent().Description, item.Multiplier));
                    labelValues.SetValue(Messages2.acf() + i + Messages2.acD(), UnityUIHelper.GetIconString(item.GetParent().DisplayName));
                }
            }
        }

        /// <summary>
        /// Gives the TimedNode's FractionAt for the context's GetTotalBytes value, and 0 when the
        /// content is not a TimedNode.
        /// </summary>
        protected override float GetPropertyBag()
        {
            if (TypeUtil.Is<TimedNode>(base.GetContentItems()))
            {
                return (base.GetContentItems() as TimedNode).FractionAt(((TrackerBase)GetFacade()).Context().GetTotalBytes());
            }

            return 0;
        }

        /// <summary>
        /// Subtracts the context's GetTotalBytes value from the node's Describe value, clamps it
        /// below at 0 and reads the difference as TimeSpan ticks. For example, 25,000,000 gives 2.5
        /// seconds, which the int cast cuts to 2.
        /// </summary>
        private object GetRemainingSeconds(object o)
        {
            return (int)new TimeSpan(Math.Max((o as TimedNode).Describe() - ((TrackerBase)GetFacade()).Context().GetTotalBytes(), 0L)).TotalSeconds;
        }

        /// <summary>
        /// Scales the fraction to a percentage and rounds up, so 0.423 becomes 42.3 and then 43;
        /// the result is a boxed double.
        /// </summary>
        private object GetPercentCeiling(object o)
        {
            return Math.Ceiling((double)(100f * (o as TimedNode).FractionAt(((TrackerBase)GetFacade()).Context().GetTotalBytes())));
        }
    }

    public abstract class DialogueTileObjectProductionMonsterBase : DialogueTileObjectProductionBase
    {
        /// <summary>
        /// オファーアイコン管理
        /// </summary>
        public LifeViewMonoBehaviour.DialogueBase[] UpgradeOfferItemsContainers;

        /// <summary>
        /// The base facade is assigned first, then the load-started event is raised and the offer
        /// containers are shown or hidden. Only after that do the children get processed, so the
        /// containers are already in the child dialogue list when ProcessChildren runs.
        /// </summary>
        public override void AssignFacade(ContactPresenter objectTypeData)
        {
            base.AssignFacade(objectTypeData);

            RaiseLoadStarted();
            ShowOfferContainers();
            ProcessChildren();
        }

        /// <summary>
        /// Offer containers release their children before the base class releases its own.
        /// </summary>
        public override void ReleaseChildren()
        {
            foreach (var widget in UpgradeOfferItemsContainers)
            {
                widget.ReleaseChildren();
            }

            base.ReleaseChildren();
        }

        /// <summary>
        /// Container visibility and registration are refreshed before each container, and then the
        /// base, initializes its children.
        /// </summary>
        public override void InitializeChildren()
        {
            ShowOfferContainers();
            foreach (var widget in UpgradeOfferItemsContainers)
            {
                widget.InitializeChildren();
            }

            base.InitializeChildren();
        }

        /// <summary>
        /// With at least one production slot, every offer container is fed the slots and
        /// upgradeOffers through its IAvailableSlotReceiver and IOfferBinder, where found, before
        /// being activated. With no slots, every container is hidden. Each call adds every
        /// container, shown or hidden, to this dialogue's child list.
        /// </summary>
        private void ShowOfferContainers()
        {
            IEnumerable<Unit> requiresProductions = ProductionSlots;
            bool isUpgradable = 0 < requiresProductions.Count();

            foreach (var offerItemContainers in UpgradeOfferItemsContainers)
            {
                if (isUpgradable)
                {
                    //ダイアログ設定
                    IAvailableSlotReceiver requireRetriever = offerItemContainers.GetRequiredComponent<IAvailableSlotReceiver>(true);
                    if (null != requireRetriever)
                    {
                        requireRetriever.a(requiresProductions);
                    }

                    IOfferBinder offerRetriever = offerItemContainers.GetRequiredComponent<IOfferBinder>(true);
                    if (null != offerRetriever)
                    {
                        offerRetriever.Show(upgradeOffers);
                    }

                    offerItemContainers.gameObject.SetActive(true);
                } else
                {
                    // オファーが１つも無い時は非表示
                    offerItemContainers.gameObject.SetActive(false);
                }

                ((LifeViewMonoBehaviour.DialogueBase)this).GetChildDialogues().Add(offerItemContainers);
            }
        }

    }

    public abstract class DialogueTileObjectWaitForRepairBase : DialogueTileObjectBase, IOfferBinder
    {
        /// <summary>
        /// Set only through Show or either IOfferBinder method, and null until one of them is
        /// called.
        /// </summary>
        private IEnumerable<Unit> RepairSlots;

        /// <summary>
        /// Repair slots are bound before the base facade is assigned, so Show must already have
        /// been called for any button or label to be set.
        /// </summary>
        public override void AssignFacade(ContactPresenter objectTypeData)
        {
            BindRepairSlots();

            base.AssignFacade(objectTypeData);

            RaiseLoadStarted();
            ProcessChildren();
        }

        public void Show(IEnumerable<Unit> o)
        {
            RepairSlots = o;
        }

        void IOfferBinder.A(IEnumerable<Unit> o) { this.Show(o); }
        void IOfferBinder.SetOffers(IEnumerable<Unit> o) { this.Show(o); }

        /// <summary>
        /// Matches repair slots to TradeClick buttons in search order and stops when the buttons
        /// run out. Unlike the production slots, every slot is taken, and all of its bindings are
        /// written, not only the disabled ones.
        /// </summary>
        private void BindRepairSlots()
        {
            if ((null == RepairSlots) || 0 == RepairSlots.Count())
            {
                return;
            }

            //ボタンに設定
            var buttons = gameObject.FindComponentsRecursively<LifeViewMonoBehaviour.ButtonCustomEventBase>(true);
            var buttonEnumerator = buttons.Where(item => ButtonAction.TradeClick == item.OnClickEvent).GetEnumerator();

            int i = 0;
            foreach (var current in RepairSlots)
            {
                if (!buttonEnumerator.MoveNext())
                {
                    break;
                }

                var dList = current.bindings;
                buttonEnumerator.Current.ObjectParameter = current;

                int j = 0;
                foreach (var dItem in dList)
                {
                    long number = dItem.spent;
                    string icon = UnityUIHelper.GetIconString(dItem.GetNode().DisplayName);
                    // Each key is prefix, slot number, separator, binding number and suffix, with
                    // both numbers 1-based; the second binding of the first slot uses 1 and 2.
                    labelValues.SetValue(Messages2.aEV() + (i + 1) + Messages2.acC() + (j + 1) + Messages2.acc(), number);
                    labelValues.SetValue(Messages2.aEV() + (i + 1) + Messages2.acC() + (j + 1) + Messages2.acD(), icon);
                    j++;
                }
                i++;
            }
        }

        /// <summary>
        /// A constant 1, whatever the content.
        /// </summary>
        protected override float GetPropertyBag()
        {
            return 1;
        }
    }

    public abstract class DialogueShopFilterDefaultCustomizedBase : DialogueShopFilterDefaultBase
    {
        public int SponsorPayFreeOfferId;
        public int TapjoyFreeOfferId;

        public string PaymentOfferFreeTag;
        public string[] PixtelSmsIncludesByPaymentIdentifier;

        /// <summary>
        /// Starts from FilterOffersByState, then retags or drops the two configured free offers,
        /// and drops further offers when an SMS payment controller is present. The result maps each
        /// kept offer to its tag.
        /// </summary>
        public override Dictionary<Unit, string> FilterOffers(IEnumerable<Unit> dates, ObjectContext providerContext)
        {
            var advertiseTypeData = FilterOffersByState(dates);

            // 無料アイテム判定
            var loginBonusId = Messages2.UN();
            var isPaymentStamp = ((ServiceLocator<TrackerBase>)shopContext).A().Has<OfferWallPresenter>();
            var isTapjoyReward = ((ServiceLocator<TrackerBase>)shopContext).A().Has<RewardQueuePresenter>();
            
            // isReachMaxCount can only be true when isPaymentStamp is false. The sponsor free
            // offer needs isPaymentStamp true and the other free offer needs isReachMaxCount true,
            // so at most one of the two can survive.
            var isReachMaxCount = !isPaymentStamp && Messages2.UN().Equals(loginBonusId);
            // Keys are copied to a list first because entries are replaced or removed inside the
            // loop, which would break enumeration of the live key collection.
            foreach (var item in advertiseTypeData.Keys.ToList())
            {
                // The offer id is cast to long and compared against the int field, which widens to
                // long.
                if ((long)((ModelEntity)item.GetBonus()).Id == SponsorPayFreeOfferId)
                {
                    if (isPaymentStamp && !isReachMaxCount)
                    {
                        // A kept free offer has its tag replaced with PaymentOfferFreeTag; a free
                        // offer that fails its condition is removed from the result.
                        advertiseTypeData[item] = PaymentOfferFreeTag;
                    }
                    else
                    {
                        advertiseTypeData.Remove(item);
                    }
                }
                else if ((long)((ModelEntity)item.GetBonus()).Id == TapjoyFreeOfferId)
                {
                    // 無料動画
                    if (isTapjoyReward && isReachMaxCount)
                    {
                        advertiseTypeData[item] = PaymentOfferFreeTag;
                    }
                    else
                    {
                        advertiseTypeData.Remove(item);
                    }
                }
            }

            //ペイメンツ表示タイミング判定
            if (((ServiceLocator<TrackerBase>)shopContext).A().Has<PixtelSmsPaymentController>())
            {
                // With SMS payment active, offers outside EffectTable.mY always stay. Offers under
                // mY stay only if their Label is listed in PixtelSmsIncludesByPaymentIdentifier.
                var permisson = new Dictionary<Unit, string>();
                foreach(var current in advertiseTypeData)
                {
                    if(current.Key.GetParent() != EffectTable.mY || Enumerables.A<string>(PixtelSmsIncludesByPaymentIdentifier, current.Key.GetBonus().Label))
                    {
                        permisson.Add(current.Key, current.Value);
                    }
                }
                return permisson;
            }
            else
            {
                return advertiseTypeData;
            }
        }
    }

    /// <summary>
    /// Each time the component is enabled, wraps IconObject in a fresh instance of ContainerPrefab,
    /// centred and made pixel perfect.
    /// </summary>
    public abstract class WidgetTutorialHighlightIconBase : MonoBehaviour
    {
        public GameObject ContainerPrefab;
        public GameObject IconObject;

        private GameObject highlightContainer;

        private void OnEnable()
        {
            // The icon is detached before the old container is destroyed, because Destroy also
            // removes child objects and would take the icon with it.
            IconObject.transform.parent = null;
            if (null != highlightContainer)
            {
                UnityEngine.Object.Destroy(highlightContainer);
            }
            CreateHighlight();
        }

        private void CreateHighlight()
        {
            // AddChild creates the container under this object. The icon is then moved into it and
            // both are zeroed locally, so the icon sits at this object's origin.
            highlightContainer = NGUITools.AddChild(this.gameObject, ContainerPrefab);
            IconObject.transform.parent = highlightContainer.transform;
            IconObject.transform.localPosition = Vector3.zero;
            highlightContainer.transform.parent = this.transform;
            highlightContainer.transform.localPosition = Vector3.zero;
            UnityUIHelper.MakePixelPerfect(IconObject.transform);
        }

    }
}
