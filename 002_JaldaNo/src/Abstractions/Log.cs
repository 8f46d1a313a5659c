/*
 * Forwards every log level to the shared LogManager instance under the fixed tag "RA_SERVICE", so
 * every caller of this class writes under that one tag. Each level has a plain-message overload
 * and a params-argument overload. Trace and Debug also have an overload that takes an Exception.
 * For Info, Notice, Warning and Error, an exception passed as the second argument falls into the
 * params array instead.
 */
using System;
using A;

namespace Abstractions
{
    internal static class Log
    {
        private const string LogTag = "RA_SERVICE";

        public static void Trace(string message)
        {
            LogManager.Instance.Trace(LogTag, message);
        }

        public static void Trace(string message, params object[] args)
        {
            LogManager.Instance.Trace(LogTag, message, args);
        }

        public static void Debug(string message)
        {
            LogManager.Instance.Debug(LogTag, message);
        }

        public static void Debug(string message, params object[] args)
        {
            LogManager.Instance.Debug(LogTag, message, args);
        }

        public static void Info(string message)
        {
            LogManager.Instance.Info(LogTag, message);
        }

        public static void Info(string message, params object[] args)
        {
            LogManager.Instance.Info(LogTag, message, args);
        }

        public static void Notice(string message)
        {
            LogManager.Instance.Notice(LogTag, message);
        }

        public static void Notice(string message, params object[] args)
        {
            LogManager.Instance.Notice(LogTag, message, args);
        }

        public static void Warning(string message)
        {
            LogManager.Instance.Warning(LogTag, message);
        }

        /// <summary>
        /// A call such as Trace(text, e) binds here rather than to the params overload. C# prefers
        /// an overload that applies without expanding the params array.
        /// </summary>
        public static void Trace(string message, Exception e)
        {
            LogManager.Instance.Trace(LogTag, message, e);
        }

        public static void Warning(string message, params object[] args)
        {
            LogManager.Instance.Warning(LogTag, message, args);
        }

        public static void Error(string message)
        {
            LogManager.Instance.Error(LogTag, message);
        }

        public static void Debug(string message, Exception e)
        {
            LogManager.Instance.Debug(LogTag, message, e);
        }

        public static void Error(string message, params object[] args)
        {
            LogManager.Instance.Error(LogTag, message, args);
        }
    }
}
