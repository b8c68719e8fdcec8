/*
 * Two mediators manage reward windows and confirmation dialogs, one for stories and one for
 * level-ups. Each forwards every subscribed message and every UI event into a Relay built in
 * GetSettings from its binder's behaviors. StoryRewardController keeps one list loader, one story
 * window and any number of item loaders, and tears them all down in CloseAll.
 * LevelUpRewardController queues pending level-ups, shows their windows one at a time and chains
 * confirmation dialogs so only one is asked at once. Accepting a dialog sends an AddItemsCommand
 * for the reward entries that pass the same ValueRange filter.
 */
using System;
using System.Collections.Generic;
using Algorithms;
using App.Actions;
using App.Core;
using App.Threading;
using Commands;
using Configuration;
using Core;
using Features;
using Game2;
using Handlers;
using Hud;
using Life.Unity.Model;
using AnimationData;
using Nodes;
using Sessions;
using TutorialSteps;
using Views;

namespace App.Scenes
{
    /// <summary>
    /// Story variant: SetTag, AddItemLoader and ShowStoryView create views on demand,
    /// ShowStoryReward asks for confirmation, and CloseAll removes everything.
    /// </summary>
    public sealed class StoryRewardController : ViewMediator<StoryRewardController>
    {
        private const String TITLE = "social_reward_story_title";
        private const String TEMPLATE = "social_reward_story_info";
        /// <summary>
        /// Receives this controller through SetSubject and supplies the behaviors the relay
        /// forwards to.
        /// </summary>
        private readonly ActionBinderBase binder;
        /// <summary>
        /// Ids resolved through Store().Section5().Find; a reward entry qualifies when its
        /// ValueRange parent contains the item found for any of them.
        /// </summary>
        private readonly uint[] compositeRewardRules = new uint[] { 5753 };

        /// <summary>
        /// Every loader here subscribes OnUITriggered, so each one must be unsubscribed and
        /// disposed in CloseAll or CloseItemLoaders.
        /// </summary>
        private readonly List<RewardItemLoader> propBoxs = new List<RewardItemLoader>();

        /// <summary>
        /// At most one list loader; SetTag creates it and CloseStoryLoader clears it.
        /// </summary>
        private RewardListLoader popAppearance;
        /// <summary>
        /// Null until GetSettings runs. HandleMessage drops messages before that, while
        /// OnUITriggered expects it to be set.
        /// </summary>
        private Relay compositeHandler;
        /// <summary>
        /// At most one story window; ShowStoryView does nothing while it exists.
        /// </summary>
        private WidgetWindowHost popNode;
        public StoryRewardController(ActionBinderBase stories) {
            this.binder = stories;
        }

        public override void Activate(){
            ((Context<StoryRewardController>)this).GetContext().Attach(this, new string[] { EventKey<ElementStyled>.Id, EventKey<RewardTextData>.Id, EventKey<ResponseData>.Id, EventKey<ItemReceived>.Id });
        }

        /// <summary>
        /// Each message is wrapped in a ComponentMessage, so the relay receives messages and UI
        /// events through the same Push.
        /// </summary>
        public override void HandleMessage(IMessage e) {
            if (this.compositeHandler != null) {
                this.compositeHandler.Push(new ComponentMessage { component = e });
            }
        }

        public override void GetSettings()
        {
            this.binder.SetSubject(this);
            // Add is passed as the change handler and releases any relay that is not empty. The
            // cast on the next line makes the base NotifyListeners run, because this class hides
            // that name with a bool method.
            this.compositeHandler = new Relay(new Forwarder(this.binder.Behaviors()), new Relay.ChangeHandler(this.Add));
            ((ViewMediator<StoryRewardController>)this).NotifyListeners();
        }

        /// <summary>
        /// Teardown entry point: disposes every loader and window this controller owns.
        /// </summary>
        public override void GetContext()
        {
            this.CloseAll();
        }

        private void Add(Relay comp) {
            if (!comp.IsEmpty) {
                comp.Release();
            }
        }

        private void OnUITriggered(object o, PayloadEventArgs e)
        {
            this.compositeHandler.Push(e);
        }

        internal void SetTag(String nodeId)
        {
            // A later call with another nodeId is ignored until CloseStoryLoader clears the
            // current loader.
            if (this.popAppearance == null)
            {
                this.popAppearance = new RewardListLoader(base.GetName(), nodeId);
                this.popAppearance.AddItemsChangedHandler(new EventHandler<PayloadEventArgs>(this.OnUITriggered));
            }
        }

        internal void AddItemLoader(TimedRecord node, String name) {
            // Not deduplicated: calling twice with the same name adds two loaders.
            RewardItemLoader popBeatPrize = new RewardItemLoader(this, node, name);
            popBeatPrize.AddItemsChangedHandler(new EventHandler<PayloadEventArgs>(this.OnUITriggered));
            this.propBoxs.Add(popBeatPrize);
        }

        internal void ShowStoryView(TimedRecord node, String name) {
            if (this.popNode == null)
            {
                // The window name is the story prefix plus name, and the record is queued before
                // View is called.
                this.popNode = new WidgetWindowHost(base.GetName(), Text2.Messages2.StoryViewPrefix() + name, new WidgetWindowHost.WidgetSettings { OnEvent = this.OnUITriggered });
                this.popNode.QueueDataSet(new ViewCustomDataSet { { Text2.Messages2.RecordKey(), node } });
                this.popNode.View();
            }
        }

        internal void ShowStoryReward(TimedRecord node) {
            TrackerBase tracker = (TrackerBase)base.GetName();
            var nodeParams = new PropertyBag(new PropertyBag[0]);
            // The container's description is localized and passed as the name parameter to both
            // the title and the summary.
            nodeParams.Put(Text2.Messages2.NameKey(), tracker.Cache().Localize(((RequirementNode)node.GetContainer()).Description));
            ((Context<StoryRewardController>)this).GetTransform().Send(new CallbackMessage
            {
                state = this,
                callbackKey = ConfigKeys.regionKey,
                options = new LocalizedStrings
                {
                    title = tracker.Cache().LocalizeWithSettings(Text2.Messages2.StoryTitleKey(), nodeParams),
                    summary = tracker.Cache().LocalizeWithSettings(Text2.Messages2.StoryInfoKey(), nodeParams),
                    caption = tracker.Cache().GetSettings().Get(Text2.Messages2.ConfirmKey()) as string
                },
                onResult = result =>
                {
                    // Only Accepted grants rewards; any other result sends nothing.
                    if (Severity.Accepted == result)
                    {
                        // Candidates are the container's sockets filtered by the current context's
                        // scope.
                        IEnumerable<MappedEntry> candidates = ScopeExtensions.FilterByScope(node.GetContainer().Sockets(), ((TrackerBase)((ViewMediator<StoryRewardController>)this).GetName()).Context());
                        // An entry is kept when it has a ValueRange parent whose entries contain
                        // the item found for at least one rule id. With the single rule id, for
                        // example, an entry is kept only if its range holds that one item. The
                        // cast to ViewMediator calls the base GetName, because this class hides
                        // GetName with an empty method.
                        List<MappedEntry> rewards = Enumerables.ToList<MappedEntry>(Enumerables.Where<MappedEntry>(candidates, entry =>
                            TypeUtil.Is<ValueRange>(entry.GetParent()) &&
                            Enumerables.Any<uint>(this.compositeRewardRules, id => (entry.GetParent() as ValueRange).Entries().Contains(((TrackerBase)((ViewMediator<StoryRewardController>)this).GetName()).Store().Section5().Find(id)))));
                        ((Context<StoryRewardController>)this).GetTransform().Send(new AddItemsCommand { Entries = rewards, Ratio = 0.1f, Item = node });
                    }
                }
            });
        }

        /// <summary>
        /// Hides the base GetName; code that needs the base value uses base or a ViewMediator cast.
        /// </summary>
        internal new void GetName() { }

        internal void GetTag() { }

        internal bool Deactivate()
        {
            // True when at least one item loader is open.
            return 0 < this.propBoxs.Count;
        }

        internal new bool NotifyListeners()
        {
            // True when no story window is open.
            return this.popNode == null;
        }

        internal void CloseAll()
        {
            // Order: the list loader first, then the story window and warning-marked item loaders,
            // then every remaining item loader.
            this.CloseStoryLoader();
            this.CloseItemLoaders();
            // Walks backwards over what CloseItemLoaders left; the list is cleared after the loop,
            // not during it.
            for (var i = this.propBoxs.Count - 1; i >= 0; i--)
            {
                // A new delegate for the same method and target compares equal, so this removes
                // the handler added earlier.
                this.propBoxs[i].RemoveItemsChangedHandler(new EventHandler<PayloadEventArgs>(this.OnUITriggered));
                this.propBoxs[i].Dispose();
            }
            this.propBoxs.Clear();
        }

        internal void CloseStoryLoader()
        {
            if (this.popAppearance != null)
            {
                this.popAppearance.RemoveItemsChangedHandler(new EventHandler<PayloadEventArgs>(this.OnUITriggered));
                this.popAppearance.Dispose();
                this.popAppearance = null;
            }
        }

        internal void CloseItemLoaders()
        {
            if (this.popNode != null)
            {
                this.popNode.RemoveItemsChangedHandler(new EventHandler<PayloadEventArgs>(this.OnUITriggered));
                this.popNode.Dispose();
                this.popNode = null;
            }

            // Iterates over a copy because matching loaders are removed from propBoxs inside the
            // loop.
            foreach (RewardItemLoader popBeatPrize in Enumerables.ToList<RewardItemLoader>(this.propBoxs))
            {
                // Only loaders whose viewKey contains the warning marker are closed here; the
                // others stay for CloseAll.
                if (popBeatPrize.viewKey.Contains(Text2.Messages2.WarningMarker()))
                {
                    popBeatPrize.RemoveItemsChangedHandler(new EventHandler<PayloadEventArgs>(this.OnUITriggered));
                    popBeatPrize.Dispose();
                    this.propBoxs.Remove(popBeatPrize);
                }
            }
        }
    }

    /// <summary>
    /// Level-up variant: each EnqueueLevelUp adds a pending record and a window. GetName shows the
    /// windows one at a time, and GetTag and OnDialogResult chain the confirmation dialogs.
    /// </summary>
    public sealed class LevelUpRewardController : ViewMediator<LevelUpRewardController>
    {
        private const String TITLE = "social_reward_level_up_title";
        private const String TEMPLATE = "social_reward_level_up_info";
        private readonly ActorBinderBase binder;
        /// <summary>
        /// Same rule ids as the story controller, applied here to the reward set's linked nodes.
        /// </summary>
        private readonly uint[] compositeRewardRules = new uint[] { 5753 };
        private Relay compositeHandler;

        /// <summary>
        /// Pending level-ups in arrival order. The head is the one the open dialog refers to, and
        /// it is removed only after its result.
        /// </summary>
        private readonly Queue<PendingLevelUp> popDatas = new Queue<PendingLevelUp>();
        /// <summary>
        /// Windows in arrival order; only index 0 is shown.
        /// </summary>
        private List<WidgetWindowHost> popNode = new List<WidgetWindowHost>();
        public LevelUpRewardController(ActorBinderBase stories){
            this.binder = stories;
        }

        public override void Activate(){
            ((Context<LevelUpRewardController>)this).GetContext().Attach(this, new string[] { EventKey<ChildAttached>.Id, EventKey<ItemReceived>.Id });
        }

        public override void HandleMessage(IMessage e)
        {
            if (this.compositeHandler != null) {
                this.compositeHandler.Push(new ComponentMessage { component = e });
            }
        }

        public override void GetSettings()
        {
            this.binder.SetTarget(this);
            this.compositeHandler = new Relay(new Forwarder(this.binder.Behaviors()), new Relay.ChangeHandler(this.Add));
            ((ViewMediator<LevelUpRewardController>)this).NotifyListeners();
        }

        private void Add(Relay comp)
        {
            if (!comp.IsEmpty)
            {
                comp.Release();
            }
        }

        private void OnUITriggered(object o, PayloadEventArgs e)
        {
            this.compositeHandler.Push(e);
        }

        internal void EnqueueLevelUp(TimedRecord node, GroupRecord rewardSet, String rewardId)
        {
            // The queue and the window list grow together here, but OnDialogResult and GetName
            // shrink them separately.
            popDatas.Enqueue(new PendingLevelUp { entry = node, rewardSet = rewardSet, rewardId = rewardId });
            this.PopStarted(node, rewardSet, rewardId);
        }

        internal new void GetName() {
            // Does nothing when no window is open. After the first window is removed, the new first
            // one is shown.
            if(0 < popNode.Count) {
                // For example, with windows A, B and C: A is unsubscribed, disposed and removed,
                // then B is shown and C waits.
                var node = popNode[0];
                node.RemoveItemsChangedHandler(new EventHandler<PayloadEventArgs>(this.OnUITriggered));
                node.Dispose();
                popNode.Remove(node);
                if (0 < popNode.Count) {
                    popNode[0].View();
                }
            }
        }

        internal void GetTag()
        {
            // Does not dequeue; the head stays until OnDialogResult handles the answer.
            if (0 < popDatas.Count)
            {
                TrackerBase tracker = (TrackerBase)base.GetName();
                ((Context<LevelUpRewardController>)this).GetTransform().Send(new CallbackMessage
                {
                    state = this,
                    callbackKey = ConfigKeys.regionKey,
                    options = new LocalizedStrings
                    {
                        title = tracker.Cache().Localize(Text2.Messages2.LevelUpTitleKey()),
                        summary = tracker.Cache().Localize(Text2.Messages2.LevelUpInfoKey()),
                        caption = tracker.Cache().GetSettings().Get(Text2.Messages2.ConfirmKey()) as string
                    },
                    onResult = this.OnDialogResult
                });
            }
        }

        internal void Deactivate() { }

        internal new void NotifyListeners() { }

        private void PopStarted(TimedRecord node, GroupRecord rewardSet, String rewardId) {
            // One window per level-up, named from the story prefix and rewardId, with the record
            // and reward set queued as data.
            var npc = new WidgetWindowHost(base.GetName(), Text2.Messages2.StoryViewPrefix() + rewardId, new WidgetWindowHost.WidgetSettings { OnEvent = this.OnUITriggered });
            npc.QueueDataSet(new ViewCustomDataSet { { Text2.Messages2.RecordKey(), node }, { Text2.Messages2.RewardSetKey(), rewardSet } });
            popNode.Add(npc);
            // Shown right away only when it is the sole window; otherwise it waits until GetName
            // has closed the ones ahead of it.
            if (1 == popNode.Count) {
                npc.View();
            }
        }

        private void PopDequeue()
        {
            // Removes the head whose dialog just finished, then opens the next dialog if any
            // remain. With two pending level-ups, for example, two dialogs appear in sequence.
            this.popDatas.Dequeue();
            if (0 < popDatas.Count)
            {
                this.GetTag();
            }
        }

        private void OnDialogResult(Severity result) {
            if (Severity.Accepted == result) {
                // Peek, not Dequeue, keeps the head available; PopDequeue removes it afterwards.
                PendingLevelUp popParallaxBoxData = this.popDatas.Peek();
                List<MappedEntry> rewards = Enumerables.ToList<MappedEntry>(Enumerables.Where<MappedEntry>(popParallaxBoxData.rewardSet.GetLinkedNodes(), entry =>
                    TypeUtil.Is<ValueRange>(entry.GetParent()) &&
                    Enumerables.Any<uint>(this.compositeRewardRules, id => (entry.GetParent() as ValueRange).Entries().Contains(((TrackerBase)((ViewMediator<LevelUpRewardController>)this).GetName()).Store().Section5().Find(id)))));
                ((Context<LevelUpRewardController>)this).GetTransform().Send(new AddItemsCommand { Entries = rewards, Ratio = 0.1f, Item = popParallaxBoxData.entry });
            }
            // Runs on every result, accepted or not, so a declined level-up is dropped as well.
            this.PopDequeue();
        }

        private struct PendingLevelUp
        {
            public TimedRecord entry;
            public GroupRecord rewardSet;
            public String rewardId;
        }
    }
}
