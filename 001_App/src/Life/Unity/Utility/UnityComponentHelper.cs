/*
 * Extension methods that let any Component use the GameObject search helpers by forwarding to its
 * gameObject, so the results match UnityGameObjectHelper exactly. GetCollider instead looks up an
 * IRayPicker component on the same object.
 */
using UnityEngine;
using static LifeViewMonoBehaviour;
using App.Scenes;

namespace Life.Unity.Utility
{
    public static class UnityComponentHelper
    {
        public static T FindComponent<T>(this Component component, bool includeInactive)
            where T : Component
        {
            return component.gameObject.FindComponent<T>(includeInactive);
        }
        public static T[] FindComponents<T>(this Component component, bool includeInactive)
            where T : Component
        {
            return component.gameObject.FindComponents<T>(includeInactive);
        }
        public static T FindComponentRecursively<T>(this Component component, bool includeInactive)
            where T : Component
        {
            return component.gameObject.FindComponentRecursively<T>(includeInactive);
        }
        public static T[] FindComponentsRecursively<T>(this Component component, bool includeInactive)
            where T : Component
        {
            return component.gameObject.FindComponentsRecursively<T>(includeInactive);
        }
        public static T[] FindComponentsInChilds<T>(this Component component, bool includeInactive)
            where T : Component
        {
            return component.gameObject.FindComponentsInChilds<T>(includeInactive);
        }

        public static MonoBehaviour GetCollider(this Component component)
        {
            // Returns null when the object has no IRayPicker, or when the one found is not a
            // MonoBehaviour, because of the as cast.
            return component.GetComponent(typeof(IRayPicker)) as MonoBehaviour;
        }
    }
}
