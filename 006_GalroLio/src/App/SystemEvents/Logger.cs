/*
 * Static logging front end that tags every message with LogTag and forwards it to a member of the
 * object returned by global::A.c.b(). Each level has a plain and a format variant, and Error and
 * Warn also take an exception. That object is fetched again on every call.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;


namespace App.SystemEvents
{
    static class Logger
    {
        /// <summary>
        /// Every message carries this one fixed tag, so any caller tag has to travel inside the
        /// message text, as ErrorLogger does.
        /// </summary>
        private const string LogTag = "RA_MACOSAPI";

        public static void Error(string d)
        {
            global::A.c.b().A(LogTag, d);
        }

        /// <summary>
        /// The format variants pass d and args on without formatting them here.
        /// </summary>
        public static void ErrorFormat(string d, params object[] args)
        {
            global::A.c.b().A(LogTag, d, args);
        }

        public static void Warn(string d)
        {
            global::A.c.b().a(LogTag, d);
        }

        public static void WarnFormat(string d, params object[] args)
        {
            global::A.c.b().a(LogTag, d, args);
        }

        public static void Info(string d)
        {
            global::A.c.b().B(LogTag, d);
        }

        public static void InfoFormat(string d, params object[] args)
        {
            global::A.c.b().B(LogTag, d, args);
        }

        public static void Debug(string d)
        {
            global::A.c.b().b(LogTag, d);
        }

        public static void DebugFormat(string d, params object[] args)
        {
            global::A.c.b().b(LogTag, d, args);
        }

        public static void Notice(string d)
        {
            global::A.c.b().C(LogTag, d);
        }

        /// <summary>
        /// The overload ErrorLogger.Error uses for exceptions, where d is the caller's tag.
        /// </summary>
        public static void Error(string d, System.Exception e)
        {
            global::A.c.b().A(LogTag, d, e);
        }

        public static void NoticeFormat(string d, params object[] args)
        {
            global::A.c.b().C(LogTag, d, args);
        }

        public static void Trace(string d)
        {
            global::A.c.b().c(LogTag, d);
        }

        public static void Warn(string d, System.Exception e)
        {
            global::A.c.b().a(LogTag, d, e);
        }

        public static void TraceFormat(string d, params object[] args)
        {
            global::A.c.b().c(LogTag, d, args);
        }
    }
}
