/*
 * Fills one offer item entry from an offer unit and an optional text entry. Bind stores the offer
 * and hands its bonus to every definition icon container. It then fills the property bag through
 * BindOffer and gives every custom-event button the text entry if present, otherwise the unit. The
 * LY value is written up to three times, so the last source present wins: the text entry's
 * language, then the spent amount of the cost summary picked by Enumerables.C, then the
 * BuildDashes placeholder. SetState only ever switches highlight icons on.
 */
using System;
using System.Linq;
using UnityEngine;
using Life.Unity.Utility;
using Life.Unity.Unity;

public abstract partial class ApplicationViewMonoBehaviour : BaseMonoBehaviour
{
    public abstract class DialogueOfferItemContainerBase : LifeViewMonoBehaviour.DialogueBase
    {
        private Nodes.Unit offer;
        
        public enum State
        {
            Normal, Highlight
        }
        
        public override void AssignFacade(App.Actions.ContactPresenter definition)
        {
            base.AssignFacade(definition);

            RaiseLoadStarted();
            
            ProcessChildren();
        }
        
        protected override void NotifyFinished()
        {
            base.NotifyFinished();
            
            RaiseLoadCompleted();
        }
        
        internal void Bind(Nodes.Unit o, Core.TextEntry p)
        {
            offer = o;
            
            BindIcons(offer);
            BindOffer(o, p);
            if (null != p)
            {
                SetObjectParameter(p);
            }
            else
            {
                SetObjectParameter(o);
            }
        }

        private void BindOffer(Nodes.Unit offer, Core.TextEntry source)
        {
            Core.PlaceholderValue offerItemLocalizationTag = Core.PlaceholderExtensions.ToPlaceholder(UnityUIHelper.GetOfferLocalizationTag(offer.GetBonus()), null);
            // This default LY placeholder is overwritten below when a cost summary or a source is
            // present.
            GetPropertyBag().SetValue(Text2.Messages2.LY(), new Core.PlaceholderValue(BuildDashes, null));
            var chargeInvoice = Algorithms.Enumerables.C<Handlers.CostedNode.CostSummary>(
                offer.bindings,
                invoice => invoice.IsDisabled());
            if (chargeInvoice != null)
            {
                GetPropertyBag().SetValue(Text2.Messages2.LY(), chargeInvoice.spent.ToString());
                // The sprite changes only when a cost summary is found; otherwise it keeps its
                // previous image.
                UnityBehaviourHelper<LifeViewMonoBehaviour.WidgetSpriteBase>.Call(this.transform, spriteBase => spriteBase.SetSprites(new string[]{chargeInvoice.GetNode().DisplayName}));
            }
            if (source != null)
            {
                GetPropertyBag().SetValue(Text2.Messages2.LY(), source.Language);
            }
            GetPropertyBag().SetValue(Text2.Messages2.Gx(), offerItemLocalizationTag);
            GetPropertyBag().SetValue(Text2.Messages2.acL(), offer.GetBonus().Revision);
            
            // Custom data takes the view data of the bonus owner first and then that of the bonus
            // itself.
            CustomData.MergeFrom(new Core.PropertyBag[] { base.CollectViewData(offer.GetBonus().GetOwner()) });
            CustomData.MergeFrom(new Core.PropertyBag[] { base.CollectViewData((Sessions.RequirementNode)offer.GetBonus()) });
            
            // Labels are preloaded only once a facade exists; before that, binding just fills the
            // property bag.
            if(GetFacade() != null)
            {
                foreach(LifeViewMonoBehaviour.WidgetLabelBase label in this.FindComponentsRecursively<LifeViewMonoBehaviour.WidgetLabelBase>(true))
                {
                    label.GetPreloader();
                }
            }
        }
        
        private object BuildDashes(Core.PlaceholderValue value)
        {
            // The context value divided by 10,000,000, modulo 3, gives 0, 1 or 2, mapped to -1, 1
            // or 3, and anything below 1 becomes 5. Example: 25,000,000 gives 2 and 3 dashes;
            // 5,000,000 gives 0 and 5 dashes. Negative remainders also end at 5.
            var sign = (int)(((Configuration.TrackerBase)GetFacade()).Context().GetTotalBytes() / 10000000L % 3L) * 2 - 1;
            if(sign < 1)
            {
                sign = 5;
            }
            string dashes = new string('-', sign);
            
            return dashes;
        }
        
        private void SetObjectParameter(object source)
        {
            LifeViewMonoBehaviour.ButtonCustomEventBase[] buttons = this.gameObject.FindComponentsRecursively<LifeViewMonoBehaviour.ButtonCustomEventBase>(true);
            foreach(LifeViewMonoBehaviour.ButtonCustomEventBase button in buttons)
            {
                button.ObjectParameter = source;
            }
        }
        
        private void BindIcons(Nodes.Unit offer)
        {
            LifeViewMonoBehaviour.DialogueDefinitionIconContainerBase[] DefinitionIconContainers = this.FindComponentsRecursively<LifeViewMonoBehaviour.DialogueDefinitionIconContainerBase>(true);
            foreach(LifeViewMonoBehaviour.DialogueDefinitionIconContainerBase iconContainer in DefinitionIconContainers)
            {
                iconContainer.CollectViewData((Sessions.RequirementNode)offer.GetBonus());
                // The Contains check stops repeated Bind calls from adding the same container
                // twice.
                if(!GetChildDialogues().Contains(iconContainer))
                {
                    GetChildDialogues().Add(iconContainer);
                }
            }
        }

        internal void SetState(ApplicationViewMonoBehaviour.DialogueOfferItemContainerBase.State state)
        {
            // SetState(Normal) does nothing, so it does not switch highlight icons back off.
            if(ApplicationViewMonoBehaviour.DialogueOfferItemContainerBase.State.Highlight == state)
            {
                LifeViewMonoBehaviour.WidgetHighlightIconBase[] highlights = this.gameObject.FindComponentsRecursively<LifeViewMonoBehaviour.WidgetHighlightIconBase>(true);
                foreach(LifeViewMonoBehaviour.WidgetHighlightIconBase highlight in highlights)
                {
                    (highlight).gameObject.SetActive(true);
                }
            }
        }
    }
}
