using System;
using System.Collections.Generic;
using System.Linq;
using GalroLio.MacOsApi.IOKit;

namespace GalroLio.MacOsApi
{
    /// <summary>
    /// Tracks IOKit power assertions, reference-counted by type and by reason compared
    /// case-insensitively.
    /// </summary>
    public class PowerManagement
    {
        private const string ClsName = "PowerManagement";

        private readonly object _locker = new object();
        private readonly List<Assertion> _assertions = new List<Assertion>();

        /// <summary>
        /// A matching existing assertion is reused and its count raised. The returned pointer is
        /// the handle for ReleaseAssertion, and zero means creation failed.
        /// </summary>
        public IntPtr CreateAssertion(string type, string reason)
        {
            string procName = $"{ClsName}.CreateAssertion";

            lock (_locker)
            {
                Assertion? assertion = _assertions.FirstOrDefault(item =>
                    item.Type == type && item.Reason.Equals(reason, StringComparison.CurrentCultureIgnoreCase));
                if (assertion != null)
                {
                    assertion.UsagesCount++;
                    return assertion.Id.Ptr;
                }
            }

            IntPtr cfStringTypePtr = IntPtr.Zero;
            IntPtr cfStringReasonPtr = IntPtr.Zero;
            // IOPMAssertionCreateWithName writes the 32-bit assertion ID into this pinned buffer.
            // The buffer's address also serves as the handle returned to callers.
            PinnedPointer assertionIdRefPtr = new PinnedPointer(sizeof(int));

            try
            {
                cfStringTypePtr = CFStringHelper.CreateCfStringAscii(type);
                cfStringReasonPtr = CFStringHelper.CreateCfStringUnicode(reason);

                IO.IOReturn assertionResult = IO.ToIOReturn(IOPMAssertion.IOPMAssertionCreateWithName(
                    cfStringTypePtr, IOPMAssertion.IOPMAssertionLevel.On, cfStringReasonPtr, assertionIdRefPtr.Ptr));
                ObjHelper.CheckCondition(assertionResult == IO.IOReturn.Success,
                    $"IOPMAssertionCreateWithName error {assertionResult}");

                ExHelper.HandleDebug(procName, $"success, {BitConverter.ToInt32(assertionIdRefPtr.Buffer, 0)}");

                lock (_locker)
                {
                    Assertion? existing = _assertions.FirstOrDefault(item =>
                        item.Type == type && item.Reason.Equals(reason, StringComparison.CurrentCultureIgnoreCase));
                    if (existing != null)
                    {
                        existing.UsagesCount++;
                        IOPMAssertion.IOPMAssertionRelease(BitConverter.ToInt32(assertionIdRefPtr.Buffer, 0));
                        assertionIdRefPtr.Dispose();
                        return existing.Id.Ptr;
                    }

                    _assertions.Add(new Assertion()
                    {
                        Id = assertionIdRefPtr,
                        Type = type,
                        Reason = reason,
                        UsagesCount = 1
                    });
                }

                return assertionIdRefPtr.Ptr;
            }
            catch (Exception ex)
            {
                ExHelper.HandleError(procName, ex);
                // On failure the pin is freed and nothing is recorded, so zero is returned.
                assertionIdRefPtr.Dispose();
                return IntPtr.Zero;
            }
            finally
            {
                ObjHelper.Release(cfStringReasonPtr, cfStringTypePtr);
            }
        }

        /// <summary>
        /// Returns true only when the last usage was dropped and the entry removed. Returns false
        /// while other users remain or when the handle is unknown.
        /// </summary>
        public bool ReleaseAssertion(IntPtr assertionId)
        {
            string procName = $"{ClsName}.ReleaseAssertion";

            int id;
            Assertion? assertion;

            lock (_locker)
            {
                assertion = _assertions.FirstOrDefault(item => item.Id.Ptr == assertionId);
                if (assertion != null)
                {
                    assertion.UsagesCount--;
                    if (assertion.UsagesCount > 0)
                        return false;

                    // The ID must be read before Dispose unpins the buffer. The IOKit release call
                    // then happens outside the lock.
                    id = BitConverter.ToInt32(assertion.Id.Buffer, 0);
                    assertion.Id.Dispose();
                    _assertions.Remove(assertion);
                }
                else
                    return false;
            }

            try
            {
                IO.IOReturn assertionResult = IO.ToIOReturn(IOPMAssertion.IOPMAssertionRelease(id));
                ObjHelper.CheckCondition(assertionResult == IO.IOReturn.Success,
                    $"IOPMAssertionRelease error {assertionResult}");

                ExHelper.HandleDebug(procName, "success");
            }
            catch (Exception ex)
            {
                ExHelper.HandleError(procName, ex);
            }

            return true;
        }

        /// <summary>
        /// Schedules a "wake" power event 50 ms from now, for example 12:00:00.000 UTC becomes
        /// 12:00:00.050.
        /// </summary>
        public static void WakeupComputer()
        {
            string procName = $"{ClsName}.WakeupComputer";

            IntPtr timeCfDatePtr = IntPtr.Zero;
            IntPtr wakeCfStrPtr = IntPtr.Zero;

            try
            {
                wakeCfStrPtr = CFStringHelper.CreateCfStringAscii("wake");

                timeCfDatePtr = CFDateHelper.CreateCfDate(DateTime.UtcNow.AddMilliseconds(50));

                IO.IOReturn ret = IO.ToIOReturn(IO.IOPMSchedulePowerEvent(timeCfDatePtr, IntPtr.Zero, wakeCfStrPtr));
                ObjHelper.CheckCondition(ret == IO.IOReturn.Success, $"IOPMSchedulePowerEvent error {ret}");
                return;
            }
            catch (Exception ex)
            {
                ExHelper.HandleError(procName, ex);
                return;
            }
            finally
            {
                ObjHelper.Release(timeCfDatePtr, wakeCfStrPtr);
            }
        }

        private static readonly TerminalCommand _terminalCommand = new TerminalCommand("/bin/bash");

        /// <summary>
        /// Returns true when "Graphics" is missing, which includes output that could not be parsed.
        /// </summary>
        public static bool DisplayIsSleeping()
        {
            // https://discussions.apple.com/thread/7236752

            // pmset -g systemstate | grep Capabilities
            // awake: CPU Graphics Audio Network

            return !GetSystemCapabilities().Contains(capsGraphics);
        }

        public static bool NetworkIsSleeping()
        {
            // https://discussions.apple.com/thread/7236752

            // pmset -g systemstate | grep Capabilities
            // awake: CPU Graphics Audio Network

            return !GetSystemCapabilities().Contains(capsNetwork);
        }

        private const string capsCPU = "CPU";
        private const string capsGraphics = "Graphics";
        private const string capsAudio = "Audio";
        private const string capsNetwork = "Network";

        /// <summary>
        /// Takes the text after the first colon and splits it on spaces, for example "Capabilities:
        /// CPU Graphics Audio Network" gives CPU, Graphics, Audio, Network. Returns an empty list
        /// when there is no colon or nothing after it.
        /// </summary>
        public static List<string> GetSystemCapabilities()
        {
            List<string> capabilities = new List<string>();

            string terminalArgs = "-c \"pmset -g systemstate | grep Capabilities\"";
            string result = _terminalCommand.Run(terminalArgs, true, true);
            int colonIndex = result.IndexOf(":");
            if (colonIndex >= 0 && result.Length > colonIndex + 1)
            {
                result = result.Substring(colonIndex + 1).Trim();
                capabilities = result.Split(' ').ToList();
            }

            return capabilities;
        }

        private class Assertion
        {
            public PinnedPointer Id;
            public string Type;
            public string Reason;
            public int UsagesCount;
        }

    }
}
