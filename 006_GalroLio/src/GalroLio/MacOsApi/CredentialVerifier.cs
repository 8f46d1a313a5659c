using System;
using GalroLio.MacOsApi.CoreFoundation;

namespace GalroLio.MacOsApi
{
    /// <summary>
    /// Checks a local user name and password against the directory service. Returns false when the
    /// user is not found, when verification fails, or when any native step throws. The password is
    /// never logged.
    /// </summary>
    public class CredentialVerifier : ObjCBase
    {
        private const string Tag = "SystemLogin";

        public static bool CheckCredentials(string userName, string password)
        {
            string nf = $"{Tag}.CheckCredentials";
            bool result = false;

            IntPtr recordTypeRef = IntPtr.Zero;
            IntPtr userNameRef = IntPtr.Zero;
            IntPtr passwordRef = IntPtr.Zero;
            try
            {
                IntPtr odSession = AppKit.ObjectiveCRt.objc_getClass("ODSession");
                ObjHelper.CheckReference(odSession, "ODSession returned zero");

                var defaultSession = ObjectiveCRt.objc_msgSend_retIntPtr(odSession, GetSelector("defaultSession"));
                ObjHelper.CheckReference(defaultSession, "defaultSession returned zero");

                var node = AppKit.ObjectiveCRt.objc_getClass("ODNode");
                ObjHelper.CheckReference(node, "ODNode returned zero");

                var nodeWithSession = ObjectiveCRt.objc_msgSend_retIntPtr_IntPtr_UInt32_outIntPtr(node, GetSelector("nodeWithSession:type:error:"), defaultSession, (uint)OpenDirectory.ODNodeType.Authentication, out nint errorRef);
                ObjHelper.CheckReference(nodeWithSession, "nodeWithSession returned zero");

                // All three native strings are released in the finally block, including on the
                // early-failure paths, so each one must start at zero.
                recordTypeRef = CFStringHelper.CreateCfStringAscii("dsRecTypeStandard:Users");
                userNameRef = CFStringHelper.CreateCfStringUnicode(userName);
                passwordRef = CFStringHelper.CreateCfStringUnicode(password);

                var record = ObjectiveCRt.objc_msgSend_retIntPtr_IntPtr_IntPtr_IntPtr_outIntPtr(nodeWithSession, GetSelector("recordWithRecordType:name:attributes:error:"),
                    recordTypeRef, userNameRef, IntPtr.Zero, out errorRef);
                // A missing record is not an error: the method logs it and returns false without
                // trying the password.
                if (record == IntPtr.Zero)
                {
                    // user not exists
                    Logger.Info(nf + ": user name not found");
                }
                else
                {
                    // check credentials
                    result = ObjectiveCRt.objc_msgSend_retBool_IntPtr_outIntPtr(record, GetSelector("verifyPassword:error:"), passwordRef, out errorRef);
                    // An error from verifyPassword is only logged. The result still holds whatever
                    // the call returned.
                    if (errorRef != IntPtr.Zero)
                    {
                        ExHelper.HandleWarning(nf, $"verifyPassword failed, errorRef is not zero");
                    }

                    Logger.Info(nf + $": verifyPassword {result}");
                }
            }
            catch (Exception ex)
            {
                ExHelper.HandleError(nf, ex);
            }
            finally
            {
                ObjHelper.Release([recordTypeRef, userNameRef, passwordRef]);
            }

            return result;
        }
    }
}
