/*
 * Finds the user name that owns a process. For any PID it runs ps aux through bash and parses the
 * output. For the current process it asks NSProcessInfo for userName, and falls back to the ps
 * route with the current PID if those calls throw. The current user is kept in a static field, so
 * later calls return it without another lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalroLio.MacOsApi.CoreFoundation;

namespace GalroLio.MacOsApi
{
    public class ProcessInfo : ObjCBase
    {
        private const string ClsName = "ProcessInfo";

        private static readonly TerminalCommand _terminalCommand = new TerminalCommand("/bin/bash");
        private static string? _currentProcessUser = null;

        /// <summary>
        /// grep matches the number anywhere on a line, and its own command line can match too, so
        /// each line's second column is compared exactly against the PID. Returns null when no line
        /// matches.
        /// </summary>
        public static string? GetProcessUser(int processId)
        {
            // ps aux | grep 3593

            string terminalArgs = $" -c \"ps aux | grep {processId}\"";
            string result = _terminalCommand.Run(terminalArgs, true, true);
            List<string> lines = result.Split("\n").ToList();

            foreach (string line in lines)
            {
                int outputIndex = 0;
                string outputUser = string.Empty;
                string outputPid = string.Empty;

                bool spaceFound = false;
                // Runs of spaces count as a single separator; the first token builds the user
                // name, the second the PID, and scanning stops when a third token begins. Example:
                // "root   3593  0.1 ..." gives user "root" and PID "3593".
                for (int index = 0; index < line.Length; index++)
                {
                    char c = line[index];
                    if (c == ' ')
                    {
                        if (spaceFound)
                        {
                            // Skip consecutive spaces
                            continue;
                        }
                        else
                        {
                            spaceFound = true;
                            outputIndex++;

                            if (outputIndex == 2)
                                break;

                            continue;
                        }
                    }
                    else
                    {
                        if (spaceFound)
                        {
                            spaceFound = false;
                        }
                    }

                    if (outputIndex == 0)
                        outputUser += c;
                    else if (outputIndex == 1)
                        outputPid += c;
                    else
                    {
                        // Do not parse the third and following tokens
                        break;
                    }
                }

                // Exact string equality, so PID 35 does not match a line for PID 3593.
                if (outputPid == processId.ToString())
                    return outputUser;
            }

            return null;
        }

        public static string? GetCurrentProcessUser()
        {
            // Only a non-null result is cached, so a failed lookup is retried on the next call.
            if (_currentProcessUser != null)
                return _currentProcessUser;

            try
            {
                IntPtr clsRef = AppKit.ObjectiveCRt.objc_getClass("NSProcessInfo");
                ObjHelper.CheckReference(clsRef, "NSProcessInfo returned zero");

                IntPtr procInfoPtr = ObjectiveCRt.objc_msgSend_retIntPtr(clsRef, GetSelector("processInfo"));
                ObjHelper.CheckReference(procInfoPtr, "processInfo returned zero");

                IntPtr cfUserPtr = ObjectiveCRt.objc_msgSend_retIntPtr(
                    procInfoPtr, GetSelector("userName"));
                ObjHelper.CheckReference(cfUserPtr, "userName returned zero");

                _currentProcessUser = CFStringHelper.GetStringFromCfString(cfUserPtr);
            }
            catch (Exception ex)
            {
                ExHelper.HandleError($"{ClsName}.GetCurentProcessUser", ex);

                // Falls back to parsing ps output for this process's own ID.
                _currentProcessUser = GetProcessUser(Environment.ProcessId);
            }

            return _currentProcessUser;
        }
    }
}
