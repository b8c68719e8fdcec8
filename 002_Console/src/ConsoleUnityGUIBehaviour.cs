using UnityEngine;

using Life.Develop.Console;

/// <summary>
/// Unity calls the base class's Awake and OnGUI, which open and draw the console window.
/// </summary>
class ConsoleUnityGUIBehaviour : ConsoleUnityGUIReal
{
}
