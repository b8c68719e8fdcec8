/*
 * Singleton store of console log entries. Every Log overload ends by appending to one list, which
 * the handler exposes as LogEntries and the GUI reads while locking the same list.
 */
using System.Collections.Generic;

namespace Life.Develop.Console
{
    public class ConsoleLogger : IConsoleLogger
    {
        public List<ConsoleLog> Logs { get { return logs_; } }

        private List<ConsoleLog> logs_ = new List<ConsoleLog>();

		protected ConsoleLogger()
		{
		}

		private static ConsoleLogger instance = null;

		public void Log(string logString, string stackTrace, ConsoleLogType logType)
		{
            lock (Logs)
            {
                logs_.Add(new ConsoleLog(logString, stackTrace, logType));
            }
		}


        public void Log(string logString)
        {
            // Plain messages, such as entity names from ent_list, are logged as InternalInfo.
            Log(logString, string.Empty, ConsoleLogType.InternalInfo);
        }


        public void Log(string logString, string stackTrace, UnityEngine.LogType logType)
        {
            // Unity's Log maps to Info and Warning to Warning. Every other Unity type, including
            // Error, Assert and Exception, stays Error.
            ConsoleLogType type = ConsoleLogType.Error;
            switch (logType)
            {
                case UnityEngine.LogType.Log:
                    type = ConsoleLogType.Info;
                    break;
                case UnityEngine.LogType.Warning:
                    type = ConsoleLogType.Warning;
                    break;
            }
            Log(logString, stackTrace, type);
        }


        static public ConsoleLogger Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new ConsoleLogger();
				}
				return instance;
			}
		}

	}
}
