/*
 * Combines several conditions into one decision. Conditions register in their Awake and report
 * each state change. Once no registered condition is pending, the linker evaluates all of them and
 * shows or hides every condition's children together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Algorithms;
using UnityEngine;

public partial class LifeViewMonoBehaviour
{
    public abstract class ConditionLinkerBase : MonoBehaviour
    {
        public LinkType CheckLinkType;

        /// <summary>
        /// The condition enters both collections, but only the pending one shrinks as states are
        /// reported.
        /// </summary>
        public void RegisterCondition(ConditionBase condition)
        {
            this.registeredConditions.Add(condition);
            this.pendingConditions.Add(condition);
        }

        public void UnregisterCondition(ConditionBase condition)
        {
            this.pendingConditions.Remove(condition);

           // Example: RequireAll with states true, true and null deactivates the children of all
           // three, since null counts as not met.
           if (0 == this.pendingConditions.Count)
           {
               bool isTrue;

               if (this.CheckLinkType == LinkType.RequireAll)
                   isTrue = this.registeredConditions.All(x => true == x.GetConditionState());
               else
                   isTrue = this.registeredConditions.Any(x => true == x.GetConditionState());

               if (isTrue)
                this.registeredConditions.ForEach(x => x.ActivateChildren());
               else
                this.registeredConditions.ForEach(x => x.DeactivateChildren());
           }
        }

        /// <summary>
        /// Default becomes RequireAll, so an unset link type requires every condition to be true.
        /// </summary>
        protected void Awake()
        {
            if(LinkType.Default == this.CheckLinkType)
                this.CheckLinkType = LinkType.RequireAll;
        }

        #region Members

        private readonly List<ConditionBase> registeredConditions = new List<ConditionBase>();

        private readonly ItemBuffer<ConditionBase> pendingConditions = new ItemBuffer<ConditionBase>();

        #endregion, members

        #region inner types

        public enum LinkType
        {
            Default,
            RequireAll,
            RequireAny
        }

        #endregion
    }
}
