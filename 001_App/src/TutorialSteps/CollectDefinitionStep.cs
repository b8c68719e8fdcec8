/*
 * Tutorial step that keeps the purchase buttons for one asset highlighted until a set number of
 * another asset has been built. The constructor subtracts the buildings that already exist from
 * the requirement, and Activate highlights only while something is still required. HandleEvent is
 * fed style events by TutorialManager; it toggles highlights on upgrade-asset elements and counts
 * builds of the feature asset. Reaching zero ends the tutorial highlighting and clears every
 * highlight on the upgrade asset.
 */
using System.Linq;
using App.Scenes;
using Archive;
using Core;
using Nodes;

namespace TutorialSteps
{
    /// <summary>
    /// 指定施設が規定数建設されるまで、アップグレード対象の購入ボタンをハイライトする条件
    /// </summary>
    internal sealed class CollectDefinitionStep : TutorialStep
    {
        /// <summary>
        /// 次のUpgradeアセットの定義ID
        /// </summary>
        private readonly DefinitionId _nextUpgradeAssetId;

        /// <summary>
        /// 建設されると必要数を減らす施設の定義ID
        /// </summary>
        private readonly DefinitionId _featureAssetId;

        /// <summary>
        /// Number of features needed before completing the tutorial (could be 0)
        /// </summary>
        private int _numFeaturesRequired;

        internal CollectDefinitionStep(TutorialManager com, DefinitionId nextUpgradeAssetId, DefinitionId featureAssetId, int numFeaturesRequired = 1)
            : base(com)
        {
            this._numFeaturesRequired = numFeaturesRequired;
            _nextUpgradeAssetId = nextUpgradeAssetId;
            _featureAssetId = featureAssetId;

            // Example: a requirement of 1 with one feature already present gives 0, so Activate
            // and HandleEvent do nothing. With two present the result is -1, which the 0 < checks
            // treat the same way.
            this._numFeaturesRequired -= this.PrimaryDataService.Labels().GetGroupMembers((uint)this._featureAssetId, false).Count;
        }

        internal override void Activate()
        {
            // Deactivate is empty, so highlights set here are removed only through HandleEvent
            // once the count reaches zero or an element changes state.
            if (0 < this._numFeaturesRequired)
            {
                this.HighlightPurchasable();

                // 通常の表現と同じく、現在の機能の購入ボタンは購入可能な状態にする
                ApplicationViewMonoBehaviour.TutorialConditionBase.AddItemId((uint)this._nextUpgradeAssetId);

                ApplicationViewMonoBehaviour.TutorialConditionBase.AddSections(new[] { ApplicationViewMonoBehaviour.TutorialConditionBase.UISection.InfoPopupUpgradeButton });
            }
        }

        internal override void Deactivate()
        {
        }

        /// <summary>
        /// 施設の状態変化に応じてハイライトを切り替え、指定施設の建設数を数える。
        /// </summary>
        internal void HandleEvent(StyleApplied achievementEvent)
        {
            // 完了してるならアクティブにすることはない。
            if (0 < this._numFeaturesRequired)
            {
                // Events for the upgrade asset toggle that element's highlight according to its
                // state, events for the feature asset only count builds, and other elements reach
                // just the completion check.
                if (((ModelEntity)achievementEvent.Element.GetFootprint()).Id == (uint)this._nextUpgradeAssetId)
                {
                    // 規定回数の分の購入 = 購入可能、未購入なら購入ボタンを押させる。
                    if (achievementEvent.Element.GetNode() == ErrorCode.ip
                        || achievementEvent.Element.GetNode() == ErrorCode.iO
                        || achievementEvent.Element.GetNode() == ErrorCode.io)
                    {
                        this.SetItemsHighlight(true, new MapItem[] { achievementEvent.Element });
                    }
                    else
                    {
                        this.SetItemsHighlight(false, new MapItem[] { achievementEvent.Element });
                    }
                }
                else if (((ModelEntity)achievementEvent.Element.GetFootprint()).Id == (uint)this._featureAssetId) // 指定施設のIDに一致したら
                {
                    // 建設された時のみの判定なので
                    if (achievementEvent.Element.GetNode() == ErrorCode.il)
                    {
                        // Counts down only for ErrorCode.il. Because each decrement starts from a
                        // positive value, the count lands exactly on 0, and the completion block
                        // below runs once.
                        this._numFeaturesRequired--;
                    }
                }

                // 終了ならチュートリアルカウンターの進行度を次に進める。
                if (0 == this._numFeaturesRequired)
                {
                    // チュートリアルボタンの常時アクティブ及びハイライトをやめる
                    ApplicationViewMonoBehaviour.TutorialConditionBase.GetPreloader();

                    this.ClearHighlights();
                }
            }
        }

        /// <summary>
        /// Highlights only the group members that pass IsPurchasable, while ClearHighlights turns
        /// off every member of the same group.
        /// </summary>
        private void HighlightPurchasable()
        {
            // 購入できるものは購入ボタンを常時表示＆ハイライトにする。
            MapItem[] asset = this.PrimaryDataService.Labels()
                .GetGroupMembers((uint)this._nextUpgradeAssetId, false)
                .Where(x => IsPurchasable(x)).ToArray();

            this.SetItemsHighlight(true, asset);
        }

        private void ClearHighlights()
        {
            // 購入ボタンのハイライトを解除する。
            MapItem[] asset = this.PrimaryDataService.Labels()
                .GetGroupMembers((uint)this._nextUpgradeAssetId, false)
                .ToArray();

            this.SetItemsHighlight(false, asset);
        }

        private static bool IsPurchasable(MapItem x)
        {
            return x.GetNode() == ErrorCode.ip
                   || x.GetNode() == ErrorCode.iP
                   || x.GetNode() == ErrorCode.iO
                   || x.GetNode() == ErrorCode.io;
        }
    }
}
