/*
 * Asks the system process to act by building and sending an Apple event. Sleep and LogOut each
 * pass a four-character event code to SendAppleEventToSystemProcess and turn any exception into a
 * logged false. The sender creates a target descriptor, then the event addressed to it, then sends
 * it, and disposes those native objects in reverse order, each only if its creation step
 * succeeded.
 */
using System;
using System.Runtime.InteropServices;
using App.Interop;


namespace App.SystemEvents
{
    public class SystemEvents2
    {
        private const string ClassName = "AppleEventsHelper";

        /// <summary>
        /// Sends a message to the system event manager telling it to put the Mac to sleep.
        /// </summary>
        /// <returns>True on success, else false and an exception is logged.</returns>
        public static bool Sleep()
        {
            string tag = "AppleEventsHelper.Sleep";

            try
            {
                return SendAppleEventToSystemProcess("slep");
            }
            catch (System.Exception e)
            {
                ErrorLogger.Error(tag, e);
            }

            return false;
        }

        /// <summary>
        /// Sends a message to the system telling it to log out the current user.
        /// </summary>
        /// <returns>True on success, else false and an exception is logged.</returns>
        public static bool LogOut()
        {
            string tag = "AppleEventsHelper.LogOutUser";
            
            try
            {
                return SendAppleEventToSystemProcess("rlgo");
            }
            catch (System.Exception e)
            {
                ErrorLogger.Error(tag, e);
            }

            return false;
        }

        /// <summary>
        /// Never returns false: a failed NativeGuard.Require check leaves through the finally
        /// block, and only a run in which every step passes reaches the final return.
        /// </summary>
        private static bool SendAppleEventToSystemProcess(string event_id)
        {
            string tag = "AppleEventsHelper.SendAppleEventToSystemProcess";
            
            NativeBuffer targetDescriptor = null;
            NativeBuffer sleepEvent = null;
            NativeBuffer reply = null;
            NativeBuffer continuationPtr = null;
            // Each flag is set right after its creation step succeeds, so the finally block
            // disposes exactly the native objects that exist.
            var targetDescCreated = false;
            var appleEventCreated = false;
            var replyRetreived = false;

            int errorCode;

            try
            {
                // The identifier struct is copied into native memory so its address and size can
                // be passed to descriptor creation; UB is set to 1 and the other fields keep their
                // defaults.
                AppleEventNative.AppleEventAttributes processIdentifier = new AppleEventNative.AppleEventAttributes();
                processIdentifier.UB = 1;
                targetDescriptor = new NativeBuffer(Marshal.SizeOf(processIdentifier));
                Marshal.StructureToPtr(processIdentifier, targetDescriptor.pk, false);
                // Fixed 256-byte buffers hold each step's result: the descriptor goes in
                // sleepEvent, the event in reply and the reply in continuationPtr.
                sleepEvent = new NativeBuffer(256);
                errorCode = AppleEventNative.A(FourCharCode.ParseFourCharCode("psn "), targetDescriptor.pk, targetDescriptor.pj.Length, sleepEvent.pk);
                NativeGuard.Require((errorCode == 0), $"AECreateDesc error {errorCode}");
                ErrorLogger.Debug(tag, "Target descriptor created");
                targetDescCreated = true;

                reply = new NativeBuffer(256);
                // The event is created against the descriptor held in sleepEvent, with its event
                // code parsed from event_id.
                errorCode = AppleEventNative.A(FourCharCode.ParseFourCharCode("aevt"), FourCharCode.ParseFourCharCode(event_id), sleepEvent.pk, -1, 0, reply.pk);
                NativeGuard.Require((errorCode == 0), $"AECreateAppleEvent error {errorCode}");
                ErrorLogger.Debug(tag, "Apple event created");
                appleEventCreated = true;
                
                continuationPtr = new NativeBuffer(256);
                errorCode = AppleEventNative.A(reply.pk, continuationPtr.pk, AppleEventNative.AppleEventSendMode.Ub, -1);
                NativeGuard.Require((errorCode == 0), $"AESendMessage error {errorCode}");
                ErrorLogger.Debug(tag, "Apple event sent");
                replyRetreived = true;
            }
            finally
            {
                // Disposal runs in the order reply, event, descriptor, the reverse of creation.
                // Disposal errors are only logged, so they never replace an exception already in
                // flight.
                if (replyRetreived)
                {
                    errorCode = AppleEventNative.A(continuationPtr.pk);

                    if (errorCode != 0)
                    {
                        ErrorLogger.Debug(tag, $"AEDisposeDesc(reply) error {errorCode}");
                    }
                }

                if (appleEventCreated)
                {
                    errorCode = AppleEventNative.A(reply.pk);

                    if (errorCode != 0)
                    {
                        ErrorLogger.Debug(tag, $"AEDisposeDesc(event) error {errorCode}");
                    }
                }

                if (targetDescCreated)
                {
                    errorCode = AppleEventNative.A(sleepEvent.pk);

                    if (errorCode != 0)
                    {
                        ErrorLogger.Debug(tag, $"AEDisposeDesc(descriptor) error {errorCode}");
                    }
                }
                
                // Managed buffers are freed only after the native descriptors stored in them have
                // been disposed.
                continuationPtr?.Dispose();
                reply?.Dispose();
                sleepEvent?.Dispose();
                targetDescriptor?.Dispose();
            }
            
            return true;
        }
    }
}
