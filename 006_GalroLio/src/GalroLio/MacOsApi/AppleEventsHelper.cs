/*
 * Sends a parameterless Apple event to the system process, used here to put the Mac to sleep or to
 * log out the current user. Sleep and LogOutUser each pass a four-character event code to
 * SendAppleEventToSystemProcess. That method builds a target descriptor from a process serial
 * number, creates the event, sends it, and then disposes everything in reverse order. The native
 * descriptors live inside pinned managed buffers, so each buffer is freed only after the
 * descriptor stored in it has been disposed. Exceptions pass up to the public methods, which log
 * them and return false.
 */
using System;
using System.Runtime.InteropServices;
using GalroLio.MacOsApi.CoreServices;
using static GalroLio.MacOsApi.CoreServices.AppleEvents;

namespace GalroLio.MacOsApi
{
    public class AppleEventsHelper
    {
        private const string ClsName = "AppleEventsHelper";

        /// <summary>
        /// Puts the Mac into sleep mode.
        /// </summary>
        public static bool Sleep()
        {
            var clsName = $"{ClsName}.Sleep";
            try
            {
                // Get the Apple event ID for sleep
                const string sleepEventId = "slep";

                // Create an Apple event and send it to the system
                // process to put the computer into sleep mode
                return SendAppleEventToSystemProcess(sleepEventId);
            }
            catch (Exception ex)
            {
                ExHelper.HandleError(clsName, ex);
            }

            return false;
        }

        /// <summary>
        /// Follows the same pattern as Sleep but sends the event code rlgo; it returns true only
        /// when the send path finishes without an exception.
        /// </summary>
        public static bool LogOutUser()
        {
            var clsName = $"{ClsName}.LogOutUser";
            try
            {
                var eventId = "rlgo";
                return SendAppleEventToSystemProcess(eventId);
            }
            catch (Exception ex)
            {
                ExHelper.HandleError(clsName, ex);
            }

            return false;
        }

        private static bool SendAppleEventToSystemProcess(string eventId)
        {
            // Each buffer starts as null, so the null-conditional Dispose calls in finally free
            // only the buffers that were actually allocated.
            PinnedPointer ppPSN = null;
            PinnedPointer ppTargetDesc = null;
            PinnedPointer ppAppleEvent = null;
            PinnedPointer ppReply = null;

            // Each flag is set only after its step's status check has passed, so finally calls
            // AEDisposeDesc only on descriptors that were filled in.
            bool isCreateDescOk = false;
            bool isCreateAppleEventOk = false;
            var isSendOk = false;

            var tag = $"{ClsName}.SendAppleEventToSystemProcess";

            int status;

            try
            {
                // kSystemProcess
                var psn = new ProcessSerialNumber { LowInt = 1 };

                // The serial number is copied into a pinned buffer, and that buffer's length is
                // then passed to AECreateDesc as the data size.
                ppPSN = new PinnedPointer(Marshal.SizeOf(psn));
                Marshal.StructureToPtr(psn, ppPSN.Ptr, false);

                // Reserves 256 bytes to receive the descriptor written by AECreateDesc; the event
                // and reply buffers below use the same size.
                ppTargetDesc = new PinnedPointer(256);

                status = AppleEvents.AECreateDesc(
                    FourCharCode.IntFromString("psn "),
                    ppPSN.Ptr,
                    ppPSN.Buffer.Length,
                    ppTargetDesc.Ptr);
                ObjHelper.CheckCondition(status == 0, "AECreateDesc error " + status);
                ExHelper.HandleDebug(tag, "Target descriptor created");
                isCreateDescOk = true;

                ppAppleEvent = new PinnedPointer(256);

                // eventId is converted to a code with the same FourCharCode.IntFromString routine
                // as the event class.
                var evTagCode = FourCharCode.IntFromString("aevt");
                var evIdCode = FourCharCode.IntFromString(eventId);

                status = AppleEvents.AECreateAppleEvent(
                    evTagCode,
                    evIdCode,
                    ppTargetDesc.Ptr,
                    -1, // kAutoGenerateReturnID
                    0, // kAnyTransactionID
                    ppAppleEvent.Ptr);
                ObjHelper.CheckCondition(status == 0, "AECreateAppleEvent error " + status);
                ExHelper.HandleDebug(tag, "Apple event created");
                isCreateAppleEventOk = true;

                ppReply = new PinnedPointer(256);
                status = AppleEvents.AESendMessage(
                    ppAppleEvent.Ptr,
                    ppReply.Ptr,
                    AESendMode.Zero,
                    -1L); // kAEDefaultTimeout
                ObjHelper.CheckCondition(status == 0, "AESendMessage error " + status);
                ExHelper.HandleDebug(tag, "Apple event sent");
                isSendOk = true;
            }
            finally
            {
                // Cleanup runs in reverse order of creation and only logs disposal errors, so one
                // failed AEDisposeDesc does not skip the remaining ones.
                if (isSendOk)
                {
                    status = AppleEvents.AEDisposeDesc(ppReply.Ptr);
                    if (status != 0)
                    {
                        ExHelper.HandleDebug(tag, "AEDisposeDesc(reply) error " + status);
                    }
                }

                if (isCreateAppleEventOk)
                {
                    status = AppleEvents.AEDisposeDesc(ppAppleEvent.Ptr);
                    if (status != 0)
                    {
                        ExHelper.HandleDebug(tag, "AEDisposeDesc(event) error " + status);
                    }
                }

                if (isCreateDescOk)
                {
                    status = AppleEvents.AEDisposeDesc(ppTargetDesc.Ptr);
                    if (status != 0)
                    {
                        ExHelper.HandleDebug(tag, "AEDisposeDesc(descriptor) error " + status);
                    }
                }

                // The pinned buffers are freed only after the AEDisposeDesc calls above, because
                // those calls read the descriptors stored in them.
                ppReply?.Dispose();
                ppAppleEvent?.Dispose();
                ppTargetDesc?.Dispose();
                ppPSN?.Dispose();
            }

            // This line is reached only when the try block finishes without throwing.
            return true;
        }
    }
}
