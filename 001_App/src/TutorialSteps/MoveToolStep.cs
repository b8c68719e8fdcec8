/*
 * Tutorial step that shows the move tool HUD button and keeps hints on at most one movable map
 * item at a time. Activate fills the highlight list from all scene layer members.
 * OnItemStateChanged swaps out a highlighted item that stops being movable, or fills a free slot
 * when another item becomes movable. OnMessage turns the hints of the listed items on or off, and
 * Deactivate hides them before emptying the list.
 */
using System.Collections.Generic;
using Algorithms;
using AnimationData;
using App.Scenes;
using Archive;
using Configuration;
using Core;
using Game2;
using Nodes;
using Text2;

namespace TutorialSteps
{
    internal sealed class MoveToolStep : TutorialStep
    {
        /// <summary>
        /// Items this step has put hints on. Each add goes with a SetItemsHighlight call, and each
        /// removal in RemoveHighlight and ClearHighlights goes with a hide.
        /// </summary>
        private readonly List<MapItem> highlightedItems = new List<MapItem>();

        /// <summary>
        /// The limit is 1, so HighlightMovableItems stops after taking the first eligible layer
        /// member.
        /// </summary>
        private readonly int maxHighlightedItems = 1;

        internal MoveToolStep(TutorialManager context)
            : base(context)
        {
        }

        internal override void Activate()
        {
            SetSectionHighlight(true, ApplicationViewMonoBehaviour.TutorialConditionBase.UISection.MoveToolHudButton);
            HighlightMovableItems();

            ApplicationViewMonoBehaviour.TutorialConditionBase.AddSections(new[] { ApplicationViewMonoBehaviour.TutorialConditionBase.UISection.MoveToolHudButton });
        }

        internal override void Deactivate()
        {
            SetSectionHighlight(false, ApplicationViewMonoBehaviour.TutorialConditionBase.UISection.MoveToolHudButton);
            ClearHighlights();

            ApplicationViewMonoBehaviour.TutorialConditionBase.GetPreloader();
        }

        internal void OnItemStateChanged(StyleApplied eventData)
        {
            if (highlightedItems.Contains(eventData.Element))
            {
                // A highlighted item that can no longer be moved is replaced by another one.
                if (!IsMovable(eventData.Element))
                {
                    RemoveHighlight(eventData.Element);
                    HighlightMovableItems();

                    return;
                }
            }
            else if (IsMovable(eventData.Element))
            {
                // An unlisted item that becomes movable only fills a free slot, because
                // HighlightMovableItems returns at once when the list is already at the limit.
                HighlightMovableItems();
            }
        }

        internal void OnMessage(ButtonAction action, string message, object[] arguments, object sender)
        {
            if (message == Messages2.ShowMoveHintMessage())
            {
                SetHighlighted(true);

                return;
            }

            if (message == Messages2.HideMoveHintMessage())
            {
                SetHighlighted(false);
            }
        }

        //
        // Highlights movable items until the limit of highlighted items is reached.
        //
        private void HighlightMovableItems()
        {
            // An equality test is enough because the loop below stops adding as soon as the count
            // reaches the limit.
            if (highlightedItems.Count == maxHighlightedItems)
            {
                return;
            }

            IEnumerable<TimedNode> nodes = ((TrackerBase)((ViewMediator<TutorialManager>)Context).GetName()).Context().Layers().GetAllMembers();

            foreach (TimedNode node in Enumerables.Where(nodes, candidate => !highlightedItems.Contains(candidate) && IsMovable(candidate)))
            {
                highlightedItems.Add(node);
                // The show flag passed here is whatever Context.Deactivate() returns.
                SetItemsHighlight(Context.Deactivate(), node);

                if (maxHighlightedItems == highlightedItems.Count)
                {
                    break;
                }
            }
        }

        private void SetHighlighted(bool show)
        {
            foreach (MapItem item in highlightedItems)
            {
                SetItemsHighlight(show, item);
            }
        }

        private void RemoveHighlight(MapItem item)
        {
            SetItemsHighlight(false, item);
            highlightedItems.Remove(item);
        }

        private void ClearHighlights()
        {
            // Hiding must come first: clearing the list beforehand would leave the hints on screen
            // with no list left to hide them through.
            SetHighlighted(false);
            highlightedItems.Clear();
        }

        private bool IsMovable(MapItem item)
        {
            // Any other state, such as UnderConstruction or Destroyed, counts as not movable, so
            // OnItemStateChanged drops a highlighted item in that state and looks for a
            // replacement.
            return item.GetNode() == ErrorCode.Idle ||
                   item.GetNode() == ErrorCode.Producing ||
                   item.GetNode() == ErrorCode.Ready ||
                   item.GetNode() == ErrorCode.Finished ||
                   item.GetNode() == ErrorCode.Upgrading;
        }
    }
}
