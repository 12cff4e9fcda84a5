/*
 * Keeps one logger for the whole process. Each call is turned into a timestamped LogMessage and
 * passed to every registered LogMessageHandler, in the order the handlers were added. Messages
 * below MinimumLoggingLevel are dropped before any LogMessage is built. The minimum starts at
 * Fatal, so only Fatal messages get through until a caller lowers it. The two static parsers turn
 * configured numbers or names into levels.
 */
using System;
using System.Collections.Generic;
using OfflineProcessingUtilityProfilesControl;

namespace ResultProcessingToolData
{
    /// <summary>
    /// Log compares these values numerically, so the order matters. Off is the highest value and
    /// has no logging method, so setting it as the minimum suppresses every message.
    /// </summary>
    public enum LoggingLevel
    {
        Trace,
        Debug,
        Info,
        Warn,
        Error,
        Fatal,
        Off
    }

    /// <summary>
    /// One logged message: a LOG_* symbol of the string file and its arguments, translated when shown.
    /// </summary>
    public class LogMessage
    {
        internal LogMessage(LoggingLevel level, string symbol, object[] arguments)
        {
            Time = DateTime.Now;
            Level = level;
            Symbol = symbol;
            Arguments = arguments;
        }

        public DateTime Time { get; private set; }

        public LoggingLevel Level { get; private set; }

        public string Symbol { get; private set; }

        public object[] Arguments { get; private set; }
    }

    /// <summary>
    /// The utility's log: passes each message at or above the minimum level to the handlers.
    /// </summary>
    public class Logger
    {
        /// <summary>
        /// Built when the type is first used; every caller shares this instance and its handler
        /// list.
        /// </summary>
        private static readonly Logger sInstance = new Logger();

        private readonly List<LogMessageHandler> mHandlers = new List<LogMessageHandler>();

        private Logger()
        {
            MinimumLoggingLevel = LoggingLevel.Fatal;
        }

        public LoggingLevel MinimumLoggingLevel { get; set; }

        public static Logger GetInstance()
        {
            return sInstance;
        }

        public static LoggingLevel LoggingLevelFromInt(int level)
        {
            // Only 0 to 6 pass this check, so a value such as 7 or -1 throws instead of being cast
            // to an unnamed level.
            if (!Enum.IsDefined(typeof(LoggingLevel), level))
            {
                throw new ArgumentOutOfRangeException("level", level, "Unknown logging level.");
            }
            return (LoggingLevel)level;
        }

        public static LoggingLevel LoggingLevelFromString(string level)
        {
            LoggingLevel result;
            // TryParse ignores case, so "warn" gives Warn. It also accepts numeric text: "9"
            // parses to an undefined value and is rejected here, while "3" still gives Warn.
            if (!Enum.TryParse(level, true, out result) || !Enum.IsDefined(typeof(LoggingLevel), result))
            {
                throw new ArgumentException("Unknown logging level '" + level + "'.", "level");
            }
            return result;
        }

        public void AddHandler(LogMessageHandler handler)
        {
            lock (mHandlers)
            {
                mHandlers.Add(handler);
            }
        }

        public void Debug(string symbol, params object[] args)
        {
            Log(LoggingLevel.Debug, symbol, args);
        }

        public void Info(string symbol, params object[] args)
        {
            Log(LoggingLevel.Info, symbol, args);
        }

        public void Warn(string symbol, params object[] args)
        {
            Log(LoggingLevel.Warn, symbol, args);
        }

        public void Error(string symbol, params object[] args)
        {
            Log(LoggingLevel.Error, symbol, args);
        }

        public void Fatal(string symbol, params object[] args)
        {
            Log(LoggingLevel.Fatal, symbol, args);
        }

        private void Log(LoggingLevel level, string symbol, object[] args)
        {
            // For example, with the minimum at Warn, Info (2) is less than Warn (3) and returns
            // here, while Error (4) goes on.
            if (level < MinimumLoggingLevel)
            {
                return;
            }
            var message = new LogMessage(level, symbol, args);
            // This is the same lock that AddHandler takes, so handlers run one at a time on the
            // logging thread. There is no catch here, so an exception from a handler stops
            // delivery to the rest and reaches the caller of Debug, Info and the other methods.
            lock (mHandlers)
            {
                foreach (var handler in mHandlers)
                {
                    handler.HandleMessage(message);
                }
            }
        }
    }
}
