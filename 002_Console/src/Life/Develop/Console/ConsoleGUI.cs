/*
 * Holds the state behind the console window: the typed text, its suggestions, the shown log types
 * and the position in the history. In OnGUI, key-ups of Tab, Up and Down act at once, while Return
 * is queued until the next Layout event. Text changes go through SetCommandString, which rebuilds
 * suggestions and clears the highlight. Log drawing walks the logger's shared list under a lock
 * and passes each shown entry to a caller-supplied delegate.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using UnityEngine;

namespace Life.Develop.Console
{
    public class ConsoleGUI
    {
        /// <summary>
        /// Three suggestions are listed and can be highlighted. With four or more matches, a fourth
        /// row shows "..." instead of the fourth command.
        /// </summary>
        private const int MaxAutocompleteCommands = 3;
        private ConsoleHandler console;

        public string CommandString = string.Empty;

        private List<ConsoleCommand> autocompleteList;
        private ConsoleLogType activeLogTypes;

        private readonly Color selectedCommandColor = new Color(12f, 255, 0);

        // The offset from the Egde of the window
        public readonly Vector2 ConsolePadding = new Vector2(10, 10);

        // GUIText output for the debug console
        public StringDictionary LogOutput = new StringDictionary();
        /// <summary>
        /// Display name and entry count per log type. WriteToConsoleLog looks up every entry's type
        /// here, so SetLogTypes must fill it before the first draw.
        /// </summary>
        public Dictionary<ConsoleLogType, ConsoleLogTypeInfo> LogInfos =
            new Dictionary<ConsoleLogType, ConsoleLogTypeInfo>();

        /// <summary>
        /// Index of the highlighted suggestion. -1 means none, and Return then executes the typed
        /// text.
        /// </summary>
        private int selectedCommand = -1;
        /// <summary>
        /// Position in the history while browsing, 0 being the newest line. -1 means not browsing.
        /// </summary>
        private int selectedHistoryCommand = -1;

        /// <summary>
        /// Return key-ups wait here for the next Layout event.
        /// </summary>
        private List<Event> unhandledEvents = new List<Event>();

        public ConsoleGUI(ConsoleHandler console)
        {
            this.console = console;
            autocompleteList = new List<ConsoleCommand>();
        }

        public ConsoleLogType ActiveLogTypes
        {
            get { return activeLogTypes; }
        }

        public void SetLogTypes(ConsoleLogType logtypes)
        {
            activeLogTypes = logtypes;
            lock(LogInfos)
            {
                // Rebuilt from scratch, so every count restarts at zero until the next draw.
                LogInfos = new Dictionary<ConsoleLogType, ConsoleLogTypeInfo>();
                LogInfos.Add(ConsoleLogType.Debug, new ConsoleLogTypeInfo("Debug", 0));
                LogInfos.Add(ConsoleLogType.Info, new ConsoleLogTypeInfo("Info(log)", 0));
                LogInfos.Add(ConsoleLogType.Warning, new ConsoleLogTypeInfo("Warnings", 0));
                LogInfos.Add(ConsoleLogType.Error, new ConsoleLogTypeInfo("Errors", 0));

                LogInfos.Add(ConsoleLogType.InternalInfo, new ConsoleLogTypeInfo("Internal Info", 0));
                LogInfos.Add(ConsoleLogType.InternalError, new ConsoleLogTypeInfo("Internal Error", 0));
            }
        }

        public bool LogTypeIsActive(ConsoleLogType logType)
        {
            // Every bit of logType must be set in the filter. A filter of None shows nothing.
            return activeLogTypes != ConsoleLogType.None && ((activeLogTypes & logType) == logType);
        }

        /// <summary>
        /// Toggles a filter value
        /// </summary>
        /// <returns>Is log type active.</returns>
        public bool ToggleLogType(ConsoleLogType logType)
        {
            bool isActive = LogTypeIsActive(logType);
            // An active type has all its bits set, so XOR clears exactly those bits. Otherwise OR
            // sets them. The return value is the state after the toggle.
            if (isActive)
                activeLogTypes = activeLogTypes ^ logType;
            else
                activeLogTypes = activeLogTypes | logType;
            return !isActive;
        }

        public class ConsoleLogTypeInfo
        {
            public ConsoleLogTypeInfo(string name, int counter)
            {
                Name = name;
                Counter = counter;
            }

            public int Counter { get; set; }
            public string Name { get; set; }
        }

        public void ClearLog()
        {
            lock (console.LogEntries)
            {
                // This is the logger singleton's own list, so the log empties for every reader of
                // LogEntries.
                console.LogEntries.Clear();
            }
        }

        public void OnGUI()
        {
            Event e = Event.current;
            if (e != null && e.type == EventType.KeyUp)
            {
                if (e.keyCode == KeyCode.Tab)
                {
                    OnAutocomplete();
                }
                else if (e.keyCode == KeyCode.UpArrow)
                {
                    OnSelect(false);
                }
                else if (e.keyCode == KeyCode.DownArrow)
                {
                    OnSelect(true);
                }
                else if (e.keyCode == KeyCode.Return)
                {
                    // Queued instead of handled here, so the command runs during the following
                    // Layout pass.
                    unhandledEvents.Add(e);
                }
            }
            else if (e != null && e.type == EventType.Layout)
            {
                foreach (var ev in unhandledEvents)
                {
                    if (ev.type == EventType.KeyUp && ev.keyCode == KeyCode.Return)
                    {
                        OnEnter();
                    }
                }
                unhandledEvents.Clear();
            }
        }

        public void HandleConsoleWindowEvent()
        {
            Event e = Event.current;
            if (e != null && e.type == EventType.KeyDown)
            {
                if (e.keyCode == KeyCode.UpArrow)
                {
                    // Marks the arrow key-down as used, so controls drawn after it in the window
                    // see it as handled. The arrows still act on their key-up in OnGUI.
                    e.Use();
                }
                else if (e.keyCode == KeyCode.DownArrow)
                {
                    e.Use();
                }
            }
        }

        /// <summary>
        /// Rebuilds the output and the counts on every call. A key is "log_" plus the entry's index
        /// in the full list, hidden entries included. Entry 0 hidden and entry 1 shown give the
        /// single key "log_1".
        /// </summary>
        public void WriteToConsoleLog(WriteToConsoleLogDelegate func, Color guiColor)
        {
            lock (LogOutput)
            {
                int count = 0;

                LogOutput.Clear();
                string logName = string.Empty;
                lock (LogInfos)
                {
                    foreach (var info in LogInfos)
                        info.Value.Counter = 0;
                }
                lock (console.LogEntries)
                {
                    foreach (var log in console.LogEntries)
                    {
                        if (LogTypeIsActive(log.LogType))
                        {
                            switch (log.LogType)
                            {
                                case ConsoleLogType.Error:
                                case ConsoleLogType.InternalError:
                                    // GUI.color stays at the last drawn entry's color after the
                                    // loop, so the caller restores its own.
                                    GUI.color = Color.red;
                                    break;
                                case ConsoleLogType.Warning:
                                    GUI.color = Color.yellow;
                                    break;
                                case ConsoleLogType.Info:
                                case ConsoleLogType.Debug:
                                default:
                                    GUI.color = guiColor;
                                    break;
                            }
                            logName = "log_" + count;
                            if (!LogOutput.ContainsKey(logName))
                                LogOutput.Add(logName, log.ToString());
                            // ToString puts a blank line before the stack trace. "Hi" with an
                            // empty trace reaches func as the three lines "Hi", "" and "".
                            func(logName, log.ToString().Split('\n'));
                        }
                        ++count;
                        // Every entry is counted, shown or not.
                        ConsoleGUI.ConsoleLogTypeInfo infoo = LogInfos[log.LogType];
                        ++(infoo.Counter);

                    }
                }
            }
        }

        public delegate void WriteToConsoleLogDelegate(string name, string[] lines);
        public void DrawAutoCompleteLabel(float x, float y, float width)
        {
            if (autocompleteList.Count > 0)
            {
                int itemCount = Mathf.Min(MaxAutocompleteCommands + 1, autocompleteList.Count);
                RectOffset margin = GUI.skin.label.margin;
                // One row is a single-line label height plus its top and bottom margins. The box
                // is that height times at most four rows.
                float height = GUI.skin.label.CalcSize(GUIContent.none).y + margin.top + margin.bottom;
                float totalHeight = height * itemCount;
                GUILayout.BeginArea(new Rect(x, y, width, totalHeight), GUI.skin.box);
                Color oldColor = GUI.color;
                int len = Mathf.Min(MaxAutocompleteCommands + 1, autocompleteList.Count);
                for (int i = 0; i < len; ++i)
                {
                    string command = GetCommandNameWithParams(autocompleteList[i]);
                    // Reached only with four or more matches, and the fourth row then always reads
                    // "...".
                    if (i == MaxAutocompleteCommands)
                    {
                        command = "...";
                    }

                    if (i == selectedCommand)
                    {
                        GUI.color = selectedCommandColor;
                        GUILayout.Label(command);
                        GUI.color = oldColor;
                    }
                    else
                    {
                        GUILayout.Label(command);
                    }
                }
                GUILayout.EndArea();
            }
        }

        private void OnEnter()
        {
            // Check if a command is selected.
            if (selectedCommand >= 0)
            {
                // Return on a highlighted suggestion only fills it in. The refresh sets the
                // highlight back to -1, so a second Return executes it.
                ChooseSelectedCommand();
            }
            else
            {
                Execute();
            }
        }

        /// <summary>
        /// Tab replaces the text with the longest prefix shared by all matching names. It goes
        /// through SetCommandString, so suggestions refresh.
        /// </summary>
        private void OnAutocomplete()
        {
            // Set the command to the first command in line.
            SetCommandString(console.GetNearestAutoComplete(CommandString));
        }

        /// <summary>
        /// The arrows browse history only while no suggestions are listed; there Up goes to older
        /// lines.
        /// </summary>
        private void OnSelect(bool next)
        {
            if (autocompleteList.Count == 0)
            {
                SelectHistoryCommand(!next);
            }
            else
            {
                // With suggestions listed, Down moves the highlight down and Up moves it back to
                // -1.
                SelectCommand(next);
            }
        }

        public void Execute()
        {
            // ConsoleHandler.Execute returns true even for rejected input, so the text clears
            // either way and the outcome shows only in the log.
            bool executer = console.Execute(CommandString);
            if (executer)
            {
                SetCommandString(string.Empty);
            }
        }

        private void ChooseSelectedCommand()
        {
            // Assigned directly, bypassing the trailing-space rule in SetCommandString. For
            // gfx_quality this gives "gfx_quality 2", which no name starts with, so the list
            // empties.
            CommandString = GetCommandNameWithParams(autocompleteList[selectedCommand]);
            CommandStringChanged();
        }


        private void SelectCommand(bool next)
        {
            if (autocompleteList.Count > 0)
            {
                if (next)
                {
                    selectedCommand++;
                }
                else
                {
                    selectedCommand--;
                }

                // The upper bound is the last row that shows a command. With five matches it is
                // min(2, 4) = 2, so the "..." row is never highlighted.
                selectedCommand = Mathf.Clamp(selectedCommand, -1, Mathf.Min(MaxAutocompleteCommands - 1, autocompleteList.Count - 1));
            }
        }

        /// <summary>
        /// Next moves to older lines because index 0 is the newest. Going back past the newest line
        /// returns to an empty input.
        /// </summary>
        private void SelectHistoryCommand(bool next)
        {
            var history = console.CommandHistory;
            if (history.Count > 0)
            {
                // Get the next/previous element.
                if (next)
                {
                    selectedHistoryCommand++;
                }
                else
                {
                    selectedHistoryCommand--;
                }

                // Clamp to avoid out of bounds.
                selectedHistoryCommand = Mathf.Clamp(selectedHistoryCommand, -1, history.Count - 1);

                // Set the command string.
                // If we reach the end of the history, set the string to empty.
                if (selectedHistoryCommand < 0)
                {
                    SetCommandString(string.Empty);
                }
                else
                {
                    // With three stored lines the index runs from -1 to 2, and further Up presses
                    // stay on the oldest line.
                    SetCommandString(history[selectedHistoryCommand]);
                }
            }
        }


        private void CommandStringChanged()
        {
            // The highlight resets because an old index could point past the end of the new list.
            autocompleteList = console.GetAutocompleteList(CommandString);
            selectedCommand = -1;
        }

        private void CommandStringSpace()
        {
            // A space typed while suggestions are listed swaps the text for the first suggestion
            // with its defaults, so "gfx_q " becomes "gfx_quality 2".
            if (autocompleteList.Count > 0)
            {
                CommandString = GetCommandNameWithParams(autocompleteList[0]);
            }
        }

        public string GetCommandNameWithParams(ConsoleCommand command)
        {
            if (command == null)
            {
                return string.Empty;
            }
            // Without default parameters the separating space remains, so the result ends in a
            // space.
            return command.Name + " " + command.DefaultParameters;
        }

        public void SetCommandString(string commandString)
        {
            // Called every frame with the text field's value. Unchanged text returns early, so
            // suggestions rebuild only on edits.
            if (commandString != CommandString)
            {
                // This check uses the suggestions of the previous text.
                if (autocompleteList.Count > 0 && commandString.EndsWith(" "))
                {
                    CommandStringSpace();
                }
                else
                {
                    CommandString = commandString;
                }
                CommandStringChanged();
            }
        }
    }
}
