/*
 * Builds, stores and refreshes the player's market offers and drives the dialog that shows them. A
 * Refreshed message schedules OnTick once, scores every stock item the player qualifies for into
 * candidate bags (ComputeCandidates), fills the saved offer list up to a level-based count
 * (BuildOffers), and publishes it. Every handled message ends in UpdateOffers, except TypesAdded
 * without statistics records once ready. UpdateOffers re-requests each offer's nodes, pushes the
 * list to the dialog, disables every offer and sets publishAt one second ahead; OnTick publishes
 * when that time passes. The offers list is shared state: the dialog, the published
 * MarketOfferList and the saved setting all take it whole.
 */
using System.Linq;
using Algorithms;
using AnimationData;
using App.Actions;
using App.Core;
using App.Threading;
using App.Views;
using Archive;
using Behaviors;
using Commands;
using Configuration;
using Core;
using Game2;
using Handlers;
using Hud;
using Logging;
using Models;
using Nodes;
using Sessions;
using TutorialSteps;
using Views;

namespace App.Scenes
{
    /// <summary>
    /// Computes the market offers that suit the player's level and manages the dialog that shows them.
    /// </summary>
    public sealed class MarketOffersController : ViewMediator<MarketOffersController>
    {
        private const int OfferRenewalSeconds = 600;
        private const int MinOfferCount = 3;
        private const int MaxOfferCount = 6;
        private const uint LevelAttributeId = 100u;
        private const uint HeadquarterId = 7799u;
        private const uint PreferredRangeId = 6357u;
        private const uint ViewTargetId = 5185u;
        private const ushort PublishDelayMilliseconds = 1000;
        /// <summary>
        /// Bag key that ComposeOffer favours while no offer holds an entry from it; set in
        /// GetSettings.
        /// </summary>
        private ValueRange preferredRange;
        private readonly CallbackScheduler scheduler;
        /// <summary>
        /// Guards against scheduling OnTick twice; cleared in GetContext when the tick is
        /// unscheduled.
        /// </summary>
        private bool scheduled;
        /// <summary>
        /// Due time in ticks for the next PublishOffers; zero means nothing is pending.
        /// </summary>
        private long publishAt;
        private MarketOffersDialog dialog;
        private PrimaryItem viewTarget;
        /// <summary>
        /// Total of candidates added across all bags by the last ComputeCandidates; caps how many
        /// offers BuildOffers may create.
        /// </summary>
        private int candidateCount;
        /// <summary>
        /// Set once the first Refreshed message has built offers; dialog requests and statistics
        /// updates are ignored until then.
        /// </summary>
        private bool ready;
        /// <summary>
        /// Serialized offer list that LoadOffers falls back to when the stored setting is empty.
        /// </summary>
        private readonly string defaultOffers = Text2.Messages2.DefaultMarketOffers();
        private readonly System.Random random = new System.Random();
        private readonly System.Collections.Generic.List<Track> offers = new System.Collections.Generic.List<Track>();
        /// <summary>
        /// Candidates grouped by the owner node of their stock item, so ComposeOffer can draw all
        /// entries of one offer from a single group.
        /// </summary>
        private readonly SynchronizedAutoDictionary<RequirementNode, Bag<OfferCandidate>> candidates =
            new SynchronizedAutoDictionary<RequirementNode, Bag<OfferCandidate>>();

        /// <param name="p_scheduler">Scheduler that calls the controller on every tick.</param>
        public MarketOffersController(CallbackScheduler p_scheduler)
        {
            // Scheduling happens later, on the first Refreshed message, not at construction.
            scheduler = p_scheduler;
        }

        /// <inheritdoc />
        public override void Activate()
        {
            ((Context<MarketOffersController>)this).GetEntityContext().Attach(this, new string[]{EventKey<Refreshed>.Key, EventKey<PlaceholderController>.Key,
                EventKey<TypesAdded>.Key});
        }

        /// <inheritdoc />
        public override void HandleMessage(IMessage p_message)
        {
            // Of the three attached messages, only Refreshed starts the tick and computes offers;
            // the other two do nothing until ready is set.
            if (((IMessage)p_message).GetKey() == EventKey<TypesAdded>.Key)
            {
                if (ready)
                {
                    // Only a statistics change can alter the level-based count, so other added
                    // types end handling here without UpdateOffers.
                    if ((p_message as TypesAdded).Types.Contains(typeof(StatisticsRecord)))
                    {
                        int i = GetOfferCount();
                        // Rebuilding only on a count change keeps existing offers stable, e.g. a
                        // level change from 7 to 8 keeps 5 offers.
                        if (i != offers.Count)
                        {
                            ComputeCandidates();
                            BuildOffers(System.Math.Min(i, candidateCount));
                        }
                    }
                    else
                    {
                        return;
                    }
                }
            }
            else if (((IMessage)p_message).GetKey() == EventKey<PlaceholderController>.Key)
            {
                if (ready == true) ShowDialog();
            }
            else if (((IMessage)p_message).GetKey() == EventKey<Refreshed>.Key)
            {
                // Refreshed can arrive more than once; the flag keeps OnTick registered a single
                // time.
                if (!scheduled) scheduler.Schedule(new CallbackScheduler.TickHandler(OnTick));
                scheduled = true;
                ComputeCandidates();
                BuildOffers(System.Math.Min(GetOfferCount(), candidateCount));
                // Publishes immediately; later publishes go through publishAt and OnTick.
                PublishOffers();
                ready = true;
            }
            UpdateOffers();
        }

        /// <inheritdoc />
        public override void GetSettings()
        {
            // Reads the publish target and the preferred bag key; listeners are notified after
            // both are set.
            viewTarget = ((TrackerBase)GetName()).Context().Tags().GetByHandle(ViewTargetId);
            preferredRange = ((TrackerBase)GetName()).Store().Section2().Find(PreferredRangeId);
            NotifyListeners();
        }

        /// <inheritdoc />
        public override void GetContext()
        {
            // Detaches the handler before disposing so the discarded dialog cannot call back into
            // this controller.
            if (dialog != null)
            {
                dialog.RemoveItemsChangedHandler(new System.EventHandler<PayloadEventArgs>(OnDialogAction));
                dialog.Dispose();
                dialog = null;
            }
            if (scheduled) scheduler.Unschedule(new CallbackScheduler.TickHandler(OnTick));
            scheduled = false;
            // Dropping offers and candidates here means the next Refreshed rebuilds everything
            // from the stored setting.
            offers.Clear();
            viewTarget = null;
            candidates.Clear();
            base.GetContext();
        }

        private void SchedulePublish()
        {
            // The context's GetTotalBytes value is used as the current time in DateTime ticks, as
            // in OnTick, RefreshOffer and OnDialogAction; the publish is due 1000 ms later.
            publishAt = new System.DateTime(((TrackerBase)GetName()).Context().GetTotalBytes()).AddMilliseconds(PublishDelayMilliseconds).Ticks;
        }

        /// <summary>
        /// Leaves offers untouched when no candidate exists. Otherwise it reloads the saved offers,
        /// appends new ones until p_count is reached and saves the result; saved offers beyond
        /// p_count are kept, not trimmed.
        /// </summary>
        private void BuildOffers(int p_count)
        {
            if (0 < candidates.Count)
            {
                offers.Clear();
                offers.AddRange(LoadOffers());
                for (int i = offers.Count; i < p_count; i++)
                {
                    // New offer indices continue in steps of ten from the previous offer: saved
                    // indices 10 and 20 give the next offer 30, and an empty list starts at 10.
                    var offer = new Track(i > 0 ? offers[i - 1].Index + 10 : 10);
                    ComposeOffer(offer, GetEntryCount());
                    offers.Add(offer);
                }
                SaveOffers(offers);
            }
        }

        /// <summary>
        /// Rebuilds every candidate bag from scratch. For each stock item whose requirements are
        /// met, one candidate per level step from its minimum level up to the player's level (no
        /// higher than the item's maximum level) is scored and added to the bag of the item's
        /// owner.
        /// </summary>
        private void ComputeCandidates()
        {
            var level = ((TrackerBase)GetName()).Context().Pages().Store(LevelAttributeId);
            var stocks = ((EntityRegistry<Component2>)((TrackerBase)GetName()).Store().Section12()).GetItem().Where(IsStock);
            int i = 0;
            candidates.Clear();

            foreach (var stock in stocks)
            {
                bool foundAccessTransport = stock.MeetsRequirements(((TrackerBase)GetName()).Context(), new ShortcutKey[0]);
                var period = new OfferGroup(stock, foundAccessTransport);
                if (foundAccessTransport == true)
                {
                    long periodLevel = level - period.MinLevel;
                    // How far the player's level exceeds the item's maximum level, never negative.
                    long duration = System.Math.Max(0, level - period.MaxLevel);
                    for (int j = period.MinLevel; j <= period.MaxLevel; j++)
                    {
                        var prodVehicle = period.Item.GetSecondaryNodes().First();
                        int periodIndex = j - period.MinLevel;
                        // Stops at the first step above the player's level, so an item with
                        // minimum level 5 yields nothing for a level 4 player.
                        if (0 > level - j) break;

                        var reader = new OfferCandidate();
                        reader.Slot = (ushort)(periodIndex + 1);

                        if (0 < periodIndex)
                        {
                            // The ratio cancels out: the factor is 1.4^k × (Revision + 1 − 0.1j) /
                            // Revision / Slot. For k = 1, j = 3, Revision 10 and Slot 2: 1.4 ×
                            // 10.7 / 10 / 2 ≈ 0.749. The first step keeps the default 1.
                            float ratio = prodVehicle.Multiplier / 1.4f;
                            uint limit = period.Item.Revision;
                            reader.PriceFactor =
                                (float)(ratio * System.Math.Pow(1.4f, periodIndex) /
                                ratio * (limit + (1f - j * 0.1f))) /
                                limit / reader.Slot;
                        }

                        reader.Group = period;

                        // The score sums four capped parts worth 20, 45, 20 and 15, so it lies
                        // between 0 and 100. Example: multiplier 3, level 12, range 2 to 40, j = 4
                        // gives 4 + 22.5 + 0 + 3 = 29.5.
                        double output = System.Math.Min(1d, prodVehicle.Multiplier / 15d) * 20d;
                        double duration_ = System.Math.Min(1d, periodLevel / 20d) * 45d;
                        double periodLevel_ = System.Math.Min(1d, duration / 20d) * 20d;
                        double looking = System.Math.Min(1d, (j - period.MinLevel) / 10d) * 15d;

                        reader.Score = output + duration_ + periodLevel_ + looking;

                        candidates[stock.GetOwner()].Add(reader);
                        ++i;
                    }
                }
            }

            candidateCount = i;
        }

        /// <summary>
        /// Requests the headquarter node for the offer, then either requests each missing entry
        /// node with its count and weight or updates the existing one. An offer evaluated as
        /// expired at the current time is recomposed and refreshed again.
        /// </summary>
        private void RefreshOffer(Track p_offer)
        {
            ((Context<MarketOffersController>)this).GetCommandSender().Send(new ItemRequest()
            {
                Item = ((EntityRegistry<Component2>)((TrackerBase)GetName()).Store().Section12()).Find(HeadquarterId),
                Callback = node => p_offer.SetNode(node)
            });

            foreach (var entry in p_offer.Entries)
            {
                if (null == entry.Node)
                {
                    ((Context<MarketOffersController>)this).GetCommandSender().Send(new ItemRequest()
                    {
                        Item = ((EntityRegistry<Component2>)((TrackerBase)GetName()).Store().Section12()).Find(entry.Delay),
                        Callback = node => entry.Node = node,
                        Count = entry.Count,
                        Weight = entry.Scale
                    });
                }
                else
                {
                    ((Context<MarketOffersController>)this).GetCommandSender().Send(new ItemUpdateRequest() { Item = entry.Node });
                }
            }

            if (p_offer.EvaluateAt(((TrackerBase)GetName()).Context().GetTotalBytes()) == EffectTable.Expired)
            {
                ComposeOffer(p_offer, GetEntryCount());
                RefreshOffer(p_offer);
            }
        }

        /// <summary>
        /// Replaces an offer's entries with up to p_count candidates from one bag. A random budget
        /// is split into score targets, and each target takes the nearest unpicked candidate. The
        /// offer is re-enabled, relabelled and its start time reset to zero.
        /// </summary>
        private void ComposeOffer(Track p_le, int p_count)
        {
            p_le.Enabled = true;
            p_le.Label = PickLabel();
            p_le.Entries.Clear();
            p_le.StartTime = 0;

            // The preferred bag is used only while no offer already holds a preferred entry and
            // the bag exists; otherwise a random bag is chosen.
            var available = offers.Any(HasPreferredEntry) || !candidates.ContainsKey(preferredRange)
                ? MathUtil.PickRandom(candidates).Value
                : candidates[preferredRange];
            available.Prepare();
            var max = available.Max(candidate => candidate.Score);
            var min = available.Min(candidate => candidate.Score);
            var length = max - min;
            var minRatio = 0.03;
            var maxRatio = 0.97;
            var exp = 1d;
            // With exponent 1 the ratio is uniform between 0.03 and 0.97.
            var ratiy = minRatio + System.Math.Pow(UnityEngine.Random.value, exp) * (maxRatio - minRatio);
            // Example: scores 10 to 50, two entries, ratio 0.5 give budget 10 + 0.5 × 40 × 2 = 50.
            var budget = min + ratiy * (max - min) * p_count;
            var selection = new System.Collections.Generic.List<OfferCandidate>();

            for (int i = p_count; i > 0; i--)
            {
                double target;
                if (i == 1)
                {
                    // The last entry takes whatever budget remains.
                    target = budget;
                }
                else
                {
                    var remainingRatio = budget / max;
                    // The lower bound only rises above min when the remaining budget exceeds i
                    // entries at max score. With budget 50, max 50 and i = 2 the target is drawn
                    // from 10 up to 50; a target of 30 leaves 20 for the last entry.
                    var product = min + System.Math.Max(0, remainingRatio - i) * length;
                    target = MathUtil.Random(product, System.Math.Min(budget, max));
                    budget = System.Math.Max(0, budget - target);
                }

                OfferCandidate bestReader = null;
                double bestValueDiff = double.MaxValue;
                // Excludes candidates whose stock item is already chosen for this offer, so each
                // item appears at most once.
                var values = available.Where(candidate => !selection.Any(other =>
                    (ModelEntity)candidate.Group.Item == (ModelEntity)other.Group.Item));
                var notUsedValues = values.Where(IsUnusedCandidate);
                // Candidates not already used by any offer (same item and slot) are preferred, but
                // reused ones are allowed when nothing else is left.
                if (0 < notUsedValues.Count())
                {
                    values = notUsedValues;
                }

                foreach (var value in values)
                {
                    double valueDiff = System.Math.Abs(target - value.Score);
                    if (valueDiff < bestValueDiff)
                    {
                        bestReader = value;
                        bestValueDiff = valueDiff;
                    }
                }

                // Running out of candidates ends the offer with fewer entries than requested.
                if (null == bestReader) break;
                selection.Add(bestReader);
            }

            // Shuffles so that entry order does not follow the descending target order.
            foreach (var reader in selection.OrderBy(candidate => random.Next()))
            {
                p_le.Entries.Add(new Track.TrackEntry() { Delay = ((ModelEntity)reader.Group.Item).Id,
                    Count = reader.Slot, Scale = reader.PriceFactor });
            }
        }

        /// <summary>
        /// Reads the stored offer list, falling back to the default string. Any deserialization
        /// error is logged and yields an empty list, so BuildOffers then composes every offer anew.
        /// </summary>
        private System.Collections.Generic.IList<Track> LoadOffers()
        {
            string offersString = GetName().AppContext().GetValue(Life.Model.Setting.MarketPlaceOffers) as string;
            if (string.IsNullOrEmpty(offersString)) offersString = defaultOffers;
            try
            {
                var serializer = new Serializer(null);
                return serializer.DeserializeTyped<System.Collections.Generic.List<Track>>(offersString, (SerializerOptions)null);
            }
            catch (System.Exception exception)
            {
                Log.Error(Text2.Messages2.LoadOffersFailed(), exception);
            }

            return new System.Collections.Generic.List<Track>();
        }

        /// <summary>
        /// Writes the whole list to the same setting LoadOffers reads; a failure is logged and
        /// otherwise ignored.
        /// </summary>
        private void SaveOffers(System.Collections.Generic.IList<Track> p_offers)
        {
            try
            {
                var serializer = new Serializer(null);
                string offersString = serializer.Serialize(p_offers);
                GetName().AppContext().SetValue(Life.Model.Setting.MarketPlaceOffers, offersString);
            }
            catch (System.Exception exception)
            {
                Log.Error(Text2.Messages2.SaveOffersFailed(), exception);
            }
        }

        /// <summary>
        /// Refreshes nodes, then sets a publish one second later and shows the list in any dialog.
        /// All offers end disabled; ShowDialog enables them again.
        /// </summary>
        private void UpdateOffers()
        {
            offers.ForEach(RefreshOffer);
            SchedulePublish();
            if (dialog != null) dialog.SetOffers(offers, true);
            foreach (var offer in offers) offer.Enabled = false;
        }

        /// <summary>
        /// Publishes, for the bought units, how much of each owner node they take. The direct part
        /// is the sum of each unit's ComputeScore per bonus owner, and every scope-filtered input
        /// adds its ScaleCeiling of node times container to its parent's offset.
        /// </summary>
        private void PublishStockAccess(System.Collections.Generic.IEnumerable<Unit> p_units)
        {
            var stockAccesses = new System.Collections.Generic.Dictionary<RequirementNode, MappedEntry.ParentLink>();

            var values = p_units.Where(unit => null != unit);
            var valuesGroup = values.GroupBy(unit => unit.GetBonus().GetOwner());
            foreach (var valueGroup in valuesGroup)
            {
                uint used = 0;
                foreach (var value in valueGroup) used += value.ComputeScore();

                // GroupBy keys are distinct, so Add cannot meet a duplicate key here; the second
                // loop adds only missing parents.
                stockAccesses.Add(valueGroup.Key, new MappedEntry.ParentLink() { Parent = valueGroup.Key, Offset = used });
            }

            foreach (var model in p_units)
            {
                foreach (MappedEntry product in ScopeExtensions.FilterByScope(model.GetBonus().Inputs(), ((TrackerBase)GetName()).Context()))
                {
                    if (!stockAccesses.ContainsKey(product.GetParent())) stockAccesses.Add(product.GetParent(),
                        new MappedEntry.ParentLink() { Parent = product.GetParent(), Offset = 0 });

                    stockAccesses[product.GetParent()].Offset += product.ScaleCeiling(model.GetNode() * model.GetContainer());
                }
            }

            var customData = new Life.Unity.Model.ViewCustomDataSet();
            customData.Add(Text2.Messages2.StockAccessKey(),
                stockAccesses.Values);

            ((Dispatcher)((Context<MarketOffersController>)this).GetEntityContext()).Publish(new ViewAttachRequest()
            { TargetKind = viewTarget, CustomData = customData, PrefabPath = Text2.Messages2.OwnedStockPrefab() });
        }

        /// <summary>
        /// Count is floor(3 + (level − 3) / 2) capped at 6: level 7 gives 5, level 9 and above give
        /// 6, and level 1 gives 2, so levels below 3 yield fewer than MinOfferCount.
        /// </summary>
        private int GetOfferCount()
        {
            long level = ((TrackerBase)GetName()).Context().Pages().Store(LevelAttributeId);
            int count = System.Math.Min((int)System.Math.Floor(MinOfferCount + (level - MinOfferCount) * 0.5d), MaxOfferCount);
            return count;
        }

        /// <summary>
        /// Entries per offer by player level. Levels 3 to 6 use fixed rules; every other level,
        /// including those below 3, draws from a weighted table.
        /// </summary>
        private int GetEntryCount()
        {
            int level = (int)((TrackerBase)GetName()).Context().Pages().Store(LevelAttributeId);
            switch (level)
            {
                case 3: return 1;
                case 4: case 5: return MathUtil.Random(1, 3);
                case 6: return MathUtil.Random(1, 4);
                default:
                    {
                        // Weights grow with level using integer division: level 12 gives weights
                        // 12, 7, 5 and 4 for 4, 3, 2 and 1 entries, so larger offers become
                        // likelier.
                        var weight = new System.Collections.Generic.Dictionary<int, int>
                        {
                            {4, level},
                            {3, 1 + level / 2},
                            {2, 1 + level / 3},
                            {1, 1 + level / 4}
                        };

                        return MathUtil.Random(weight, (System.Random)null);
                    }
            }
        }

        /// <summary>
        /// Creates and subscribes the dialog on first use only; each call re-enables the offers
        /// that UpdateOffers disabled.
        /// </summary>
        private void ShowDialog()
        {
            if (null == dialog)
            {
                dialog = new MarketOffersDialog(this, Text2.Messages2.MarketDialogueId());
                dialog.AddItemsChangedHandler(new System.EventHandler<PayloadEventArgs>(OnDialogAction));
            }

            foreach (var offer in offers) offer.Enabled = true;
            dialog.View();
        }

        private void HideDialog()
        {
            if (null != dialog) dialog.Root();
        }

        /// <summary>
        /// The published MarketOfferList holds a reference to the live offers list, not a copy, so
        /// later changes to the list are visible through it.
        /// </summary>
        private void PublishOffers()
        {
            var entities = ((ServiceLocator<TrackerBase>)GetName()).GetEntityContext();
            var holder = new OwnerDisplayHolder();
            var offerList = new MarketOfferList();
            offerList.Offers = offers;
            holder.displayInfo = offerList;
            holder.owner = viewTarget;
            ((Dispatcher)entities).Publish(holder);
        }

        /// <summary>
        /// Close hides the dialog. Validate opens the resolve dialog and returns without saving.
        /// Every other action needs a Track payload, and after the switch the offer list is saved.
        /// </summary>
        private void OnDialogAction(object p_sender, PayloadEventArgs p_args)
        {
            if (p_args.GetSource() != ButtonAction.Close)
            {
                var offer = p_args.GetPayload() as Track;
                if (p_args.GetSource() == ButtonAction.Validate)
                {
                    ((Dispatcher)((Context<MarketOffersController>)this).GetEntityContext()).Publish(new SceneRequest(
                        new ResolveDialogWidget(this, GetName(), ((Context<MarketOffersController>)this).GetCommandSender(),
                            Text2.Messages2.ResolveDialogId(), Text2.Messages2.ResolveDialogTitle(), p_args.GetPayload() as RequirementNode),
                        this, null));
                    return;
                }

                if (null == offer)
                {
                    return;
                }

                switch (p_args.GetSource())
                {
                    case ButtonAction.Launch:
                        dialog.ShowOffer(offer, true);
                        break;

                    case ButtonAction.Buy:
                        {
                            // Buy sends one query per node and counts down successful replies.
                            // Stock access is published only when every query has succeeded, since
                            // a failed reply stops the countdown.
                            var stocks = offer.Nodes.ToList();
                            var stockLeft = stocks.Count;
                            System.Action<bool, System.Collections.Generic.IList<QuantifiedNode>> completed = (success, _) =>
                            {
                                if (!success) return;
                                if (--stockLeft == 0) PublishStockAccess(stocks);
                            };

                            foreach (var stock in offer.Nodes)
                            {
                                ((Context<MarketOffersController>)this).GetCommandSender().Send(new ItemQueryRequest()
                                { Item = stock, Callback = completed });
                            }

                            ((Context<MarketOffersController>)this).GetCommandSender().Send(new FetchRecordsCommand() { StartIndex = 7882u });
                            // Recomputes candidates before recomposing the bought offer, so the
                            // new entries reflect the purchase.
                            ComputeCandidates();
                            ComposeOffer(offer, GetEntryCount());
                            UpdateOffers();
                            dialog.Root();
                            break;
                        }

                    case ButtonAction.Show:
                        ComposeOffer(offer, GetEntryCount());
                        // Show recomposes the offer and starts it 600 seconds from now; OnTick
                        // refreshes the dialog when that time is reached.
                        offer.StartTime = new System.DateTime(((TrackerBase)GetName()).Context().GetTotalBytes()).AddSeconds(OfferRenewalSeconds).Ticks;
                        UpdateOffers();
                        dialog.OnOfferChanged(offer);
                        break;

                    case ButtonAction.RepurchaseOffer:
                        SellOffer(offer);
                        UpdateOffers();
                        break;

                    case ButtonAction.Ignore:
                        break;

                    case ButtonAction.TradeClick:
                        break;
                }

                SaveOffers(offers);
                return;
            }

            HideDialog();
        }

        /// <summary>
        /// An owned node is queried, and on success the offer restarts now and is enabled. Any
        /// other node opens the item list dialog for it instead.
        /// </summary>
        private void SellOffer(Track p_le)
        {
            var stock = p_le.GetNode();
            if (stock.GetParent() == EffectTable.Owned)
            {
                ((Context<MarketOffersController>)this).GetCommandSender().Send(new ItemQueryRequest()
                {
                    Item = stock,
                    Callback = (success, _) =>
                    {
                        if (success)
                        {
                            p_le.StartTime = ((TrackerBase)GetName()).Context().GetTotalBytes();
                            p_le.Enabled = true;
                        }
                    }
                });
                return;
            }

            ((Dispatcher)((Context<MarketOffersController>)this).GetEntityContext()).Publish(new SceneRequest(
                new ItemListWidget(this, GetName(), Text2.Messages2.ItemListDialogId(), Text2.Messages2.ItemListTitle(), stock, null),
                null, new object[] { stock }));
        }

        /// <summary>
        /// Called each tick with p_em as elapsed seconds. It first runs a due publish, then
        /// refreshes an open dialog once if any offer's start time fell within the last tick.
        /// </summary>
        private void OnTick(float p_em)
        {
            if (0 < publishAt && publishAt <= ((TrackerBase)GetName()).Context().GetTotalBytes())
            {
                PublishOffers();
                publishAt = 0;
            }

            if (null == dialog) return;

            // Converts seconds to 100-nanosecond ticks: 0.02 s gives a window of 200,000 ticks.
            long timePrecision = (long)(p_em * 10000000);
            foreach (var offer in offers)
            {
                if (offer.StartTime <= ((TrackerBase)GetName()).Context().GetTotalBytes() && offer.StartTime > ((TrackerBase)GetName()).Context().GetTotalBytes() - timePrecision)
                {
                    dialog.SetOffers(offers);
                    break;
                }
            }
        }

        /// <summary>
        /// Picks a random stock description that has a cached message and is not yet any offer's
        /// label.
        /// </summary>
        private string PickLabel()
        {
            var stocks = ((EntityRegistry<Component2>)((TrackerBase)GetName()).Store().Section12()).GetItem().Where(IsLabelCandidate);
            return ((RequirementNode)MathUtil.PickRandom(stocks.Where(IsUnusedLabel))).Description;
        }

        private static bool IsStock(Component2 p_item)
        {
            return ShortcutKey.Stock == ((ModelEntity)p_item).Category;
        }

        private bool IsLabelCandidate(Component2 p_item)
        {
            return ShortcutKey.Stock == ((ModelEntity)p_item).Category
                && !string.IsNullOrEmpty(((RequirementNode)p_item).Description)
                && ((TrackerBase)GetName()).Cache().HasMessage(((RequirementNode)p_item).Description);
        }

        private bool IsUnusedLabel(Component2 p_item)
        {
            return !offers.Any(offer => offer.Label == ((RequirementNode)p_item).Description);
        }

        private bool HasPreferredEntry(Track p_offer)
        {
            return p_offer.Entries.Any(IsPreferredEntry);
        }

        /// <summary>
        /// A candidate counts as used when any offer has an entry with the same item id and slot.
        /// </summary>
        private bool IsUnusedCandidate(OfferCandidate p_candidate)
        {
            return !this.offers.Any(offer => offer.Entries.Any(entry =>
                 entry.Delay == ((ModelEntity)p_candidate.Group.Item).Id && entry.Count == p_candidate.Slot));
        }

        /// <summary>
        /// Entries whose node is not yet resolved never count as preferred.
        /// </summary>
        private bool IsPreferredEntry(Track.TrackEntry p_entry)
        {
            return null != p_entry.Node && (ModelEntity)p_entry.Node.GetBonus().GetOwner() == (ModelEntity)preferredRange;
        }

        /// <summary>
        /// One purchasable step of a stock item: its slot, price factor, score and the group it
        /// came from.
        /// </summary>
        private sealed class OfferCandidate
        {
            public float PriceFactor = 1f;
            public ushort Slot = 1;
            public OfferGroup Group;
            public double Score;
        }

        /// <summary>
        /// Level range and ownership state of one stock item, shared by all its candidates.
        /// </summary>
        private sealed class OfferGroup
        {
            public readonly Component2 Item;
            public readonly int MinLevel;
            public readonly bool IsOwned;
            public readonly int MaxLevel = 40;

            public OfferGroup(Component2 p_item, bool p_owned)
            {
                Item = p_item; var period = ((RequirementNode)p_item).GetLinkedNodes();
                // The minimum level comes from the first linked node of Level category; First
                // throws InvalidOperationException when none exists.
                MinLevel = (int)period.First(node => ((ModelEntity)node).Category == ShortcutKey.Level).Minimum;
                MaxLevel = ((RequirementNode)p_item).Limit2;
                this.IsOwned = p_owned;
            }
        }
    }
}

namespace TutorialSteps
{
    /// <summary>
    /// Display payload carrying the offer list to the view target in PublishOffers.
    /// </summary>
    public class MarketOfferList : Core.Context
    {
        private System.Collections.Generic.IList<Game2.Track> offers;

        public System.Collections.Generic.IList<Game2.Track> Offers
        {
            get { return this.offers; }
            set { this.offers = value; }
        }
    }
}
