using System;

using CoreFoundation;

namespace App.Interop
{
    public class SystemPrivileges
    {
        private const string Tag = "RequestPrivileges";

        #region UID

        public static bool HasAdminRights()
        {
            return AdminRightsCheck.IsAdmin();
        }

        #endregion

        #region Authorization

        /// <summary>
        /// True only when an authorization reference can be created. Any exception counts as false.
        /// </summary>
        public static bool CanAuthorize()
        {
            IntPtr acRef = IntPtr.Zero;
            try
            {
                // allocate object in memory
                acRef = AuthorizationNative.AuthorizationCreate(DisplayNative.GetBounds(DisplayNative.MainDisplayId()), AuthRightsSet.Empty, 0u, Options.None);
                return acRef != IntPtr.Zero;
            }
            catch
            {
                return false;
            }
            finally
            {
                // Frees the reference only if one was created, so a failed create leaks nothing
                // and does not free zero.
                if (acRef != IntPtr.Zero)
                {
                    AuthorizationNative.AuthorizationFree(acRef);   // deallocate
                }
            }
        }

        /// <summary>
        /// This method always returns false, whatever the native calls do.
        /// </summary>
        public static bool RunPrivilegedTool()
        {
            IntPtr rightsRef = AuthorizationExecutor.Create(IntPtr.Zero);
            Point position = AuthorizationExecutor.GetPosition(rightsRef);
            // The first reference is needed only to read the position, and it is released before
            // the second call.
            NativeGuard.ReleaseIfValid(rightsRef);

            rightsRef = AuthorizationExecutor.Execute(IntPtr.Zero, AuthorizationCommands.RunTool, position, Phase.Idle);
            AuthorizationExecutor.SetTag(AuthorizationTags.Privileged, rightsRef);
            NativeGuard.ReleaseIfValid(rightsRef);

            return false;
        }

        #endregion

        #region Accessibility request

        [System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "UnusedMember.Global")]
        public static bool IsAccessibilityEnabled()
        {
            return AccessibilityApi.AXIsProcessTrusted();
        }

        #endregion
    }
}
