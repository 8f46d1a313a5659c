/*
 * Lists mounted, non-hidden volumes to the console when a DrivesInfo is constructed. The
 * constructor walks the Objective-C chain from the NSFileManager class to its defaultManager and
 * then to the array of volume URLs. It checks each step for a null reference before the next
 * message is sent. It prints the volume count, then the absolute string and path of each URL.
 */
#region

using System;
using GalroLio.MacOsApi.AppKit;
using GalroLio.MacOsApi.CoreFoundation;

#endregion

namespace GalroLio.MacOsApi;

public class DrivesInfo : ObjCBase
{
    #region Public methods

    public DrivesInfo()
    {
        var fileManagerCls = AppKit.ObjectiveCRt.objc_getClass("NSFileManager");
        ObjHelper.CheckReference(fileManagerCls, "NSFileManager returned zero");

        var fileManager = CoreFoundation.ObjectiveCRt.objc_msgSend_retIntPtr(fileManagerCls, GetSelector("defaultManager"));
        ObjHelper.CheckReference(fileManager, "defaultManager returned zero");

        // Keys are passed as nil, so no resource values are prefetched. The options skip hidden
        // volumes and ask for file reference URLs.
        var mountedVolumes = CoreFoundation.ObjectiveCRt.objc_msgSend_retIntPtr_IntPtr_UInt64(fileManager,
            GetSelector("mountedVolumeURLsIncludingResourceValuesForKeys:options:"), IntPtr.Zero,
            (ulong)(NSVolumeEnumerationOptions.SkipHiddenVolumes | NSVolumeEnumerationOptions.ProduceFileReferenceURLs));
        ObjHelper.CheckReference(mountedVolumes, "mountedVolumeURLs returned zero");

        // The returned NSArray is read through CFArray functions, which accept it as a toll-free
        // bridged CFArrayRef.
        var cnt = CFArray.CFArrayGetCount(mountedVolumes);

        Console.WriteLine($"Drives count: {cnt}");

        for (var i = 0; i < cnt; i++)
        {
            var URL = CFArray.CFArrayGetValueAtIndex(mountedVolumes, i);
            // A null entry is skipped silently, so fewer than cnt URLs may be printed.
            if (URL != IntPtr.Zero)
            {
                var urlAbsoluteStr = CoreFoundation.ObjectiveCRt.objc_msgSend_retIntPtr(URL, GetSelector("absoluteString"));
                if (urlAbsoluteStr != IntPtr.Zero)
                {
                    Console.WriteLine(CFStringHelper.GetStringFromCfString(urlAbsoluteStr));
                }
                else
                {
                    Console.WriteLine("absoluteString not found");
                }

                // A missing absoluteString does not stop the path lookup; each property reports
                // its own absence.
                var url_Path = CoreFoundation.ObjectiveCRt.objc_msgSend_retIntPtr(URL, GetSelector("path"));
                if (url_Path != IntPtr.Zero)
                {
                    Console.WriteLine(CFStringHelper.GetStringFromCfString(url_Path));
                }
                else
                {
                    Console.WriteLine("path not found");
                }
            }
        }
    }

    #endregion
}
