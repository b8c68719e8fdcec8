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
            GameObject camera = new GameObject("Main Camera");
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();

            GameObject console = new GameObject("Console");
            console.AddComponent(Type.GetType("ConsoleUnityGUIBehaviour, Console", true));
        }
    }
}
