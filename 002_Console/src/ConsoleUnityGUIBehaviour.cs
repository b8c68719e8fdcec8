using UnityEngine;

using Life.Develop.Console;

/// <summary>
/// Unity calls the empty Awake and OnGUI declared here instead of the base class ones.
/// </summary>
class ConsoleUnityGUIBehaviour : ConsoleUnityGUIReal
{
    void Awake()
    {
    }

    void OnGUI()
    {
    }
}
