/*
 * Extension methods on GameObject for walking its hierarchy: destroying or toggling children,
 * searching up the parent chain or down the children for components, resetting transforms, and
 * calling a non-public Init by reflection. The Find methods differ in scope. FindComponent and
 * FindComponents look only at the object itself. FindComponentRecursively and
 * FindComponentsRecursively cover the object and all descendants. FindComponentsInChilds checks
 * each direct child. FindFirstComponents stops descending at the first match on each branch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using static LifeViewMonoBehaviour;

namespace Life.Unity.Utility
{
    public static class UnityGameObjectHelper
    {
        public static void DestroyAllChildren(this GameObject gameObject)
        {
            Transform transform = gameObject.transform;

            // Each child is unparented before Destroy because Destroy only takes effect at the end
            // of the frame; without that, childCount would never drop and the loop would not end.
            while (0 < transform.childCount)
            {
                Transform child = transform.GetChild(0);
                child.parent = null;
                UnityEngine.Object.Destroy(child.gameObject);
            }
        }

        public static void SetLayerActiveRecursively(this GameObject gameObject, int layer, bool state)
        {
            // The whole subtree is visited, including below objects on other layers; only objects
            // on the matching layer change their active state.
            if (gameObject.layer == layer)
            {
                gameObject.SetActive(state);
            }

            for (int i = 0; i < gameObject.transform.childCount; ++i)
            {
                SetLayerActiveRecursively(gameObject.transform.GetChild(i).gameObject, layer, state);
            }
        }

        public static Component FindParentComponentByType<T>(this GameObject gameObject)
        {
            Transform parent = gameObject.transform;
            Component component = null;
            // Walks from the object itself up through its parents and returns the first component
            // of type T, or null at the top. T is unconstrained because the lookup goes through
            // GetComponent(Type).
            for (; null != parent && null == (component = parent.GetComponent(typeof(T))); parent = parent.parent) { }
            return component;
        }

        public static T FindParentComponent<T>(this GameObject gameObject, bool includeInactive = true)
            where T : Component
        {
            Transform parent = gameObject.transform;
            T component = default(T);
            // Same upward walk, but each step uses FindComponent, which checks only that object.
            for (; null != parent && null == (component = (T)parent.FindComponent<T>(includeInactive)); parent = parent.parent) { }
            return component;
        }

        public static void Call<T>(this GameObject gameObject, Action<T> function, bool includeInactive = true)
            where T : Component
        {
            var drawables = gameObject.FindComponentsRecursively<T>(includeInactive);
            // An empty result means the function is never called.
            if (0 < drawables.Length)
            {
                foreach (var drawable in drawables)
                {
                    function(drawable);
                }
            }
        }

        public static T FindComponent<T>(this GameObject gameObject, bool includeInactive)
            where T : Component
        {
            // With includeInactive, a miss by GetComponent is retried through
            // GetComponentsInChildren(true), but the result is kept only if the first hit sits on
            // this same object, so descendants never count.
            if (includeInactive)
            {
                T target = gameObject.GetComponent<T>();
                if (null != target)
                {
                    return target;
                }
                else
                {
                    T[] targets = gameObject.GetComponentsInChildren<T>(true);
                    if (0 < targets.Length && gameObject == targets[0].gameObject)
                    {
                        return targets[0];
                    }
                    else
                    {
                        return default(T);
                    }
                }
            }
            else
            {
                return gameObject.GetComponent<T>();
            }
        }

        public static T[] FindComponents<T>(this GameObject gameObject, bool includeInactive)
            where T : Component
        {
            // Descendant results are filtered away, so only components on this object are
            // returned.
            return gameObject.GetComponentsInChildren<T>(includeInactive).Where(e => e.transform == gameObject.transform).ToArray();
        }

        public static T FindComponentRecursively<T>(this GameObject gameObject, bool includeInactive)
            where T : Component
        {
            // The object is checked first, then the first match in its subtree. In the false
            // branch, GetComponentInChildren skips inactive objects.
            if (includeInactive)
            {
                T target = gameObject.GetComponent<T>();
                if (null != target)
                {
                    return target;
                }
                else
                {
                    T[] targets = gameObject.GetComponentsInChildren<T>(includeInactive);
                    if (0 < targets.Length)
                    {
                        return targets[0];
                    }
                    else
                    {
                        return default(T);
                    }
                }
            }
            else
            {
                T target = gameObject.GetComponent<T>();
                if (null != target)
                {
                    return target;
                }
                else
                {
                    return gameObject.GetComponentInChildren<T>();
                }
            }
        }

        public static T[] FindComponentsRecursively<T>(this GameObject gameObject, bool includeInactive)
            where T : Component
        {
            return gameObject.GetComponentsInChildren<T>(includeInactive);
        }

        public static T[] FindComponentsInChilds<T>(this GameObject gameObject, bool includeInactive)
            where T : Component
        {
            // Each direct child adds at most one component, found on that child only;
            // grandchildren are never examined. No children gives an empty array.
            if (gameObject.transform.childCount == 0)
            {
                return new T[0];
            }

            List<T> results = new List<T>();
            for (int i = 0; i < gameObject.transform.childCount; ++i)
            {
                var result = gameObject.transform.GetChild(i).FindComponent<T>(includeInactive);
                if (null != result)
                {
                    results.Add(result);
                }
            }

            return results.ToArray();
        }

        public static void Init(this GameObject gameObject, params object[] args)
        {
            // Looks up a non-public instance method named Init on every MonoBehaviour in the
            // subtree, inactive ones included, and invokes each one found with an empty argument
            // array.
            var components = gameObject.GetComponentsInChildren<MonoBehaviour>(true);
            foreach (var each in components)
            {
                var method = each.GetType().GetMethod("Init", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.FlattenHierarchy);
                if (null != (method))
                {
                    (method).Invoke(each, new object[] { });
                }
            }
        }

        /// <summary>
        /// The walk starts at the object itself, so an object counts as a child of itself.
        /// </summary>
        public static bool IsChildOf(this GameObject gameObject, GameObject parentGameObject)
        {
            Transform transform = gameObject.transform;
            while (null != transform)
            {
                if (transform == parentGameObject.transform)
                {
                    return true;
                }

                transform = transform.parent;
            }

            return false;
        }

        public static void ResetTransform(this GameObject gameObject)
        {
            gameObject.transform.localPosition = Vector3.zero;
            gameObject.transform.localRotation = Quaternion.identity;
            gameObject.transform.localScale = Vector3.one;
        }

        /// <summary>
        /// Depth-first from the object itself. A branch stops at the first object carrying T, so
        /// for A (no T) with children B (T, child C with T) and D (T), the result is [B, D]. With
        /// includeInactive false, an object inactive in the hierarchy is skipped together with its
        /// whole subtree.
        /// </summary>
        public static List<T> FindFirstComponents<T>(this GameObject gameObject, bool includeInactive)
            where T : Component
        {
            var components = new List<T>();

            // The delegate is declared as null first so the lambda can call itself recursively.
            Action<Transform> updater = null;
            updater = (t) =>
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy)
                {
                    return;
                }

                var component = t.GetComponent<T>();
                if (null != component)
                {
                    components.Add(component);
                }
                else
                {
                    for (int i = 0; i < t.childCount; ++i)
                    {
                        updater(t.GetChild(i));
                    }
                }
            };
            updater(gameObject.transform);

            return components;
        }
    }
}
