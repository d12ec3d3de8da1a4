/*
 * Appends lines to a text file, sharing one instance per path string. GetLogger caches instances
 * in a static dictionary under a lock; each write then takes that instance's own lock, creates the
 * folder if needed and appends the text.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace ELNERA.BaseUnity
{
    /// <summary>
    /// Appends time-stamped lines to a log file; one logger per file.
    /// </summary>
    public class Logger
    {
        /// <summary>
        /// Keys are compared as exact strings, so two spellings of one file give two loggers with
        /// separate locks.
        /// </summary>
        private static readonly Dictionary<string, Logger> Loggers = new Dictionary<string, Logger>();

        private readonly string _path;
        private readonly object _lock = new object();

        private Logger(string path)
        {
            _path = path;
        }

        public static Logger GetLogger(string path)
        {
            lock (Loggers)
            {
                if (!Loggers.TryGetValue(path, out var logger))
                {
                    Loggers[path] = logger = new Logger(path);
                }

                return logger;
            }
        }

        public void LogLine(string text)
        {
            Append($"[{DateTime.Now:yyyy-MM-dd HH:mm:ss}] {text}{Environment.NewLine}");
        }

        public void LogEmptyLine()
        {
            Append(Environment.NewLine);
        }

        private void Append(string text)
        {
            lock (_lock)
            {
                // For a bare file name this is empty, so no folder is created and the file is
                // written relative to the working directory.
                var directory = Path.GetDirectoryName(_path);
                if (!string.IsNullOrEmpty(directory))
                {
                    Directory.CreateDirectory(directory);
                }

                File.AppendAllText(_path, text);
            }
        }
    }
}
