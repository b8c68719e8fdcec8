/*
 * Tutorial step that picks an item from Tags() whose parent has category jB, highlights it, and
 * registers the parent's id and the upgrade-button section with the tutorial UI conditions while
 * the step is active. The chosen item is kept in a field, so Deactivate removes that same
 * highlight before calling GetPreloader.
 */
using System.Collections.Generic;
using Algorithms;
using AnimationData;
using App.Scenes;
using Core;
using Models;
using Nodes;

namespace TutorialSteps
{
    /// <summary>
    /// 購入可能な施設を探して、その購入ボタンをハイライトするチュートリアル条件。
    /// </summary>
    internal class FirstMatchStep : TutorialStep
    {
        /// <summary>
        /// Reassigned on every Activate, so Deactivate always works on the most recent choice.
        /// </summary>
        private PrimaryItem _purchasableFeatureAsset;

        internal FirstMatchStep(TutorialManager com)
            : base(com)
        {
        }

        internal override void Activate()
        {
            NEListDescriptor5 assets = this.PrimaryDataService.Tags();
            this._purchasableFeatureAsset = Enumerables.C<PrimaryItem>((IEnumerable<PrimaryItem>)assets, IsPurchasableFeature);

            // 購入可能な施設なら購入ボタンを常時アクティブにして、ハイライトする
            this.SetItemsHighlight(true, new MapItem[] { this._purchasableFeatureAsset });

            // そのアイテムの説明文が表示されたら次に進めます。
            ApplicationViewMonoBehaviour.TutorialConditionBase.AddItemId(((ModelEntity)this._purchasableFeatureAsset.GetParent()).Id);

            ApplicationViewMonoBehaviour.TutorialConditionBase.AddSections(new[] { ApplicationViewMonoBehaviour.TutorialConditionBase.UISection.InfoPopupUpgradeButton });
        }

        internal override void Deactivate()
        {
            // 購入ボタンの常時アクティブ及びハイライトをやめる
            this.SetItemsHighlight(false, new MapItem[] { this._purchasableFeatureAsset });

            ApplicationViewMonoBehaviour.TutorialConditionBase.GetPreloader();
        }

        private static bool IsPurchasableFeature(PrimaryItem asset)
        {
            return ((ModelEntity)asset.GetParent()).Category == ShortcutKey.jB;
        }
    }
}
