/*
 * MonoBehaviour that draws the console as a draggable Unity GUI window, with a scrolling log, a
 * text field and a Send button, plus the suggestion box under it. Awake creates the ConsoleGUI on
 * the shared handler and shows the internal log types. OnGUI draws the window first, then the
 * suggestions, then lets ConsoleGUI handle keys.
 */
using System.Diagnostics;
using UnityEngine;

namespace Life.Develop.Console
{
    /// <summary>
    /// Attach this class to show a ingame console in unity.
    /// </summary>
    class ConsoleUnityGUIReal : MonoBehaviour
    {
        private ConsoleGUI gui;

        private Rect windowRect = new Rect(20, 20, 480, 270);
        private Vector2 logScrollPosition = Vector2.zero;

        [Conditional("DEBUG")]
        protected void Awake()
        {
            DontDestroyOnLoad(gameObject);

            gui = new ConsoleGUI(ConsoleHandler.Instance);

            // Default log types
            gui.SetLogTypes(ConsoleLogType.InternalAll);
        }

        [Conditional("DEBUG")]
        protected void OnGUI()
        {
            // The returned rect carries drag movement to the next frame, and the suggestion box
            // sits at its bottom edge with the same width.
            windowRect = GUI.Window(0, windowRect, OnDrawConsoleWindow, "Console");
            gui.DrawAutoCompleteLabel(windowRect.x, windowRect.yMax, windowRect.width);

            gui.OnGUI();
        }

        public void OnDrawConsoleWindow(int windowID)
        {
            Color oldColor = GUI.color;
            gui.HandleConsoleWindowEvent();
            GUILayout.BeginHorizontal();
            GUILayout.Space(gui.ConsolePadding.y);
            logScrollPosition = GUILayout.BeginScrollView(logScrollPosition);
            gui.WriteToConsoleLog(
                delegate(string name, string[] lines){
                GUILayout.Label(string.Join( "\n", lines ));
                }, oldColor);

            // WriteToConsoleLog leaves GUI.color at the last entry's color, so it is restored
            // here.
            GUI.color = oldColor;

            GUILayout.EndScrollView();
            GUILayout.Space(gui.ConsolePadding.y);
            GUILayout.EndHorizontal();
            GUILayout.BeginHorizontal();
            GUILayout.Space(gui.ConsolePadding.y);
            // The field's value is fed back every frame, and SetCommandString ignores it when
            // unchanged.
            gui.SetCommandString(GUILayout.TextField(gui.CommandString));
            if (GUILayout.Button("Send", GUILayout.MaxWidth(64)))
            {
                gui.Execute();
            }
            GUILayout.Space(gui.ConsolePadding.y);
            GUILayout.EndHorizontal();
            GUI.DragWindow();
        }
    }
}
