// Stand-in for the Audio Toolkit's SingletonMonoBehaviour: finds the one instance of the behaviour
// in the scene.
using UnityEngine;

public abstract class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    /// <summary>The instance in the scene, or null when there is none.</summary>
    public static T DoesInstanceExist()
    {
        if (instance == null)
        {
            Object[] found = Object.FindObjectsOfType(typeof(T));
            instance = found.Length > 0 ? (T)found[0] : null;
        }
        return instance;
    }
}
