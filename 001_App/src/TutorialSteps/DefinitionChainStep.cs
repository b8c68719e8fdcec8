/*
 * Tutorial step that walks an ordered chain of asset ids and highlights purchase buttons for the
 * pair in which the prerequisite already exists. Activate picks that pair by scanning from the end
 * of the chain, highlights the prerequisite's purchasable members and registers it with the
 * tutorial UI conditions. HandleEvent keeps those highlights in step with each element's state.
 * When the later asset of the pair is built, the tutorial highlighting ends; when it reaches one
 * of the listed states instead, Activate runs again and rescans the chain.
 */
using System.Linq;
using App.Scenes;
using Archive;
using Core;
using Nodes;

namespace TutorialSteps
{
    /// <summary>
    /// 指定されたアセットを購入させた場合とその上位の購入可能機能がないことを判定して完了とする。
    /// </summary>
    internal sealed class DefinitionChainStep : TutorialStep
    {
        /// <summary>
        /// 順に解放される施設の定義ID
        /// </summary>
        private readonly DefinitionId[] _acceptableTutorials;

        /// <summary>
        /// _acceptableTutorialsのインデックスを管理
        /// </summary>
        private int index;

        /// <summary>
        /// 前提施設の次の施設
        /// </summary>
        private DefinitionId _postPurchasableFeatureAsset;

        /// <summary>
        /// 前提施設
        /// </summary>
        private DefinitionId _prePurchasableFeatureAsset;

        internal DefinitionChainStep(TutorialManager com, params DefinitionId[] definitionIds)
            : base(com)
        {
            // At least two ids are required, so Activate always has at least one pair to assign.
            if (1 >= definitionIds.Length)
            {
                throw new System.ArgumentException(Text2.Messages2.Vm());
            }

            _acceptableTutorials = definitionIds;
        }

        internal override void Activate()
        {
            // 最後のインデックスを取得する
            this.index = this._acceptableTutorials.Length-1;

            // Trace for ids [A, B, C]: index 2 sets post to C and pre to B, and if Labels() has B
            // the loop ends. Otherwise index 1 sets post to B and pre to A. If A is also missing,
            // index reaches 0 and the loop breaks, leaving pre A and post B. The pair chosen is
            // the highest one whose prerequisite exists, falling back to the first pair.
            do
            {
                if (0 == this.index)
                {
                    break;
                }

                this._postPurchasableFeatureAsset = this._acceptableTutorials[index];
                this._prePurchasableFeatureAsset = this._acceptableTutorials[--index];
            } while (null == this.PrimaryDataService.Labels().GetByHandle((uint)this._prePurchasableFeatureAsset));

            // Both the highlighting and the registered item id use the prerequisite, not the later
            // asset.
            this.HighlightPurchasable();

            ApplicationViewMonoBehaviour.TutorialConditionBase.AddItemId((uint)this._prePurchasableFeatureAsset);

            ApplicationViewMonoBehaviour.TutorialConditionBase.AddSections(new[] { ApplicationViewMonoBehaviour.TutorialConditionBase.UISection.InfoPopupUpgradeButton });
        }

        internal override void Deactivate()
        {
        }

        /// <summary>
        /// Only the two ids chosen by the latest Activate are checked; events for other chain
        /// members are ignored.
        /// </summary>
        internal void HandleEvent(StyleApplied achievementEvent)
        {
            // 指定施設のIDに一致したら
            if (((ModelEntity)achievementEvent.Element.GetFootprint()).Id == (uint)this._prePurchasableFeatureAsset)
            {
                // 規定回数の分の購入
                if (achievementEvent.Element.GetNode() == ErrorCode.iP
                    || achievementEvent.Element.GetNode() == ErrorCode.ip
                    || achievementEvent.Element.GetNode() == ErrorCode.iO
                    || achievementEvent.Element.GetNode() == ErrorCode.io)
                {
                    // 購入可能なもので購入ボタンが消えているかもしれないので購入ボタンを出現させて押させる。
                    this.SetItemsHighlight(true, new MapItem[] { achievementEvent.Element });
                }
                else
                {
                    this.SetItemsHighlight(false, new MapItem[] { achievementEvent.Element });
                }
            }
            else if (((ModelEntity)achievementEvent.Element.GetFootprint()).Id == (uint)this._postPurchasableFeatureAsset)
            {
                // 建設されたことが確認が出来たので
                if (achievementEvent.Element.GetNode() == ErrorCode.il)
                {
                    ApplicationViewMonoBehaviour.TutorialConditionBase.GetPreloader();

                    this.ClearHighlights();
                }
                else if (achievementEvent.Element.GetNode() == ErrorCode.iP
                         || achievementEvent.Element.GetNode() == ErrorCode.ip
                         || achievementEvent.Element.GetNode() == ErrorCode.iO
                         || achievementEvent.Element.GetNode() == ErrorCode.io)
                {
                    // Rerunning Activate rescans from the end, so it may choose a different pair
                    // than before.
                    this.Activate();
                }
            }
        }

        /// <summary>
        /// Only members that pass IsPurchasable are highlighted, while ClearHighlights turns off
        /// every member of the same group.
        /// </summary>
        private void HighlightPurchasable()
        {
            // 購入できるものは購入ボタンを常時表示＆ハイライトにする。
            MapItem[] asset = this.PrimaryDataService.Labels()
                .GetGroupMembers((uint)this._prePurchasableFeatureAsset, false)
                .Where(x => IsPurchasable(x)).ToArray();

            this.SetItemsHighlight(true, asset);
        }

        private void ClearHighlights()
        {
            // 購入ボタンのハイライトを解除する。
            MapItem[] asset = this.PrimaryDataService.Labels()
                .GetGroupMembers((uint)this._prePurchasableFeatureAsset, false)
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
