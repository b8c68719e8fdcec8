/*
 * Console commands that set the quality level and the main camera's field of view and clip planes.
 * The defaults are the values a suggestion fills in.
 */
using System;
using UnityEngine;

namespace Life.Develop.Console
{
    public class GraphicsCommands
    {
        /// <summary>
        /// No parameters and an empty body, so running it only records history and logs success.
        /// </summary>
        [ConsoleCommandAttribute("my_command_name")]
        public static void MyCommand()
        {

        }

        [ConsoleCommandAttribute("gfx_quality", "2")]
        public static void GFXSetQualiyLevel(int qualitySetting)
        {
            QualitySettings.SetQualityLevel(qualitySetting);
        }

        [ConsoleCommandAttribute("gfx_camera_fov", "60")]
        public static void GFXSetCameraFoV(float foV)
        {
            // If no camera is tagged MainCamera, Camera.main is null and the call throws out of
            // Execute.
            Camera.main.fieldOfView = foV;
        }

        [ConsoleCommandAttribute("gfx_camera_clip_near", "0.3")]
        public static void GFXSetCameraNearClipPlane(float nearClipPlane)
        {
            Camera.main.nearClipPlane = nearClipPlane;
        }

        [ConsoleCommandAttribute("gfx_camera_clip_far", "1000")]
        public static void GFXSetCameraFarClipPlane(float farClipPlane)
        {
            Camera.main.farClipPlane = farClipPlane;
        }
    }
}
