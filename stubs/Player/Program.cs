// Stands in for the Unity player: builds the first scene, then runs frames, sending the engine's
// messages. Standard input is the keyboard and a finger: each line is typed into the focused text
// field and ended with Return; <Tab>, <Up>, <Down>, <Esc> and <Return> in a line press those keys,
// <Button label> presses the button of that label on the native dialog that is up, <Tap name>
// taps the shown object of that name (name#N: the Nth of them; NGUI's camera selects it and sends
// it OnClick), <Finger x y>
// puts a finger down at that screen point (<Finger name>: where the main camera shows the object
// of that name, name#N the Nth of them), <Move x y> or <Move name> moves it, <Lift> lifts it, and
// <Home> and <Resume> leave the game and come back to it; a line that ends with one of them is not
// ended with Return. While a native text prompt is up, a line is its text and <Esc> cancels it;
// while an NGUI input is selected, a line is typed into it and its Return submits it. The text
// lines that the GUI draws, and the shown NGUI labels' texts, are written to standard output as
// they change. It ends at the end of input or when the code calls Application.Quit.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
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

        /// <summary>The keys and the finger's and the device's lines that a line may hold.</summary>
        private const string Token = "<Tab>|<Up>|<Down>|<Esc>|<Return>|<Lift>|<Home>|<Resume>|<(?:Button|Tap|Finger|Move) [^>]*>";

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
            IList<string> labels = new string[0];
            while (!Engine.QuitRequested)
            {
                string line;
                if (lines.TryTake(out line)) Press(line);
                else if (lines.IsCompleted) break;
                Engine.RunFrame();
                shown = Show(shown, Engine.Screen);
                labels = Show(labels, Labels());
                int fps = Application.targetFrameRate > 0 ? Math.Min(Application.targetFrameRate, 60) : 60;
                Thread.Sleep(1000 / fps);
            }
            Engine.Quit();
        }

        /// <summary>Turns one input line into key events.</summary>
        private static void Press(string line)
        {
            bool endsWithKey = false;
            foreach (string part in Regex.Split(line, "(" + Token + ")"))
            {
                if (part.Length == 0) continue;
                endsWithKey = Regex.IsMatch(part, "^(?:" + Token + ")$");
                string argument = part.IndexOf(' ') > 0 ? part.Substring(part.IndexOf(' ') + 1, part.Length - part.IndexOf(' ') - 2) : "";
                if (part.StartsWith("<Button ")) Prime31.AbstractManager.Press(argument);
                else if (part.StartsWith("<Tap ")) Tap(argument);
                else if (part.StartsWith("<Finger ") || part.StartsWith("<Move ")) Engine.Finger(ScreenPoint(argument));
                else if (part == "<Lift>") Engine.Lift();
                else if (part == "<Home>" || part == "<Resume>") Engine.Focus(part == "<Resume>");
                else if (part == "<Esc>" && Prime31.AbstractManager.Prompt(null)) continue;
                else if (endsWithKey && part == "<Return>" && UIInput.selection != null) UIInput.selection.Submit();
                else if (endsWithKey) Engine.Press(keys[part]);
                else if (Prime31.AbstractManager.Prompt(part)) return;
                else if (UIInput.selection != null) UIInput.selection.Insert(part);
                else Engine.Type(part);
            }
            if (endsWithKey) return;
            if (UIInput.selection != null) UIInput.selection.Submit();
            else Engine.Press(KeyCode.Return);
        }

        /// <summary>A tap on a shown object (name#N: the Nth of that name): NGUI's camera selects
        /// the object under the finger and sends it OnClick. A name that nothing shown has is a tap
        /// beside everything.</summary>
        private static void Tap(string name)
        {
            GameObject target = Shown(name);
            UICamera.selectedObject = target;
            if (target != null) target.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
        }

        /// <summary>A screen point, "x y", or where the main camera shows the object named (name#N:
        /// the Nth shown object of that name); beside the screen when nothing shown has the name.</summary>
        private static Vector2 ScreenPoint(string where)
        {
            Match point = Regex.Match(where, @"^\s*(-?[\d.]+)\s+(-?[\d.]+)\s*$");
            if (point.Success)
                return new Vector2(float.Parse(point.Groups[1].Value, CultureInfo.InvariantCulture), float.Parse(point.Groups[2].Value, CultureInfo.InvariantCulture));
            GameObject shown = Shown(where);
            return shown != null ? (Vector2)Camera.main.WorldToScreenPoint(shown.transform.position) : new Vector2(-1f, -1f);
        }

        /// <summary>The shown object of that name, or with name#N the Nth of them in the scene's
        /// order (as ent_list lists them); null when there is none.</summary>
        private static GameObject Shown(string name)
        {
            Match named = Regex.Match(name, @"^(.*?)(?:#(\d+))?$");
            int skip = named.Groups[2].Success ? int.Parse(named.Groups[2].Value) - 1 : 0;
            foreach (UnityEngine.Object shown in UnityEngine.Object.FindObjectsOfType(typeof(Transform)))
                if (shown.name == named.Groups[1].Value && skip-- == 0) return ((Transform)shown).gameObject;
            return null;
        }

        /// <summary>The text of the NGUI labels that are shown, a line each: "name: text".</summary>
        private static IList<string> Labels()
        {
            List<string> lines = new List<string>();
            foreach (UnityEngine.Object shown in UnityEngine.Object.FindObjectsOfType(typeof(UILabel)))
                if (((UILabel)shown).enabled && ((UILabel)shown).text.Length > 0) lines.Add(shown.name + ": " + ((UILabel)shown).text);
            return lines;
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
