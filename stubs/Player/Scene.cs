// Stands in for the Unity player: the objects that the game's first scene holds, with their
// components.
using System;
using UnityEngine;

namespace Player
{
    public static class Scene
    {
        public static void Build()
        {
            BuildConsole();
            BuildGame();
        }

        /// <summary>The main camera and the developer console's object.</summary>
        public static void BuildConsole()
        {
            GameObject camera = new GameObject("Main Camera");
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();

            GameObject console = new GameObject("Console");
            console.AddComponent(Type.GetType("ConsoleUnityGUIBehaviour, Console", true));
        }

        /// <summary>The GUI camera with the root widget window, then the game itself.</summary>
        public static void BuildGame()
        {
            GameObject guiCamera = new GameObject("GUICamera");
            guiCamera.AddComponent<WidgetWindow>();
            GameObject guiView = new GameObject("Camera");
            guiView.transform.parent = guiCamera.transform;
            guiView.AddComponent<Camera>().orthographic = true;

            new GameObject("Game").AddComponent<GameHost>();
        }
    }
}
