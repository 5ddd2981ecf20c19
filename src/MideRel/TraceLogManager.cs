/*
 * Appends timestamped lines to per-category linked lists under one lock, trims the oldest lines
 * once a list passes the size limit, and joins a category's lines into text on request.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace MideRel
{
    /// <summary>
    /// Keeps the latest entries of each category (e.g. "Main") for support reports; older entries
    /// fall off once a category holds the configured size.
    /// </summary>
    public class TraceLogManager
    {
        private const int DEFAULT_SIZE = 500;

        private readonly Dictionary<string, LinkedList<string>> _logs = new Dictionary<string, LinkedList<string>>();
        /// <summary>
        /// Stays at 500 until Initialize sets another value.
        /// </summary>
        private int _maxEntries = DEFAULT_SIZE;
        private bool _echoToConsole;

        /// <summary>
        /// echoToConsole also writes each entry to the engine log (used outside production).
        /// </summary>
        public void Initialize(int maxEntries, bool echoToConsole)
        {
            // Clamped to at least one; lowering the limit trims a category only at that category's
            // next write.
            _maxEntries = Math.Max(1, maxEntries);
            _echoToConsole = echoToConsole;
        }

        public void WriteEntry(string message, string category = TraceLogCategoryNames.Main)
        {
            // Timestamps are UTC with millisecond precision.
            var entry = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1}", DateTime.UtcNow, message);
            lock (_logs)
            {
                var log = GetLog(category);
                log.AddLast(entry);
                while (log.Count > _maxEntries)
                {
                    log.RemoveFirst();
                }
            }
            // The echo happens outside the lock and prints the message without its timestamp.
            if (_echoToConsole)
            {
                Debug.Log("[TraceLog:" + category + "] " + message);
            }
        }

        public void DeleteLog(string category)
        {
            lock (_logs)
            {
                _logs.Remove(category ?? string.Empty);
            }
        }

        public string ExtractLogAsClearText(string category)
        {
            var builder = new StringBuilder();
            lock (_logs)
            {
                // GetLog adds any category it does not know, so extracting an unknown one leaves
                // an empty entry behind and returns an empty string.
                foreach (var entry in GetLog(category))
                {
                    builder.AppendLine(entry);
                }
            }
            return builder.ToString();
        }

        private LinkedList<string> GetLog(string category)
        {
            // Null and the empty name share one key here and in DeleteLog.
            category = category ?? string.Empty;
            LinkedList<string> log;
            if (!_logs.TryGetValue(category, out log))
            {
                log = new LinkedList<string>();
                _logs.Add(category, log);
            }
            return log;
        }
    }
}
