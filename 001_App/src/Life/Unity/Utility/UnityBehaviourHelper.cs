/*
 * Runs an action on every component of type T on a transform and its descendants, inactive ones
 * included, found through UnityComponentHelper's recursive search.
 */
using System;
using UnityEngine;
using static LifeViewMonoBehaviour;

namespace Life.Unity.Utility
{
    public static class UnityBehaviourHelper<T>
        where T : MonoBehaviour
    {
        public static T[] GetComponents(Transform start)
        {
            return UnityComponentHelper.FindComponentsRecursively<T>(start, true);
        }

        public static void Call(Transform start, Action<T> function)
        {
            var drawables = GetComponents(start);
            if (drawables != null)
            {
                foreach (var drawable in drawables)
                {
                    function(drawable);
                }
            }
        }
    }
}
