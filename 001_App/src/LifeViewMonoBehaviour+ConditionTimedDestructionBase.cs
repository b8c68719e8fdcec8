/*
 * After a delay, destroys its GameObject or only runs a callback, with one coroutine running at a
 * time. Every start method funnels into StartTimerWithCallback, which stores the delay and the
 * callback and replaces any timer already running.
 */
using System.Collections;
using UnityEngine;

public partial class LifeViewMonoBehaviour
{
    public abstract class ConditionTimedDestructionBase : MonoBehaviour
    {
        #region Members

        public bool UsePresetTimer;

        public float PresetTimer;

        protected System.Action<ConditionTimedDestructionBase> destructionCallback;

        private Coroutine timerRoutine;

        #endregion

        #region Methods

        /// <summary>
        /// With UsePresetTimer set, a destroying timer with no callback starts as soon as the
        /// object wakes.
        /// </summary>
        private void Awake()
        {
            if(this.UsePresetTimer)
                this.StartTimerWithCallback(true, this.PresetTimer, null);
        }

        protected internal void RestartTimer(bool destruct)
        {
            this.StartTimerWithCallback(destruct, this.PresetTimer, null);
        }

        protected internal void StartTimer(float preset, bool destruct)
        {
            this.StartTimerWithCallback(destruct, preset, null);
        }

        protected internal void RestartTimerWithCallback(bool destruct, System.Action<ConditionTimedDestructionBase> fakeDestroy)
        {
            this.StartTimerWithCallback(destruct, this.PresetTimer, fakeDestroy);
        }

        /// <summary>
        /// The given preset overwrites PresetTimer, so a later RestartTimer reuses it:
        /// StartTimer(2, false) followed by RestartTimer(true) waits 2 seconds and then destroys.
        /// </summary>
        protected internal void StartTimerWithCallback(bool destruct, float preset, System.Action<ConditionTimedDestructionBase> fakeDestroy)
        {
            this.PresetTimer = preset;

            this.destructionCallback = fakeDestroy;

            // Stopping the old routine means only the latest start fires.
            if(null != this.timerRoutine)
                base.StopCoroutine(this.timerRoutine);

            this.timerRoutine = base.StartCoroutine(
                this.TimedDestructionRoutine(destruct, this.PresetTimer)
            );
        }

        protected internal IEnumerator TimedDestructionRoutine(bool destruct, float timer)
        {
            yield return new WaitForSeconds(timer);

            // The callback runs before Destroy is called, so it still sees the live object.
            if(null != this.destructionCallback)
                this.destructionCallback(this);

            if(true == destruct)
                UnityEngine.Object.Destroy(this.gameObject);
        }

        #endregion
    }
}
