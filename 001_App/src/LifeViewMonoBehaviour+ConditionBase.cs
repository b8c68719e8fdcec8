/*
 * Base for view conditions: a subclass evaluates some rule and calls SetValueTrue or
 * SetValueFalse, which stores the result. When no ParentConditionLinker is set, that call also
 * shows or hides the Children objects directly. When a linker is set, showing and hiding is left
 * to the linker. Awake fills Children with the condition's own GameObject when the array is empty,
 * then registers with the linker. Each later state change reports back to the linker.
 */
using Life.Unity.Utility;
using UnityEngine;

public partial class LifeViewMonoBehaviour
{
    public abstract class ConditionBase : RefreshableBase
    {
        #region Members

        /// <summary>
        /// For the linker, only a value of true counts as met; false and null both count as not
        /// met.
        /// </summary>
        protected bool? conditionState = false;
        public DisableAction OnDisable;
        public GameObject[] Children;
        public ConditionLinkerBase ParentConditionLinker;

        #endregion, members

        #region Properties

        protected internal bool? GetConditionState()
        {
            return this.conditionState;
        }

        /// <summary>
        /// Storing the state also removes this condition from the linker's pending set, and that is
        /// what lets the linker evaluate once every registered condition has reported.
        /// </summary>
        protected internal void SetConditionState(bool? value)
        {
            this.conditionState = value;

            if(null != this.ParentConditionLinker)
                this.ParentConditionLinker.UnregisterCondition(this);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Registering here puts the condition into the linker's pending set; it must happen before
        /// the first SetConditionState for the linker to wait for it.
        /// </summary>
        protected override void Awake()
        {
            // no reference to self? set it up.
            if(this.Children.Length == 0)
                this.Children = new GameObject[] { this.gameObject };

            if(null != this.ParentConditionLinker)
                this.ParentConditionLinker.RegisterCondition(this);

            base.Awake();
        }

        protected virtual void SetValueTrue()
        {
            this.SetConditionState(true);

            if (null == this.ParentConditionLinker)
                ActivateChildren();
        }

        protected virtual void SetValueFalse()
        {
            this.SetConditionState(false);

            if (null == this.ParentConditionLinker)
                DeactivateChildren();
        }

        protected internal virtual void ActivateChildren()
        {
            foreach(GameObject child in this.Children)
                UnityUIHelper.SetActive(child, true);
        }

        protected internal virtual void DeactivateChildren()
        {
            foreach(GameObject child in this.Children)
                UnityUIHelper.SetActive(child, false);
        }

        #endregion, methods

        #region inner types

        [System.FlagsAttribute]
        public enum DisableAction
        {
            Deactivate,
            Destroy
        }

        #endregion, inner classes
    }
}
