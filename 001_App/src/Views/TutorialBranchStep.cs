/*
 * Shop highlight step tied to the segment whose handle is questId (4440). While that segment lacks
 * the Dismissed label, the step behaves as ShopHighlightStep. Once dismissed, it highlights items
 * of its definition that are Ready or Finished until Completed arrives. Activate reads the label
 * set to pick the starting branch, HandleStateChanged moves between branches as state ids arrive,
 * and OnStateChanged adds a hint whenever an item becomes ready.
 */
using System.Collections.Generic;
using Algorithms;
using AnimationData;
using App.Actions;
using App.Scenes;
using Archive;
using Commands;
using Core;
using Nodes;
using Sessions;
using TutorialSteps;

namespace Views
{
    internal class TutorialBranchStep : ShopHighlightStep
    {
        /// <summary>
        /// Set when the label set already holds Completed or when the Completed state id arrives.
        /// Once true, no further ready hints are added.
        /// </summary>
        private bool isCompleted;

        private readonly uint questId = 4440u;

        internal TutorialBranchStep(TutorialManager context, CategoryId categoryId, DefinitionId definitionId)
            : base(context, categoryId, new[] { definitionId })
        {
        }

        internal override void Activate()
        {
            // The cast selects TutorialStep's ObjectContext. The unqualified PrimaryDataService in
            // this class is ShopHighlightStep's first definition id.
            ObjectContext dataService = ((TutorialStep)this).PrimaryDataService;

            isCompleted = dataService.Segments().GetByHandle(questId).GetLabelSet().Contains((uint)TriggerKind.Completed);

            // If the segment is not yet dismissed, the shop highlight flow runs. If it is
            // dismissed but not completed, the shop is skipped and ready items are highlighted
            // directly.
            if (!dataService.Segments().GetByHandle(questId).GetLabelSet().Contains((uint)TriggerKind.Dismissed))
            {
                base.Activate();

                return;
            }

            if (!isCompleted)
            {
                HighlightReadyItems();
            }
        }

        /// <summary>
        /// Does nothing, so base.Deactivate runs only from the Dismissed branch of
        /// HandleStateChanged.
        /// </summary>
        internal override void Deactivate()
        {
        }

        internal override void HandleStateChanged(uint stateId)
        {
            if (stateId == (uint)TriggerKind.Dismissed)
            {
                base.Deactivate();

                if (!isCompleted)
                {
                    ICollection<TimedNode> nodes = ((TutorialStep)this).PrimaryDataService.Layers().GetGroupMembers((uint)PrimaryDataService, false);
                    // The first producing member of the definition, if there is one, gets a
                    // BasicRequest carrying a ProgressEvent before the ready items are
                    // highlighted.
                    TimedNode producingNode = Enumerables.FirstOrDefault(nodes, candidate => ((MapItem)candidate).GetNode() == ErrorCode.Producing);

                    if (producingNode != null)
                    {
                        ((Context<TutorialManager>)Context).GetTransform().Send(new BasicRequest { Context = new ProgressEvent(), Source = producingNode });
                    }

                    HighlightReadyItems();
                }
            }
            else if (stateId == (uint)TriggerKind.Completed)
            {
                isCompleted = true;
                ClearHighlights();
            }
        }

        /// <summary>
        /// Declared with new, so a call through a ShopHighlightStep reference runs the base
        /// handler, not this one.
        /// </summary>
        internal new void OnStateChanged(StyleApplied eventData)
        {
            if (!isCompleted && ((ModelEntity)eventData.Element.GetFootprint()).Id == (uint)PrimaryDataService)
            {
                if (eventData.Element.GetNode() == ErrorCode.Ready || eventData.Element.GetNode() == ErrorCode.Finished)
                {
                    SetItemsHighlight(true, eventData.Element);
                }
            }
        }

        private void HighlightReadyItems()
        {
            ICollection<TimedNode> nodes = ((TutorialStep)this).PrimaryDataService.Layers().GetGroupMembers((uint)PrimaryDataService, false);
            TimedNode[] readyNodes = Enumerables.ToArray(Enumerables.Where(nodes, candidate =>
                ((MapItem)candidate).GetNode() == ErrorCode.Finished ||
                ((MapItem)candidate).GetNode() == ErrorCode.Ready));

            SetItemsHighlight(true, readyNodes);
        }

        /// <summary>
        /// Hides hints on all group members, not just ready ones, so hints added by OnStateChanged
        /// are removed too.
        /// </summary>
        private void ClearHighlights()
        {
            TimedNode[] nodes = Enumerables.ToArray(((TutorialStep)this).PrimaryDataService.Layers().GetGroupMembers((uint)PrimaryDataService, false));

            SetItemsHighlight(false, nodes);
        }

        private enum TriggerKind : uint
        {
            Completed = 4441u,
            Dismissed = 4605u,
        }
    }
}
