// Stands in for the Unity player: builds the first scene, then runs frames, sending the engine's
// messages. Standard input is the keyboard: each line is typed into the focused text field and
// ended with Return; <Tab>, <Up>, <Down>, <Esc> and <Return> in a line press those keys,
// <Button label> presses the button of that label on the native dialog that is up, <Tap name>
// taps the shown object of that name (NGUI's camera sends it OnClick), and a line that ends with
// one of them is not ended with Return. The text lines that the GUI draws are
// written to standard output as they change. It ends at the end of input or when the code calls
// Application.Quit.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;

namespace Player
{
    public static class Program
    {
        private static readonly Dictionary<string, KeyCode> keys = new Dictionary<string, KeyCode>
        {
            { "<Tab>", KeyCode.Tab }, { "<Up>", KeyCode.UpArrow }, { "<Down>", KeyCode.DownArrow },
            { "<Esc>", KeyCode.Escape }, { "<Return>", KeyCode.Return }
        };

        public static void Main()
        {
            BlockingCollection<string> lines = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = System.Console.ReadLine()) != null) lines.Add(line);
                lines.CompleteAdding();
            }) { IsBackground = true }.Start();

            Scene.Build();
            IList<string> shown = new string[0];
            while (!Engine.QuitRequested)
            {
                string line;
                if (lines.TryTake(out line)) Press(line);
                else if (lines.IsCompleted) break;
                Engine.RunFrame();
                shown = Show(shown, Engine.Screen);
                int fps = Application.targetFrameRate > 0 ? Math.Min(Application.targetFrameRate, 60) : 60;
                Thread.Sleep(1000 / fps);
            }
            Engine.Quit();
        }

        /// <summary>Turns one input line into key events.</summary>
        private static void Press(string line)
        {
            bool endsWithKey = false;
            foreach (string part in Regex.Split(line, "(<Tab>|<Up>|<Down>|<Esc>|<Return>|<Button [^>]*>|<Tap [^>]*>)"))
            {
                if (part.Length == 0) continue;
                KeyCode key;
                endsWithKey = keys.TryGetValue(part, out key) || part.StartsWith("<Button ") || part.StartsWith("<Tap ");
                if (part.StartsWith("<Button ")) Prime31.AbstractManager.Press(part.Substring(8, part.Length - 9));
                else if (part.StartsWith("<Tap ")) Tap(part.Substring(5, part.Length - 6));
                else if (endsWithKey) Engine.Press(key);
                else Engine.Type(part);
            }
            if (!endsWithKey) Engine.Press(KeyCode.Return);
        }

        /// <summary>A tap on a shown object: NGUI's camera sends the object under the finger
        /// OnClick. A name that nothing shown has is a tap beside everything.</summary>
        private static void Tap(string name)
        {
            GameObject target = GameObject.Find(name);
            if (target != null) target.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
        }

        /// <summary>Writes the lines from the first one that differs from what was shown.</summary>
        private static IList<string> Show(IList<string> before, IList<string> now)
        {
            int same = 0;
            while (same < before.Count && same < now.Count && before[same] == now[same]) same++;
            for (int i = same; i < now.Count; i++)
                if (now[i].Length > 0) System.Console.WriteLine(now[i]);
            return now;
        }
    }
}
