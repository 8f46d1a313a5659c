using System;

using App.Interop;
using App.SystemEvents;

namespace CoreFoundation
{
    /// <summary>
    /// Checks a local user name and password against the directory service. Returns false when the
    /// user is not found, when verification fails, or when any native step throws. The password is
    /// never logged.
    /// </summary>
    public class CredentialVerifier : CfConstantResolver
    {
        private const string Tag = "SystemLogin";

        public static bool CheckCredentials(string userName, string password)
        {
            string nf = $"{Tag}.CheckCredentials";
            bool result = false;

            IntPtr ptr1 = IntPtr.Zero;
            IntPtr ptr2 = IntPtr.Zero;
            IntPtr ptr3 = IntPtr.Zero;
            try
            {
                IntPtr odSession = ObjcRuntime.objc_getClass("ODSession");
                NativeGuard.AssertValid(odSession, "ODSession returned zero");

                var defaultSession = MsgSend.objc_msgSend4(odSession, CfConstantResolver.ResolveCfConstant("defaultSession"));
                NativeGuard.AssertValid(defaultSession, "defaultSession returned zero");

                var node = ObjcRuntime.objc_getClass("ODNode");
                NativeGuard.AssertValid(node, "ODNode returned zero");

                var nodeWithSession = MsgSend.objc_msgSend(node, CfConstantResolver.ResolveCfConstant("nodeWithSession:type:error:"), defaultSession, 8705u, out nint errorRef);
                NativeGuard.AssertValid(nodeWithSession, "nodeWithSession returned zero");

                // All three native strings are released in the finally block, including on the
                // early-failure paths, so each one must start at zero.
                ptr1 = NativeStrings.CreateCFString("dsRecTypeStandard:Users");
                ptr2 = NativeStrings.CreateNSString(userName); // username
                ptr3 = NativeStrings.CreateNSString(password); // password

                var record = MsgSend.objc_msgSend(nodeWithSession, CfConstantResolver.ResolveCfConstant("recordWithRecordType:name:attributes:error:"),
                    ptr1, ptr2, IntPtr.Zero, out errorRef);
                // A missing record is not an error: the method logs it and returns false without
                // trying the password.
                if (record == IntPtr.Zero)
                {
                    // user not exists
                    ErrorLogger.Info(nf, "user name not found");
                }
                else
                {
                    // check credentials
                    result = MsgSend.objc_msgSend2(record, CfConstantResolver.ResolveCfConstant("verifyPassword:error:"), ptr3, out errorRef);
                    // An error from verifyPassword is only logged. The result still holds whatever
                    // the call returned.
                    if (errorRef != IntPtr.Zero)
                    {
                        ErrorLogger.Warning(nf, $"verifyPassword failed, errorRef is not zero");
                    }

                    ErrorLogger.Info(nf, $"verifyPassword {result}");
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.Error(nf, ex);
            }
            finally
            {
                NativeGuard.ReleaseAll([ptr1, ptr2, ptr3]);
            }

            return result;
        }
    }
}
