/*
 * Keeps one shared log of LogItem entries in a list, built by the static constructor and reached
 * through Instance. Info, Warning and Error each wrap a message with its level, and only the last
 * two carry a location. Clear empties the list.
 */
using System.Collections.Generic;
using TriangleNet.Geometry;
using TriangleNet.Logging;

namespace TriangleNet
{
    public sealed class Log : ILog<LogItem>
    {
        #region Singleton

        private static readonly Log instance;

        public static bool Verbose { get; set; }

        static Log()
        {
            instance = new Log();
        }

        #endregion

        private List<LogItem> log = new List<LogItem>();

        private LogLevel level;

        /// <summary>
        /// A private constructor leaves the static instance as the only Log.
        /// </summary>
        private Log()
        {
        }

        public static ILog<LogItem> Instance
        {
            get { return instance; }
        }

        public void Add(LogItem item)
        {
            log.Add(item);
        }

        public void Clear()
        {
            log.Clear();
        }

        public void Info(string message)
        {
            log.Add(new LogItem(LogLevel.Info, message));
        }

        public void Warning(string message, string location)
        {
            log.Add(new LogItem(LogLevel.Warning, message, location));
        }

        public void Error(string message, string location)
        {
            log.Add(new LogItem(LogLevel.Error, message, location));
        }

        /// <summary>
        /// Gets the list of log items.
        /// </summary>
        public IList<LogItem> Data
        {
            // Returns the live list, not a copy, so entries added later show up in it and callers
            // can change it.
            get { return log; }
        }

        public LogLevel Level
        {
            get { return level; }
        }
    }
}
