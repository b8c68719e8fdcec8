/*
 * Console commands that create empty GameObjects by name, optionally at a position, and log the
 * names of loaded objects of a given type.
 */
using System;
using UnityEngine;

namespace Life.Develop.Console
{
    public class EntityCommands
    {
        /// <summary>
        /// The default shows the form the Vector3 parser needs: each component has a dot, so
        /// "(0,0,0)" is rejected. Spaces inside would also split it into extra parameters.
        /// </summary>
        [ConsoleCommandAttribute("ent_create_at_position", "newEntity (0.0,0.0,0.0)")]
        public static void CreateGameObject(string name, Vector3 position)
        {
            GameObject newMyType = new GameObject(name);
            newMyType.transform.position = position;
        }

        [ConsoleCommandAttribute("ent_create", "newEntity")]
        public static void CreateGameObject(string name)
        {
            GameObject newMyType = new GameObject(name);
        }

        [ConsoleCommandAttribute("ent_dont_create_this_long_name", "newEntity")]
        public static void CreateGameObjectLong(string name)
        {
            // for testing the auto complete
            GameObject newMyType = new GameObject(name);
        }
       
        [ConsoleCommandAttribute("ent_list", "MonoBehaviour")]
        public static void ListEntitiesOfType(string type)
        {
            // Checks UnityEngine first, so "Camera" finds UnityEngine.Camera. Otherwise it uses
            // Type.GetType on the text as given, and an unknown type logs nothing.
            Type found = typeof(MonoBehaviour).Assembly.GetType("UnityEngine." + type) ?? Type.GetType(type);
            if (found == null) return;
            foreach (UnityEngine.Object entity in UnityEngine.Object.FindObjectsOfType(found))
            {
                ConsoleLogger.Instance.Log(entity.name);
            }
        }
    }
}
