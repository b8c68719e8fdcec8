/*
 * Two scene mediators drive the game's guided tutorial and hint popups by reacting to dispatcher
 * messages. TutorialManager maps container ids to HandlerSet bundles of step callbacks, which it
 * builds in GetSettings. A matching element event makes one bundle current, and later popup,
 * child-attach and style events are forwarded to it; the bundle is dropped when its element
 * closes. TutorialManager also tracks whether the tutorial popup is open and uses that flag to
 * decide when to request records after an item is placed. HintController builds one
 * HudButtonWidget per qualifying rank entry, fans screen and refresh events out to all of them,
 * shows a one-time hint recorded in PlayerPrefs, and turns widget and button events into outgoing
 * messages and requests.
 */
using System;
using System.Collections.Generic;
using Algorithms;
using AnimationData;
using App.Actions;
using App.Threading;
using App.Views;
using Archive;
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
    /// チュートリアルプロバイダ
    /// </summary>
    internal sealed class TutorialManager : ViewMediator<TutorialManager>
    {
        /// <summary>
        /// Used both as the handle looked up in Buffers() and as the StartIndex of the
        /// FetchRecordsCommand in HandleMessage, so the request is for the same record that the
        /// check looks for.
        /// </summary>
        private const uint New = 9179u;

        /// <summary>
        /// 現在の状態
        /// </summary>
        private HandlerSet _currentTutorialState;

        /// <summary>
        /// 施設拡張の対象となるアセット情報
        /// </summary>
        private Slot _facilityExtensionAsset;

        /// <summary>
        /// Holds whatever ProgressState last stored; GetSettings fills it from the TrackedItems
        /// root, and GetTag returns it unchanged.
        /// </summary>
        private SecondaryItem _investingAsset;

        /// <summary>
        /// Set to true or false by EventPayload messages whose Name matches Text2.Messages2.In() or
        /// IO(), and read through Deactivate() in the ItemPlaced branch.
        /// </summary>
        private bool _opened;

        /// <summary>
        /// 画面ごとのチュートリアルのデリゲートを登録するDictionary
        /// </summary>
        private readonly Dictionary<uint, HandlerSet> _dictionaries = new Dictionary<uint, HandlerSet>();

        /// <summary>
        /// 施設拡張の対象となるアセット
        /// </summary>
        internal new Slot GetName()
        {
            // Hides the base GetName with the new modifier, so inside this class the tracker is
            // reached only as base.GetName(). Callers holding a TutorialManager instead get the
            // facility-extension Slot chosen in GetSettings, which is null until GetSettings has
            // run.
            return _facilityExtensionAsset;
        }

        /// <summary>
        /// Only GetSettings calls this setter.
        /// </summary>
        private void SetFacilityExtensionAsset(Slot value)
        {
            _facilityExtensionAsset = value;
        }

        /// <summary>
        /// 投資物件定義
        /// </summary>
        internal new SecondaryItem GetTag()
        {
            return _investingAsset;
        }

        /// <summary>
        /// Stores the value that GetTag returns; GetSettings calls it with the TrackedItems root.
        /// </summary>
        internal void ProgressState(SecondaryItem value)
        {
            _investingAsset = value;
        }

        /// <summary>
        /// チュートリアルのポップアップが開いているか
        /// </summary>
        internal new bool Deactivate()
        {
            // Hides the base Deactivate: here it only reports the popup-open flag and tears
            // nothing down.
            return _opened;
        }

        private void SetOpened(bool value)
        {
            _opened = value;
        }

        /// <summary>
        /// Subscribes this mediator to five message keys. HandleMessage has one branch per key, so
        /// a key added here needs a matching branch there.
        /// </summary>
        public override void Activate()
        {
            //　Observerを初期化
            ((Context<TutorialManager>)this).B().Attach((IEntity)this, new string[] { EventKey<ElementStyled>.BCc, EventKey<ChildAttached>.BCc, EventKey<StyleApplied>.BCc, EventKey<ItemPlaced>.BCc, EventKey<EventPayload>.BCc });
        }

        /// <summary>
        /// Compares the message key against each subscribed EventKey in turn; the first matching
        /// branch handles the message and the others are skipped.
        /// </summary>
        public override void HandleMessage(IMessage message)
        {
            if (EventKey<EventPayload>.BCc == ((IMessage)message).GetKey())
            {
                var transition = message as EventPayload;

                // tutorial popup
                if (transition.Name == Text2.Messages2.In())
                {
                    // The open flag is updated for every EventPayload, even when no tutorial state
                    // is current, so the ItemPlaced check reflects the popup between screens.
                    this.SetOpened(true);
                }
                else if (transition.Name == Text2.Messages2.IO())
                {
                    this.SetOpened(false);
                }

                // Only the current state receives popup messages. With no screen entered, or with
                // a set that has no onMessage (only the 9178 set has one), the message goes no
                // further.
                if (this._currentTutorialState != null && this._currentTutorialState.onMessage != null)
                {
                    this._currentTutorialState.onMessage.Invoke(transition.Category, transition.Name, transition.Parameters, transition.Value);
                }
            }
            else if (EventKey<ElementStyled>.BCc == ((IMessage)message).GetKey())
            {
                var msgScreenOpened = message as ElementStyled;

                // Containers without a registered set fall through to the 6653 check below.
                // Entries are removed on close, so each registered set can be entered and exited
                // once per GetSettings.
                if (this._dictionaries.ContainsKey(((ModelEntity)msgScreenOpened.Element.GetContainer()).Id))
                {
                    // Quality.iI selects the enter path, ii and ij select the exit path, and any
                    // other kind leaves the set untouched.
                    if (msgScreenOpened.Element.GetKind() == Quality.iI)
                    {
                        // Entering replaces any previous current state without calling that
                        // state's onExit; onExit runs only on the close kinds below.
                        this._currentTutorialState = this._dictionaries[((ModelEntity)msgScreenOpened.Element.GetContainer()).Id];

                        if (this._currentTutorialState.onEnter != null)
                        {
                            this._currentTutorialState.onEnter.Invoke();
                        }
                    }
                    else if (msgScreenOpened.Element.GetKind() == Quality.ii || msgScreenOpened.Element.GetKind() == Quality.ij)
                    {
                        // The close path runs this set's own onExit even when it is not the
                        // current state.
                        if (this._dictionaries[((ModelEntity)msgScreenOpened.Element.GetContainer()).Id].onExit != null)
                        {
                            this._dictionaries[((ModelEntity)msgScreenOpened.Element.GetContainer()).Id].onExit.Invoke();
                        }

                        // 閉じられたら基本初期化する。
                        if (this._currentTutorialState == this._dictionaries[((ModelEntity)msgScreenOpened.Element.GetContainer()).Id])
                        {
                            // The current state is cleared only if the closing set is the current
                            // one, so closing a background container leaves another container's
                            // active state in place.
                            this._currentTutorialState = null;
                        }

                        // After removal, a later event for the same container no longer reaches
                        // any step.
                        this._dictionaries.Remove(((ModelEntity)msgScreenOpened.Element.GetContainer()).Id);
                    }
                }

                // 施設拡張画面のチュートリアルを更新する。
                if (((ModelEntity)msgScreenOpened.Element.GetContainer()).Id == 6653u)
                {
                    // Runs for every element event on container 6653, whatever its kind and
                    // whether or not its dictionary entry still exists. Passing false lets
                    // UpdateExpansionTutorial take its second branch.
                    this.UpdateExpansionTutorial(false);
                }
            }
            else if (EventKey<ChildAttached>.BCc == ((IMessage)message).GetKey())
            {
                var msgScrnOpnBtnTap = message as ChildAttached;

                // 登録されていれば親のIDを渡して呼び出す。
                if (this._dictionaries.ContainsKey(((ModelEntity)msgScrnOpnBtnTap.Child.GetContainer()).Id)
                    && this._dictionaries[((ModelEntity)msgScrnOpnBtnTap.Child.GetContainer()).Id].onEventId != null)
                {
                    // Forwards the parent's Id rather than the child's. Only the 4440 set supplies
                    // onEventId, so for other registered ids this branch does nothing.
                    this._dictionaries[((ModelEntity)msgScrnOpnBtnTap.Child.GetContainer()).Id].onEventId.Invoke(((ModelEntity)msgScrnOpnBtnTap.Parent).Id);
                }
            }
            else if (EventKey<StyleApplied>.BCc == ((IMessage)message).GetKey())
            {
                var achievementEvent = message as StyleApplied;
                // Style events go only to the current state; sets built without onEvent ignore
                // them.
                if (this._currentTutorialState != null && this._currentTutorialState.onEvent != null)
                {
                    this._currentTutorialState.onEvent.Invoke(achievementEvent);
                }
            }
            else if (EventKey<ItemPlaced>.BCc == ((IMessage)message).GetKey())
            {
                // Deactivate() here is this class's popup-open flag. The fetch is requested only
                // while Buffers() has no entry for handle New.
                var trackingResourceCollectEvent = message as ItemPlaced;

                // 配置先が一致し、ポップアップが開いていて、記録が未取得なら取得を要求する
                if (null != trackingResourceCollectEvent.Container && trackingResourceCollectEvent.Container.Equals((Sessions.MessageBase)trackingResourceCollectEvent.Position)
                    && this.Deactivate() && null == ((TrackerBase)base.GetName()).Context().Buffers().GetByHandle(New))
                {
                    ((Context<TutorialManager>)this).b().A((IRequest)new FetchRecordsCommand { StartIndex = New, Step = 1L });
                }
            }
        }

        // チュートリアルの各条件を生成して登録する
        public override void GetSettings()
        {
            // The slot kept for GetName is chosen from these Section11 items with
            // IsFacilityExtension.
            var features = ((TrackerBase)base.GetName()).Context().Store.Section11().GetItem();

            this.SetFacilityExtensionAsset(Enumerables.b<Slot>((IEnumerable<Slot>)features, IsFacilityExtension));

            // 投資物件を見つける
            this.ProgressState(((Context<TutorialManager>)this).a().A<TrackedItems>().Root());

            // Each step instance below is bound to exactly one dictionary entry, except the three
            // CollectDefinitionStep instances, which share id 4059.
            var pEBlockRoom01 = new FirstMatchStep(this);
            var blockRoom01 = new QuestBookStep(this, new TutorialStep.DefinitionId[] { TutorialStep.DefinitionId.Definition4434 });
            var pEBlockListButton = new ShopHighlightStep(this, TutorialStep.CategoryId.Category103, new TutorialStep.DefinitionId[] { TutorialStep.DefinitionId.Definition178 });
            var blockListButton = new TutorialBranchStep(this, TutorialStep.CategoryId.Category103, TutorialStep.DefinitionId.Definition178);
            var pEBlockDeco1 = new ShopHighlightStep(this, (TutorialStep.DefinitionId)5506L, new TutorialStep.CategoryId[] { TutorialStep.CategoryId.Category5505 });
            var blockDeco1 = new MoveToolStep(this);
            var pEBlockSingleRooms = new ShopHighlightStep(this, TutorialStep.DefinitionId.Definition1569, new TutorialStep.CategoryId[] { TutorialStep.CategoryId.Category109, TutorialStep.CategoryId.Category7261 });
            var blockRoom02 = new ConstructionBoostStep(this, TutorialStep.DefinitionId.Definition1569);
            var blockType = new ProducingBoostStep(this, TutorialStep.DefinitionId.Definition1569);
            var blockMultiRooms = new ShopHighlightStep(this, TutorialStep.CategoryId.Category103, new TutorialStep.DefinitionId[] { TutorialStep.DefinitionId.Unset });
            var blockRoom03 = new FirstMatchStep(this);
            var pEBlockSemiPublicRoomsButton = new ShopHighlightStep(this, TutorialStep.DefinitionId.Definition5767, new TutorialStep.CategoryId[] { TutorialStep.CategoryId.Category7260, TutorialStep.CategoryId.Category7261 });
            var blockSemiPublicRoomsButton = new ShopHighlightStep(this, (TutorialStep.DefinitionId)5832L, new TutorialStep.CategoryId[] { TutorialStep.CategoryId.Category7260, TutorialStep.CategoryId.Category7261 });
            var pEBlockProjectPortal1 = new CraftingProduceStep(this, TutorialStep.DefinitionId.Definition5506);
            var blockProjectPortal1 = new ItemsHighlightStep(this, TutorialStep.DefinitionId.Definition5185);
            var blockSimpleBtnProjectPortal = new SectionHighlightStep(this, ApplicationViewMonoBehaviour.TutorialConditionBase.UISection.NewsHudButton);

            #region EPProject
            // The CollectDefinitionStep constructors subtract existing building counts when they
            // run, so these requirements reflect the state at the moment GetSettings runs, not
            // when the screen later opens.
            var bJpEDesk1 = new CollectDefinitionStep(this, TutorialStep.DefinitionId.Definition178, TutorialStep.DefinitionId.Definition1609, 1);
            var bJpDesk1 = new CollectDefinitionStep(this, TutorialStep.DefinitionId.Definition5767, TutorialStep.DefinitionId.Definition5768, 1);
            var bJpDeskSecretariat = new CollectDefinitionStep(this, TutorialStep.DefinitionId.Definition5832, TutorialStep.DefinitionId.Definition5814, 1);
            var pEQuickEnergyRecovery = new ShopHighlightStep(this, (TutorialStep.CategoryId)105u, new TutorialStep.DefinitionId[] { TutorialStep.DefinitionId.Definition1575 });
            var bJpQuickEnergyRecovery = new DestructStep(this, new TutorialStep.DefinitionId[] { TutorialStep.DefinitionId.Definition26 });
            var bJpBreakfastRecovery = new QuestBookStep(this, new TutorialStep.DefinitionId[] { TutorialStep.DefinitionId.Definition4473 });
            var pEAccounting = new CertificateStep(this);
            var bJpInventory = new ItemNotifyStep(this, TutorialStep.DefinitionId.Definition3840);
            var bJpPurchaseDetails = new ItemNotifyStep(this, TutorialStep.DefinitionId.Definition3845);
            var bJpTransportationDetails = new ItemNotifyStep(this, TutorialStep.DefinitionId.Definition195);
            var pEAccountant = new ShopHighlightStep(this, (TutorialStep.CategoryId)105u, new TutorialStep.DefinitionId[]
            {
                TutorialStep.DefinitionId.Definition3735, TutorialStep.DefinitionId.Definition21, TutorialStep.DefinitionId.Definition118,
                TutorialStep.DefinitionId.Definition114, TutorialStep.DefinitionId.Definition5296
            });
            var bJpMarket = new DestructStep(this, new TutorialStep.DefinitionId[]
            {
                TutorialStep.DefinitionId.Definition4769, TutorialStep.DefinitionId.Definition4771, TutorialStep.DefinitionId.Definition4773,
                TutorialStep.DefinitionId.Definition4774, TutorialStep.DefinitionId.Definition4775, TutorialStep.DefinitionId.Definition4776,
                TutorialStep.DefinitionId.Definition4781, TutorialStep.DefinitionId.Definition4796, TutorialStep.DefinitionId.Definition4797,
                TutorialStep.DefinitionId.Definition4799, TutorialStep.DefinitionId.Definition4803
            });
            #endregion

            // Keys are the container Ids matched in HandleMessage. Dictionary.Add throws on a
            // duplicate key, so each id can be registered only once in this dictionary.
            this._dictionaries.Add((uint) 4452, new HandlerSet
            {
                onEnter = pEBlockRoom01.Activate,
                onExit = pEBlockRoom01.Deactivate
            });
            this._dictionaries.Add((uint) 7962, new HandlerSet
            {
                onEnter = blockRoom01.Activate,
                onExit = blockRoom01.Deactivate
            });
            this._dictionaries.Add((uint) 4434, new HandlerSet
            {
                onEnter = pEBlockListButton.Activate,
                onExit = pEBlockListButton.Deactivate
            });
            // This is the only set that wires all four of onEnter, onExit, onEventId and onEvent.
            this._dictionaries.Add((uint) 4440, new HandlerSet
            {
                onEnter = blockListButton.Activate,
                onExit = blockListButton.Deactivate,
                onEventId = ((TutorialStep) blockListButton).HandleStateChanged,
                onEvent = blockListButton.OnStateChanged
            });
            this._dictionaries.Add((uint) 6659, new HandlerSet
            {
                onEnter = pEBlockDeco1.Activate,
                onExit = pEBlockDeco1.Deactivate,
                onEvent = pEBlockDeco1.OnStateChanged
            });
            // This is the only set with onMessage, so it alone receives the popup EventPayload
            // messages that HandleMessage forwards.
            this._dictionaries.Add((uint) 9178, new HandlerSet
            {
                onEnter = blockDeco1.Activate,
                onExit = blockDeco1.Deactivate,
                onMessage = blockDeco1.OnMessage,
                onEvent = blockDeco1.OnItemStateChanged
            });
            this._dictionaries.Add((uint) 4436, new HandlerSet
            {
                onEnter = pEBlockSingleRooms.Activate,
                onExit = pEBlockSingleRooms.Deactivate
            });
            this._dictionaries.Add((uint) 4447, new HandlerSet
            {
                onEnter = blockRoom02.Activate,
                onExit = blockRoom02.Deactivate
            });
            this._dictionaries.Add((uint) 4445, new HandlerSet
            {
                onEnter = blockType.Activate,
                onExit = blockType.Deactivate,
                onEvent = blockType.OnEvent
            });
            this._dictionaries.Add((uint) 4443, new HandlerSet
            {
                onEnter = blockMultiRooms.Activate,
                onExit = blockMultiRooms.Deactivate
            });
            this._dictionaries.Add((uint) 4461, new HandlerSet
            {
                onEnter = blockRoom03.Activate,
                onExit = blockRoom03.Deactivate
            });
            this._dictionaries.Add((uint) 6651, new HandlerSet
            {
                onEnter = pEBlockSemiPublicRoomsButton.Activate,
                onExit = pEBlockSemiPublicRoomsButton.Deactivate
            });
            this._dictionaries.Add((uint) 6665, new HandlerSet
            {
                onEnter = blockSemiPublicRoomsButton.Activate,
                onExit = blockSemiPublicRoomsButton.Deactivate
            });
            this._dictionaries.Add((uint) 7816, new HandlerSet
            {
                onEnter = pEBlockProjectPortal1.Activate,
                onExit = pEBlockProjectPortal1.Deactivate,
                onEvent = pEBlockProjectPortal1.OnEvent
            });
            // Id 6653 is also the handle UpdateExpansionTutorial looks up in Segments(). An
            // element event for this container therefore drives this step and also re-evaluates
            // the expansion popups.
            this._dictionaries.Add((uint) 6653, new HandlerSet
            {
                onEnter = blockProjectPortal1.Activate,
                onExit = blockProjectPortal1.Deactivate
            });
            this._dictionaries.Add((uint) 7957, new HandlerSet
            {
                onEnter = blockSimpleBtnProjectPortal.Activate,
                onExit = blockSimpleBtnProjectPortal.Deactivate
            });

            // One set drives three steps. The += operator builds multicast delegates, so enter,
            // exit and each style event call bJpEDesk1, bJpDesk1 and then bJpDeskSecretariat, in
            // the order they were added.
            var bJpEDesk = new HandlerSet
            {
                onEnter = bJpEDesk1.Activate,
                onExit = bJpEDesk1.Deactivate,
                onEvent = bJpEDesk1.HandleEvent
            };
            bJpEDesk.onEnter += bJpDesk1.Activate;
            bJpEDesk.onExit += bJpDesk1.Deactivate;
            bJpEDesk.onEvent += bJpDesk1.HandleEvent;
            bJpEDesk.onEnter += bJpDeskSecretariat.Activate;
            bJpEDesk.onExit += bJpDeskSecretariat.Deactivate;
            bJpEDesk.onEvent += bJpDeskSecretariat.HandleEvent;
            this._dictionaries.Add((uint) 4059, bJpEDesk);
            this._dictionaries.Add((uint) 5193, new HandlerSet
            {
                onEnter = pEQuickEnergyRecovery.Activate,
                onExit = pEQuickEnergyRecovery.Deactivate
            });
            this._dictionaries.Add((uint) 5171, new HandlerSet
            {
                onEnter = bJpQuickEnergyRecovery.Activate,
                onExit = bJpQuickEnergyRecovery.Deactivate,
                onEvent = bJpQuickEnergyRecovery.OnItemDestroyed
            });
            this._dictionaries.Add((uint) 5205, new HandlerSet
            {
                onEnter = bJpBreakfastRecovery.Activate,
                onExit = bJpBreakfastRecovery.Deactivate
            });
            this._dictionaries.Add((uint) 5179, new HandlerSet
            {
                onEnter = pEAccounting.Activate,
                onExit = pEAccounting.Deactivate
            });
            this._dictionaries.Add((uint) 5181, new HandlerSet
            {
                onEnter = pEAccountant.Activate,
                onExit = pEAccountant.Deactivate
            });
            this._dictionaries.Add((uint) 5219, new HandlerSet
            {
                onEnter = bJpMarket.Activate,
                onExit = bJpMarket.Deactivate,
                onEvent = bJpMarket.OnItemDestroyed
            });
            this._dictionaries.Add((uint) 5405, new HandlerSet
            {
                onEnter = bJpInventory.Activate,
                onExit = bJpInventory.Deactivate
            });
            this._dictionaries.Add((uint) 5404, new HandlerSet
            {
                onEnter = bJpPurchaseDetails.Activate,
                onExit = bJpPurchaseDetails.Deactivate
            });
            this._dictionaries.Add((uint) 5516, new HandlerSet
            {
                onEnter = bJpTransportationDetails.Activate,
                onExit = bJpTransportationDetails.Deactivate
            });

            // Both popup checks run only after every set has been registered.
            this.ShowInitialFacilityTutorial();

            // Passing true means that when the 6653 segment's GetNode() is true, nothing is queued
            // at startup; only the later call from HandleMessage with false sends that popup.
            this.UpdateExpansionTutorial(true);
        }

        /// <summary>
        /// 施設4121がある場合、その施設向けのチュートリアルを表示する。
        /// </summary>
        private void ShowInitialFacilityTutorial()
        {
            // Looks up the facility by the fixed handle 4121; when it is absent, the method sends
            // nothing.
            PrimaryItem member = ((TrackerBase)base.GetName()).Context().Tags().GetByHandle(4121u);

            if (null != member)
            {
                ((Dispatcher)((Context<TutorialManager>)this).B()).A((IMessage)new UnitHolderY() { unit = member });

                // A first message names the member, then the GreetNodeSet is built with its
                // context and target set, and its BuildRoot result is queued for the same member
                // in a second message.
                GreetNodeSet factoryInitialPopup = new GreetNodeSet();
                factoryInitialPopup.SetContext((ISession)this);
                factoryInitialPopup.SetTarget((MapItem)member);

                ((Dispatcher)((Context<TutorialManager>)this).B()).A((IMessage)new UnitQueueHolder() { unit = member, queue = factoryInitialPopup.BuildRoot() });
            }
        }

        /// <summary>
        /// 施設拡張許可チュートリアル
        /// </summary>
        private void UpdateExpansionTutorial(bool isOpen)
        {
            // Cases: when there is no 6653 segment, or its GetNode() is false, the DanceNodeSet
            // popup for item 5185 is queued whatever isOpen is. When GetNode() is true, the
            // InteractionNodeSet is queued only if isOpen is false.
            TimedRecord star = ((TrackerBase)base.GetName()).Context().Segments().GetByHandle(6653u);
            PrimaryItem roomFacility = ((TrackerBase)base.GetName()).Context().Tags().GetByHandle(5185u);

            if (null == star || !star.GetNode())
            {
                ((Dispatcher)((Context<TutorialManager>)this).B()).A((IMessage)new UnitHolderY() { unit = roomFacility });

                DanceNodeSet constructionTutorialFirstPopup = new DanceNodeSet();
                constructionTutorialFirstPopup.SetContext((ISession)this);
                constructionTutorialFirstPopup.SetTarget((MapItem)roomFacility);
                ((Dispatcher)((Context<TutorialManager>)this).B()).A((IMessage)new UnitQueueHolder() { unit = roomFacility, queue = constructionTutorialFirstPopup.BuildRoot() });
            }
            else if (!isOpen && star.GetNode())
            {
                ((Dispatcher)((Context<TutorialManager>)this).B()).A((IMessage)new UnitHolderY() { unit = roomFacility });

                InteractionNodeSet map = new InteractionNodeSet();
                map.SetContext((ISession)this);
                map.SetTarget((MapItem)roomFacility);
                ((Dispatcher)((Context<TutorialManager>)this).B()).A((IMessage)new UnitQueueHolder() { unit = roomFacility, queue = map.BuildRoot() });
            }
        }

        private static bool IsFacilityExtension(Slot slot)
        {
            // This is the same JW category test that HintController.ShowEntry applies when it
            // looks up a slot by display name.
            return ((ModelEntity)slot).Category == ShortcutKey.JW;
        }

        /// <summary>
        /// 各チュートリアルで表示するタイミングと条件をイベントに登録するクラス
        /// </summary>
        private class HandlerSet
        {
            /// <summary>
            /// 画面が開かれた時に呼び出すデリゲート
            /// </summary>
            internal Action onEnter;

            /// <summary>
            /// 画面が閉じられた時に呼び出すデリゲート
            /// </summary>
            internal Action onExit;

            /// <summary>
            /// 子要素が追加された場合のイベントハンドラ
            /// </summary>
            internal Action<uint> onEventId;

            /// <summary>
            /// 条件にしているイベントハンドラ
            /// </summary>
            internal Action<StyleApplied> onEvent;

            /// <summary>
            /// ポップアップからの通知を受けるイベントハンドラ
            /// </summary>
            internal Action<ButtonAction, string, object[], object> onMessage;
        }
    }

    /// <summary>
    /// ヒントのポップアップを管理する
    /// </summary>
    public sealed class HintController : ViewMediator<HintController>
    {
        /// <summary>
        /// 一括で回収するためのキー
        /// </summary>
        private const string CollectAllKey = "CollectAll";

        private const string HintDisplayedKey = "KeyAchievementsHintDisplayed";

        /// <summary>
        /// ポップアップを生成するファクトリー
        /// </summary>
        private readonly Func<HintController, NodeGroup2, HudButtonWidget> _factory;

        /// <summary>
        /// 閉じられていないポップアップの個数
        /// </summary>
        private int _remaining;

        /// <summary>
        /// Holds one widget per entry chosen in GetSettings. ElementStyled, Refreshed and
        /// ShowHintPopups fan out to every widget in this list, and GetContext disposes and empties
        /// it.
        /// </summary>
        private readonly List<HudButtonWidget> _widgets = new List<HudButtonWidget>();

        /// <summary>
        /// The factory decides how each widget is built; GetSettings calls it with this controller
        /// and one NodeGroup2 per entry.
        /// </summary>
        public HintController(Func<HintController, NodeGroup2, HudButtonWidget> factory)
        {
            this._factory = factory;
        }

        /// <summary>
        /// Observerの初期化。関連するイベント通知を登録している。
        /// </summary>
        public override void Activate()
        {
            ((Context<HintController>) this).B().Attach((IEntity)this, new string[] { EventKey<ElementStyled>.BCc, EventKey<ChildAttached>.BCc, EventKey<Refreshed>.BCc });
        }

        /// <summary>
        /// The subscribed keys come from Activate. Screen events and refreshes go to every widget,
        /// while child-attach events may trigger the one-time hint.
        /// </summary>
        public override void HandleMessage(IMessage message)
        {
            if (EventKey<ElementStyled>.BCc == ((IMessage) message).GetKey())
            {
                var msgScreenOpened = message as ElementStyled;

                // Each widget gets the screen element and its style; with an empty list nothing is
                // forwarded.
                foreach (var tutorial in this._widgets)
                {
                    tutorial.NotifyListener(msgScreenOpened.Element, msgScreenOpened.Style);
                }
            }
            else if (EventKey<ChildAttached>.BCc == ((IMessage) message).GetKey())
            {
                var msgScreenOpenButtonTap = message as ChildAttached;

                // The PlayerPrefs flag is read only after ShouldShowHint passes, and it is set
                // only after the widgets were told. A child-attach event that never matches
                // therefore leaves the flag unset.
                if (this.ShouldShowHint(msgScreenOpenButtonTap.Child, msgScreenOpenButtonTap.Parent) && !this.HintAlreadyShown())
                {
                    this.ShowHintPopups(msgScreenOpenButtonTap.Child, msgScreenOpenButtonTap.Parent);
                    this.MarkHintShown();
                }
            }
            else if (EventKey<Refreshed>.BCc == ((IMessage) message).GetKey())
            {
                // Every widget's View is called on each refresh.
                foreach (var tutorial in this._widgets)
                {
                    tutorial.View();
                }
            }
        }

        /// <summary>
        /// ポップアップの生成
        /// </summary>
        public override void GetSettings()
        {
            var achievements = ((TrackerBase)base.GetName()).Context().Ranks();

            // Ranks() supplies the entries, and IsBusinessType keeps those whose node category is
            // JV.
            List<NodeGroup2> asset = Enumerables.i<NodeGroup2>(
                Enumerables.H<NodeGroup2>((IEnumerable<NodeGroup2>)achievements, IsBusinessType));

            // _remaining starts at the number of entries, which equals the number of widgets
            // because the loop below creates one widget per entry; Attach counts it down.
            this._remaining = asset.Count;

            foreach (var definition in asset)
            {
                var worldView = this._factory(this, definition);

                // Each widget's item events are routed to HandleWidgetEvent before the widget is
                // stored.
                worldView.AddItemsChangedHandler(new EventHandler<PayloadEventArgs>(this.HandleWidgetEvent));
                this._widgets.Add(worldView);
            }
        }

        /// <summary>
        /// 管理しているポップアップを破棄する
        /// </summary>
        public override void GetContext()
        {
            // After disposal and clearing, later ElementStyled and Refreshed messages have no
            // widget to reach. _remaining is not reset here.
            foreach (var popup in this._widgets)
            {
                popup.Dispose();
            }

            this._widgets.Clear();
        }

        /// <summary>
        /// ポップアップが閉じられるたびに数を減らし、全て閉じたら通知する。
        /// </summary>
        public override void Attach(IPlayfieldListener sender)
        {
            // Decrements first, then compares. With three widgets, the third call reaches 0 and
            // notifies listeners once; further calls go below zero and never notify again.
            if ((this._remaining = this._remaining - 1) == 0)
            {
                ((ViewMediator<HintController>) this).NotifyListeners();
            }
        }

        internal new void SetTag(string str)
        {
            ((Dispatcher) ((Context<HintController>) this).B()).A((IMessage) new TokenRequest()
            {
                // The token is the Text2.Messages2.IS() prefix with the caller's string appended.
                Token = Text2.Messages2.IS() + str
            });
        }

        /// <summary>
        /// Sends exactly one ContextReadyMessage of Kind TU on every call, whether or not any
        /// number was parsed.
        /// </summary>
        internal void ShowItemsMessage(string[] changedAmount)
        {
            // Stays null when the array is null or empty, or when no entry parses as uint; the
            // message is then sent with a null DataSet.
            Life.Unity.Model.ViewCustomDataSet dset = null;
            if (null != changedAmount && 0 < changedAmount.Length)
            {
                uint result;
                foreach (var str in changedAmount)
                {
                    // Each parsable entry replaces dset, so only the last one survives: for ["a",
                    // "5", "7"] the data set holds 7.
                    if (uint.TryParse(str, out result))
                    {
                        dset = new Life.Unity.Model.ViewCustomDataSet()
                        {
                            {Text2.Messages2.Is(), result},
                        };
                    }
                }
            }

            ((Dispatcher) ((Context<HintController>) this).B()).A((IMessage) new ContextReadyMessage()
            {
                Kind = ButtonAction.TU,
                DataSet = dset
            });
        }

        internal void ShowDetails(string text)
        {
            // The registration through Catalog().Register is undone in OnDetailsClosed, and both use
            // this same instance.
            base.GetName().Catalog().Register((object)this);

            ((Dispatcher) ((Context<HintController>) this).B()).A((IMessage) new CallbackRequest()
            {
                Title = text,
                State = this,
                OnComplete = this.OnDetailsClosed
            });
        }

        internal void ShowEntry(string _buildingAssets, string _attr = null)
        {
            // Picks a slot with category JW whose DisplayName equals the given name; the same slot
            // is sent by both branches below.
            var asset = Enumerables.C<Slot>((IEnumerable<Slot>)((TrackerBase)base.GetName()).Store().Section11().GetItem(),
                x => ((ModelEntity)x).Category == ShortcutKey.JW && x.DisplayName.Equals(_buildingAssets));

            // A null _attr sends Kind Tw with only the slot. Otherwise Kind Tv is sent with the
            // Section5 node whose DisplayName equals _attr as its single argument.
            if (null == _attr)
            {
                ((Dispatcher) ((Context<HintController>) this).B()).A((IMessage) new RewardUpdateMessage()
                {
                    Kind = ButtonAction.Tw,
                    Reward = asset,
                });
            }
            else
            {
                ICollection<LinkedNode> q = ((TrackerBase)base.GetName()).Store().Section5().GetItem();

                var subItem = Enumerables.C<LinkedNode>((IEnumerable<LinkedNode>)q, x => ((RequirementNode)x).DisplayName.Equals(_attr));
                ((Dispatcher)((Context<HintController>)this).B()).A((IMessage)new RewardUpdateMessage()
                {
                    Kind = ButtonAction.Tv,
                    Reward = asset,
                    Arguments = new object[] { subItem }
                });
            }
        }

        /// <summary>
        /// Hides the base GetName with a void method, so inside this class the tracker must be
        /// reached as base.GetName(). The registration made here is undone by OnListClosed, which
        /// is assigned as the request's OnComplete.
        /// </summary>
        internal new void GetName()
        {
            base.GetName().Catalog().Register((object)this);

            ((Dispatcher) ((Context<HintController>) this).B()).A((IMessage) new CallbackRequest()
            {
                State = this,
                OnComplete = this.OnListClosed
            });
        }

        /// <summary>
        /// Sends the text as a RewardTextData with no catalog registration, so no close callback is
        /// involved.
        /// </summary>
        internal void ShowInfo(string text)
        {
            ((Dispatcher) ((Context<HintController>) this).B()).A((IMessage) new RewardTextData()
            {
                rewardText = text
            });
        }

        /// <summary>
        /// 一括回収
        /// </summary>
        internal new void GetTag()
        {
            // Reads the quantified nodes under the TrackedItems root, using the same TrackedItems
            // lookup as TutorialManager.GetSettings.
            ICollection<QuantifiedNode> spotlights = ((NodeGroup2) ((Context<HintController>) this).a().A<TrackedItems>().Root()).GetKind();

            foreach (QuantifiedNode spotlight in spotlights)
            {
                // Only nodes that are MapItems get a request; any other node is skipped, so a
                // collection with no MapItem sends nothing.
                MapItem item = spotlight as MapItem;

                if (null != item)
                {
                    ((Context<HintController>) this).b().A((IRequest)new BasicRequest()
                    {
                        Source = item,
                        Context = new StartEvent()
                    });
                }
            }
        }

        /// <summary>
        /// The SceneRequest's widget reports its events to HandleActionEvent, whose TradeClick case
        /// disposes every hint widget.
        /// </summary>
        internal new void Deactivate()
        {
            ((Dispatcher) ((Context<HintController>) this).B()).A((IMessage) new SceneRequest(new ActionWidget(this, base.GetName(), Text2.Messages2.IT(), Text2.Messages2.It(),
                    null, this.HandleActionEvent),
                this,
                new object[]
                {
                    ButtonAction.Tu,
                })
            );
        }

        /// <summary>
        /// ポップアップからのイベント
        /// </summary>
        private void HandleWidgetEvent(object sender, PayloadEventArgs e)
        {
            // 一括回収ボタン
            if (string.Equals(e.GetLabel(), Text2.Messages2.IU()))
            {
                // The collect-all label runs the bulk request loop instead of being forwarded.
                this.GetTag();
            }
            else
            {
                ((Dispatcher) ((Context<HintController>) this).B()).A((IMessage) new EventPayload()
                {
                    // Any other label is sent on as an EventPayload, the message type whose Name
                    // TutorialManager compares against its popup open and close names.
                    Category = e.GetSource(),
                    Name = e.GetLabel(),
                    Value = null
                });
            }
        }

        /// <summary>
        /// ヒントを表示したことがあるかどうか
        /// </summary>
        private bool HintAlreadyShown()
        {
            // Any stored value other than 0 counts as shown; the default of 0 means the hint has
            // not been marked in PlayerPrefs.
            return 0 != UnityEngine.PlayerPrefs.GetInt(Text2.Messages2.Iu(), 0);
        }

        private void MarkHintShown()
        {
            // Stored through Unity PlayerPrefs, so the once-only hint stays marked between
            // sessions.
            UnityEngine.PlayerPrefs.SetInt(Text2.Messages2.Iu(), 1);
        }

        private bool ShouldShowHint(TimedRecord spotlight, GroupRecord serverTime)
        {
            // All checks must hold. The spotlight must be non-null before its container is read,
            // and the container's category must be Jr. Its DisplayName must differ from
            // Text2.Messages2.ft(), serverTime must have linked nodes, and Enumerables.A must
            // return true for those nodes filtered by the spotlight's parent scope.
            return null != spotlight
                   && ((ModelEntity) spotlight.GetContainer()).Category == ShortcutKey.Jr
                   && !string.Equals(Text2.Messages2.ft(), ((RequirementNode) spotlight.GetContainer()).DisplayName)
                   && (serverTime.GetLinkedNodes() != null
                       && Enumerables.A<MappedEntry>(ScopeExtensions.FilterByScope(serverTime.GetLinkedNodes(), ((Sessions.MessageBase) spotlight).GetParent())));
        }

        private void ShowHintPopups(TimedRecord spotlight, GroupRecord serverTime)
        {
            foreach (HudButtonWidget popup in this._widgets)
            {
                // Every widget receives the same child and parent pair.
                popup.IgnoreEvent(spotlight, serverTime);
            }
        }

        private static bool IsBusinessType(NodeGroup2 asset)
        {
            return ((ModelEntity) asset.GetNode()).Category == ShortcutKey.JV;
        }

        /// <summary>
        /// Observerを解除
        /// </summary>
        private void OnDetailsClosed()
        {
            // Pairs with the Register in ShowDetails; OnListClosed does the same for the Register
            // in GetName.
            base.GetName().Catalog().Unregister((object)this);
        }

        /// <summary>
        /// Observerを解除
        /// </summary>
        private void OnListClosed()
        {
            base.GetName().Catalog().Unregister((object)this);
        }

        private void HandleActionEvent(object sender, PayloadEventArgs e)
        {
            // Only TradeClick causes any action: the widgets are disposed through GetContext
            // before LevelStartedSignal is sent, and other sources are ignored.
            if (ButtonAction.TradeClick == e.GetSource())
            {
                this.GetContext();
                ((Context<HintController>) this).b().A((IRequest)new LevelStartedSignal());
            }
        }
    }
}
