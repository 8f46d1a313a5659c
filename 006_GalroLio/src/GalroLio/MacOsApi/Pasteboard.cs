using System;
using System.Collections.Generic;
using System.Threading;
using GalroLio.MacOsApi.CoreFoundation;

namespace GalroLio.MacOsApi
{
    /// <summary>
    /// Wraps the general NSPasteboard through the Objective-C runtime. If construction fails, the
    /// pasteboard pointer stays zero and every public member returns early with null, false or
    /// nothing.
    /// </summary>
    public class Pasteboard : ObjCBase
    {
        private const string ClsName = "Pasteboard";

        private static Pasteboard _instance;

        public static Pasteboard Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new Pasteboard();
                }

                return _instance;
            }
        }

        private readonly IntPtr _generalPasteboard;

        /// <summary>
        /// Errors are handled here rather than thrown, so Instance always yields an object. A
        /// failed lookup leaves _generalPasteboard at zero, and the early-return checks rely on
        /// that.
        /// </summary>
        private Pasteboard()
        {
            try
            {
                IntPtr clsRef = AppKit.ObjectiveCRt.objc_getClass("NSPasteboard");
                ObjHelper.CheckReference(clsRef, "NSPasteboard returned zero");

                _generalPasteboard = ObjectiveCRt.objc_msgSend_retIntPtr(
                    clsRef, GetSelector("generalPasteboard"));
                ObjHelper.CheckReference(_generalPasteboard, "generalPasteboard returned zero");
                return;
            }
            catch (Exception ex)
            {
                ExHelper.HandleError($"{ClsName}.Ctor", ex);
                return;
            }
        }

        public void Clear()
        {
            if (_generalPasteboard == IntPtr.Zero)
                return;

            try
            {
                ObjectiveCRt.objc_msgSend_retInt(_generalPasteboard, GetSelector("clearContents"));
            }
            catch (Exception ex)
            {
                ExHelper.HandleError($"{ClsName}.Clear", ex);
            }
        }

        /// <summary>
        /// The CFString is created and owned here. It is released in finally whether or not
        /// writeObjects: succeeded. SetObject's success flag is not passed back to the caller.
        /// </summary>
        public void SetString(string source)
        {
            if (_generalPasteboard == IntPtr.Zero)
                return;

            IntPtr cfStringPtr = IntPtr.Zero;

            try
            {
                cfStringPtr = CFStringHelper.CreateCfStringUnicode(source);

                SetObject(cfStringPtr);
                return;
            }
            catch (Exception ex)
            {
                ExHelper.HandleError($"{ClsName}.SetString", ex);
                return;
            }
            finally
            {
                ObjHelper.Release(cfStringPtr);
            }
        }

        /// <summary>
        /// Writes an NSURL built from a file system path. Only the CFString is released here,
        /// because the NSURL comes from a class factory method and this code does not own it.
        /// </summary>
        public void SetFileUrl(string source)
        {
            if (_generalPasteboard == IntPtr.Zero)
                return;

            IntPtr cfStringPtr = IntPtr.Zero;
            IntPtr objPtr = IntPtr.Zero;

            try
            {
                cfStringPtr = CFStringHelper.CreateCfStringUnicode(source);

                IntPtr clsRef = AppKit.ObjectiveCRt.objc_getClass("NSURL");
                ObjHelper.CheckReference(clsRef, "NSURL returned zero");

                objPtr = ObjectiveCRt.objc_msgSend_retIntPtr_IntPtr(
                   clsRef, GetSelector("fileURLWithPath:"), cfStringPtr);
                ObjHelper.CheckReference(objPtr, "fileURLWithPath returned zero");

                SetObject(objPtr);
                return;
            }
            catch (Exception ex)
            {
                ExHelper.HandleError($"{ClsName}.SetFileUrl", ex);
                return;
            }
            finally
            {
                ObjHelper.Release(cfStringPtr);
            }
        }

        /// <summary>
        /// writeObjects: takes an array, so the single object is wrapped in a one-element CFArray.
        /// The array is always released, and exceptions go to the caller's handler.
        /// </summary>
        private bool SetObject(IntPtr sourcePtr)
        {
            IntPtr[] cValues = { sourcePtr };
            IntPtr cfArrayPtr = IntPtr.Zero;

            try
            {
                cfArrayPtr = CFArrayHelper.Create(cValues);
                ObjHelper.CheckReference(cfArrayPtr, "CreateCFArray returned zero");

                return ObjectiveCRt.objc_msgSend_retBool_IntPtr(
                    _generalPasteboard, GetSelector("writeObjects:"), cfArrayPtr);
            }
            finally
            {
                ObjHelper.Release(cfArrayPtr);
            }
        }

        /// <summary>
        /// Only the first pasteboard item is inspected. Returns null when the pasteboard is
        /// unavailable or empty, and an empty list when the item has no types.
        /// </summary>
        public List<string> GetTypes()
        {
            if (_generalPasteboard == IntPtr.Zero)
                return null;

            return GetTypes(GetFirstItemPtr());
        }

        /// <summary>
        /// Empty or unreadable type strings are dropped. On an error the types collected so far are
        /// returned, so a partial list is possible.
        /// </summary>
        private List<string> GetTypes(IntPtr itemPtr)
        {
            if (itemPtr == IntPtr.Zero)
                return null;

            List<string> types = new List<string>();

            try
            {
                // The array and its elements are not released here, because they are returned by
                // getters and are not owned by this code.
                IntPtr typesCfArrayPtr = ObjectiveCRt.objc_msgSend_retIntPtr(itemPtr, GetSelector("types"));
                if (typesCfArrayPtr != IntPtr.Zero)
                {
                    int count = CFArray.CFArrayGetCount(typesCfArrayPtr);
                    for (int i = 0; i < count; i++)
                    {
                        IntPtr strCfStrPtr = CFArray.CFArrayGetValueAtIndex(typesCfArrayPtr, i);
                        if (strCfStrPtr != IntPtr.Zero)
                        {
                            string? type = CFStringHelper.GetStringFromCfString(strCfStrPtr);
                            if (!string.IsNullOrEmpty(type))
                            {
                                types.Add(type);
                            }
                        }
                    }
                }
                return types;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"{ClsName}.GetTypes error: {ex.GetType().Name}, {ex.Message}");
            }

            return types;
        }

        public bool IsString()
        {
            if (_generalPasteboard == IntPtr.Zero)
                return false;

            return IsString(GetFirstItemPtr());
        }

        private bool IsString(IntPtr itemPtr)
        {
            List<string> types = GetTypes(itemPtr);
            if (types == null)
                return false;

            // "public.utf8-plain-text" is the uniform type identifier for plain text.
            return types.Contains("public.utf8-plain-text");
        }

        public bool IsFileUrl()
        {
            if (_generalPasteboard == IntPtr.Zero)
                return false;

            return IsFileUrl(GetFirstItemPtr());
        }

        private bool IsFileUrl(IntPtr itemPtr)
        {
            List<string> types = GetTypes(itemPtr);
            if (types == null)
                return false;

            return types.Contains("public.file-url");
        }

        /// <summary>
        /// Returns null when pasteboardItems yields nil. After an exception it returns the items
        /// gathered up to that point.
        /// </summary>
        private List<IntPtr> GetAllItemsPtr()
        {
            List<IntPtr> itemsPtr = new List<IntPtr>();

            try
            {
                IntPtr itemsCfArrayPtr = ObjectiveCRt.objc_msgSend_retIntPtr(
                    _generalPasteboard, GetSelector("pasteboardItems"));

                if (itemsCfArrayPtr == IntPtr.Zero)
                    return null;

                int count = CFArray.CFArrayGetCount(itemsCfArrayPtr);
                for (int i = 0; i < count; i++)
                {
                    itemsPtr.Add(CFArray.CFArrayGetValueAtIndex(itemsCfArrayPtr, i));
                }
            }
            catch (Exception ex)
            {
                ExHelper.HandleError($"{ClsName}.GetFirstItemPtr", ex);
            }

            return itemsPtr;
        }

        /// <summary>
        /// Returns zero when there are no items or an error occurs. Callers treat zero as "no
        /// content".
        /// </summary>
        private IntPtr GetFirstItemPtr()
        {
            IntPtr itemPtr = IntPtr.Zero;

            try
            {
                IntPtr itemsCfArrayPtr = ObjectiveCRt.objc_msgSend_retIntPtr(
                    _generalPasteboard, GetSelector("pasteboardItems"));

                if (itemsCfArrayPtr == IntPtr.Zero)
                    return IntPtr.Zero;

                if (CFArray.CFArrayGetCount(itemsCfArrayPtr) == 0)
                    return IntPtr.Zero;

                itemPtr = CFArray.CFArrayGetValueAtIndex(itemsCfArrayPtr, 0);
                ObjHelper.CheckReference(itemPtr, "CFArrayGetValueAtIndex returned zero");
            }
            catch (Exception ex)
            {
                ExHelper.HandleError($"{ClsName}.GetFirstItemPtr", ex);
            }

            return itemPtr;
        }

        /// <summary>
        /// Reads text only when the first item advertises plain text. Returns null otherwise or on
        /// any error.
        /// </summary>
        public string? GetString()
        {
            if (_generalPasteboard == IntPtr.Zero)
                return null;

            string? returnString = null;
            IntPtr cfStringTypePtr = IntPtr.Zero;

            try
            {
                IntPtr itemPtr = GetFirstItemPtr();
                // GetTypes returns null only for a zero item, so the check on itemPtr makes
                // Contains safe here.
                if (itemPtr != IntPtr.Zero && GetTypes(itemPtr).Contains("public.utf8-plain-text"))
                {
                    cfStringTypePtr = CFStringHelper.CreateCfStringAscii("public.utf8-plain-text");
                    returnString = GetStringForType(itemPtr, cfStringTypePtr);
                }
            }
            catch (Exception ex)
            {
                ExHelper.HandleError($"{ClsName}.GetString", ex);
            }
            finally
            {
                ObjHelper.Release(cfStringTypePtr);
            }

            return returnString;
        }

        /// <summary>
        /// Returns the first path, or null when there is none.
        /// </summary>
        public string? GetFileUrl()
        {
            List<string> urls = GetFileUrls();

            if (urls == null)
                return null;

            if (urls.Count == 0)
                return null;

            return urls[0];
        }

        /// <summary>
        /// Returns null only when the pasteboard is unavailable. Otherwise it returns a list,
        /// possibly empty, and items without a file URL are skipped.
        /// </summary>
        public List<string> GetFileUrls()
        {
            if (_generalPasteboard == IntPtr.Zero)
                return null;

            List<string> returnList = new List<string>();

            try
            {
                List<IntPtr> urls = GetAllItemsPtr();
                if (urls != null)
                {
                    foreach (IntPtr itemPtr in urls)
                    {
                        string url = GetFileUrl(itemPtr);
                        if (!string.IsNullOrEmpty(url))
                        {
                            returnList.Add(url);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExHelper.HandleError($"{ClsName}.GetFilesUrl", ex);
            }

            return returnList;
        }

        /// <summary>
        /// Returns a standardized path for an item that has type "public.file-url", and null for
        /// any other item or on error.
        /// </summary>
        public string GetFileUrl(IntPtr itemPtr)
        {
            string? returnString = null;
            IntPtr cfStringTypePtr = IntPtr.Zero;

            try
            {
                if (itemPtr != IntPtr.Zero && GetTypes(itemPtr).Contains("public.file-url"))
                {
                    cfStringTypePtr = CFStringHelper.CreateCfStringAscii("public.file-url");

                    IntPtr cfStringFilePathPtr = ObjectiveCRt.objc_msgSend_retIntPtr_IntPtr(
                        itemPtr, GetSelector("stringForType:"), cfStringTypePtr);

                    IntPtr clsRef = AppKit.ObjectiveCRt.objc_getClass("NSURL");
                    ObjHelper.CheckReference(clsRef, "NSURL returned zero");

                    IntPtr urlPtr = ObjectiveCRt.objc_msgSend_retIntPtr_IntPtr(
                       clsRef, GetSelector("URLWithString:"), cfStringFilePathPtr);
                    ObjHelper.CheckReference(urlPtr, "URLWithString returned zero");

                    // standardizedURL removes "." and ".." components, for example "/a/b/../c"
                    // becomes "/a/c".
                    IntPtr stdUrlPtr = ObjectiveCRt.objc_msgSend_retIntPtr(
                        urlPtr, GetSelector("standardizedURL"));
                    ObjHelper.CheckReference(stdUrlPtr, "standardizedURL returned zero");

                    IntPtr pathPtr = ObjectiveCRt.objc_msgSend_retIntPtr(stdUrlPtr, GetSelector("path"));
                    ObjHelper.CheckReference(pathPtr, "path returned zero");

                    returnString = CFStringHelper.GetStringFromCfString(pathPtr);
                    if (!string.IsNullOrEmpty(returnString) &&
                         returnString.StartsWith("file://", StringComparison.CurrentCultureIgnoreCase))
                        returnString = returnString.Substring("file://".Length);
                }
            }
            catch (Exception ex)
            {
                ExHelper.HandleError($"{ClsName}.GetFileUrl", ex);
            }
            finally
            {
                ObjHelper.Release(cfStringTypePtr);
            }

            return returnString;
        }

        /// <summary>
        /// Returns null when stringForType: yields nil. Exceptions go to the caller's handler.
        /// </summary>
        private string? GetStringForType(IntPtr itemPtr, IntPtr typePtr)
        {
            string? returnString = null;

            IntPtr cfStringPtr = ObjectiveCRt.objc_msgSend_retIntPtr_IntPtr(
                itemPtr, GetSelector("stringForType:"), typePtr);
            if (cfStringPtr != IntPtr.Zero)
            {
                returnString = CFStringHelper.GetStringFromCfString(cfStringPtr);
            }

            return returnString;
        }

        /// <summary>
        /// Raised on a newly created thread for each detected change, so handlers may run
        /// concurrently with each other and with the polling loop.
        /// </summary>
        public delegate void PasteboardChangedDelegate();

        private CancellationTokenSource? _ctsMonitoring;
        private Thread? _threadMonitoring;
        public PasteboardChangedDelegate? PasteboardChanged;

        /// <summary>
        /// Calling this again while monitoring is active does nothing, because the token source
        /// stays set until the monitoring thread exits.
        /// </summary>
        public void StartMonitoring()
        {
            if (_generalPasteboard == IntPtr.Zero)
                return;

            if (_ctsMonitoring != null)
                return;

            _ctsMonitoring = new CancellationTokenSource();
            _threadMonitoring = new Thread(MonitoringThread);
            _threadMonitoring.Start();
        }

        private void MonitoringThread()
        {
            string procName = $"{ClsName}.MonitoringThread";

            ExHelper.HandleDebug(procName, "start");

            try
            {
                IntPtr selectorPtr = GetSelector("changeCount");
                // The baseline is taken before the first poll, so content present at start does
                // not raise an event.
                long pasteboardChangeCount = ObjectiveCRt.objc_msgSend_retLong(_generalPasteboard, selectorPtr);

                // Main loop
                while (_ctsMonitoring.IsCancellationRequested == false)
                {
                    // Sleep
                    ThreadHelper.Sleep(1000);

                    // Polling runs once per second. Several changes between two polls collapse
                    // into one event, because only inequality of changeCount is tested.
                    long currPasteboardChangeCount = ObjectiveCRt.objc_msgSend_retLong(_generalPasteboard, selectorPtr);
                    if (currPasteboardChangeCount != pasteboardChangeCount)
                    {
                        pasteboardChangeCount = currPasteboardChangeCount;

                        // Each event runs on its own thread so that a slow handler cannot delay
                        // the next poll.
                        new Thread(() =>
                        {
                            ExHelper.HandleDebug(procName, "change detected");

                            PasteboardChanged?.Invoke();
                        }).Start();
                    }
                }
            }
            catch (Exception ex)
            {
                ExHelper.HandleError(procName, ex);
            }

            ExHelper.HandleDebug(procName, "stop");

            // Clearing the token source here lets StartMonitoring start a new thread later.
            _ctsMonitoring.Dispose();
            _ctsMonitoring = null;
        }

        /// <summary>
        /// Blocks until the monitoring thread exits, which takes up to about one poll interval.
        /// </summary>
        public void StopMonitoring()
        {
            if (_ctsMonitoring == null)
                return;

            // Terminate thread
            _ctsMonitoring.Cancel();
            while (_threadMonitoring.IsAlive)
            {
                // Wait for termination
                ThreadHelper.Sleep(10);
            }
        }

        public void Terminate()
        {
            StopMonitoring();
        }
    }
}
