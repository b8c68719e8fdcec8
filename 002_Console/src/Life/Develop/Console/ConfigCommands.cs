/*
 * Runs a text asset from Resources as a script, passing each line to the shared console handler as
 * one command.
 */
using UnityEngine;

namespace Life.Develop.Console
{
    public class ConfigCommands
    {
        [ConsoleCommandAttribute("cfg_load", "autoexec")]
        public static void CFGLoadConfig(string filename)
        {
            TextAsset configText = Resources.Load(filename) as TextAsset;
            if (configText != null)
            {
                string[] commands = configText.text.Split('\n');

                foreach (string command in commands)
                {
                    // Trimming the trailing carriage return keeps CRLF files from adding it to the
                    // last word of each command, which would break the name or the parameter.
                    ConsoleHandler.Instance.Execute(command.TrimEnd('\r'));
                }
            }
            else
            {
                Debug.LogError("Couldn't load config file " + filename + "!");
            }
        }
    }
}
