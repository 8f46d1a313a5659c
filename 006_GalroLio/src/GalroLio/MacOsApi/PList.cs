using System;
using System.Collections.Generic;
using GalroLio.MacOsApi.CoreFoundation;

namespace GalroLio.MacOsApi
{
    /// <summary>
    /// Reads a property-list file into parallel key and value lists. The item at an index in one
    /// list belongs to the item at the same index in the other. SetValue and RemoveValue change the
    /// loaded dictionary and the lists; Save writes the dictionary back to the file.
    /// </summary>
    public class PList : ObjCBase
    {
        private const string Tag = "PList";

        private readonly string _fileName;
        private readonly List<string> _keys = new();

        private readonly List<IntPtr> _values = new();

        private IntPtr _dictionary;

        public PList(string fn)
        {
            _fileName = fn;

            // fill key and value lists
            Load();

            // check count
            ObjHelper.CheckCondition(_values.Count == _keys.Count, "keys-values count mismatch");
        }

        private void Load()
        {
            string nf = $"{Tag}.Load";
            IntPtr ptr1 = IntPtr.Zero;
            try
            {
                IntPtr dictionary_class = AppKit.ObjectiveCRt.objc_getClass("NSMutableDictionary");
                ObjHelper.CheckReference(dictionary_class, "NSMutableDictionary returned zero");

                var url_class = AppKit.ObjectiveCRt.objc_getClass("NSURL");
                ObjHelper.CheckReference(url_class, "NSURL returned zero");

                ptr1 = CFStringHelper.CreateCfStringUnicode(_fileName);
                var nsUrlPtr = CoreFoundation.ObjectiveCRt.objc_msgSend_retIntPtr_IntPtr(url_class, GetSelector("fileURLWithPath:"), ptr1);
                ObjHelper.CheckReference(nsUrlPtr, "fileURLWithPath returned zero");

                var dictionary = CoreFoundation.ObjectiveCRt.objc_msgSend_retIntPtr_IntPtr_outIntPtr(dictionary_class, GetSelector("dictionaryWithContentsOfURL:error:"), nsUrlPtr, out nint errorRef);
                ObjHelper.CheckReference(dictionary, "dictionaryWithContentsOfURL returned zero");
                ObjHelper.CheckCondition(errorRef == IntPtr.Zero, "dictionaryWithContentsOfURL returned error");

                // Keys and values are read in two separate passes. Pairing them by index relies on
                // allKeys and allValues returning the same order for an unchanged dictionary.
                EnumAllKeys(dictionary);
                EnumAllValues(dictionary);
                _dictionary = dictionary;
            }
            catch (Exception ex)
            {
                ExHelper.HandleError(nf, ex);
            }
            finally
            {
                // Only the path string is released here. The dictionary and the URL are not
                // released in this method.
                ObjHelper.Release([ptr1]);
            }
        }

        private void EnumAllKeys(IntPtr dictionary)
        {
            string nf = $"{Tag}.EnumAllKeys";
            try
            {
                var nsKeysPtr = CoreFoundation.ObjectiveCRt.objc_msgSend_retIntPtr(dictionary, GetSelector("allKeys"));
                ObjHelper.CheckReference(nsKeysPtr, "allKeys returned zero");

                int count = CFArray.CFArrayGetCount(nsKeysPtr);
                for (int i = 0; i < count; i++)
                {
                    IntPtr ptr = CFArray.CFArrayGetValueAtIndex(nsKeysPtr, i);
                    _keys.Add(CFStringHelper.GetStringFromCfString(ptr));
                }
            }
            catch (Exception ex)
            {
                ExHelper.HandleError(nf, ex);
            }
        }

        public bool ContainsKey(string path) => _keys.Contains(path);

        private void EnumAllValues(IntPtr dictionary)
        {
            string nf = $"{Tag}.EnumAllValues";
            try
            {
                var nsValuesPtr = CoreFoundation.ObjectiveCRt.objc_msgSend_retIntPtr(dictionary, GetSelector("allValues"));
                ObjHelper.CheckReference(nsValuesPtr, "allValues returned zero");
                int count = CFArray.CFArrayGetCount(nsValuesPtr);

                for (int i = 0; i < count; i++)
                {
                    IntPtr ptr = CFArray.CFArrayGetValueAtIndex(nsValuesPtr, i);
                    // Raw pointers are stored here. Their validity depends on the dictionary that
                    // owns them.
                    _values.Add(ptr);
                }
            }
            catch (Exception ex)
            {
                ExHelper.HandleError(nf, ex);
            }
        }

        /// <summary>
        /// Returns defValue when the key is absent or its value cannot be read as a string.
        /// </summary>
        public string GetString(string key, string defValue = null)
        {
            string nf = $"{Tag}.{nameof(GetString)}";
            int index = _keys.IndexOf(key);
            if (index < 0) return defValue;

            try
            {
                return CFStringHelper.GetStringFromCfString(_values[index]);
            }
            catch (Exception ex)
            {
                ExHelper.HandleError(nf, ex);
                return defValue;
            }
        }

        /// <summary>
        /// Reads a number stored as a string, for example "638000000000000000".
        /// </summary>
        public long GetValue(string key, long defValue)
        {
            return long.TryParse(GetString(key), out long value) ? value : defValue;
        }

        /// <summary>
        /// The dictionary retains the value, so the stored pointer stays valid while it owns it.
        /// Throws when the dictionary cannot be had.
        /// </summary>
        public void SetValue(string key, string value)
        {
            IntPtr keyPtr = IntPtr.Zero;
            IntPtr valuePtr = IntPtr.Zero;
            try
            {
                EnsureDictionary();
                keyPtr = CFStringHelper.CreateCfStringUnicode(key);
                valuePtr = CFStringHelper.CreateCfStringUnicode(value);
                CoreFoundation.ObjectiveCRt.objc_msgSend_retVoid_IntPtr_IntPtr(_dictionary, GetSelector("setObject:forKey:"), valuePtr, keyPtr);

                int index = _keys.IndexOf(key);
                if (index < 0)
                {
                    _keys.Add(key);
                    _values.Add(valuePtr);
                }
                else
                {
                    _values[index] = valuePtr;
                }
            }
            finally
            {
                ObjHelper.Release(keyPtr, valuePtr);
            }
        }

        public void RemoveValue(string key)
        {
            IntPtr keyPtr = IntPtr.Zero;
            try
            {
                EnsureDictionary();
                keyPtr = CFStringHelper.CreateCfStringUnicode(key);
                CoreFoundation.ObjectiveCRt.objc_msgSend_retVoid_IntPtr(_dictionary, GetSelector("removeObjectForKey:"), keyPtr);

                int index = _keys.IndexOf(key);
                if (index >= 0)
                {
                    _keys.RemoveAt(index);
                    _values.RemoveAt(index);
                }
            }
            finally
            {
                ObjHelper.Release(keyPtr);
            }
        }

        /// <summary>
        /// Writes the dictionary to the file, creating it when the file was missing. Throws on failure.
        /// </summary>
        public void Save()
        {
            IntPtr ptr1 = IntPtr.Zero;
            try
            {
                EnsureDictionary();

                var url_class = AppKit.ObjectiveCRt.objc_getClass("NSURL");
                ObjHelper.CheckReference(url_class, "NSURL returned zero");

                ptr1 = CFStringHelper.CreateCfStringUnicode(_fileName);
                var nsUrlPtr = CoreFoundation.ObjectiveCRt.objc_msgSend_retIntPtr_IntPtr(url_class, GetSelector("fileURLWithPath:"), ptr1);
                ObjHelper.CheckReference(nsUrlPtr, "fileURLWithPath returned zero");

                bool written = CoreFoundation.ObjectiveCRt.objc_msgSend_retBool_IntPtr_outIntPtr(_dictionary, GetSelector("writeToURL:error:"), nsUrlPtr, out nint errorRef);
                ObjHelper.CheckCondition(written && errorRef == IntPtr.Zero, "writeToURL returned error");
            }
            finally
            {
                ObjHelper.Release(ptr1);
            }
        }

        /// <summary>
        /// A file that could not be loaded starts as an empty dictionary.
        /// </summary>
        private void EnsureDictionary()
        {
            if (_dictionary != IntPtr.Zero) return;

            IntPtr dictionary_class = AppKit.ObjectiveCRt.objc_getClass("NSMutableDictionary");
            ObjHelper.CheckReference(dictionary_class, "NSMutableDictionary returned zero");

            _dictionary = CoreFoundation.ObjectiveCRt.objc_msgSend_retIntPtr(dictionary_class, GetSelector("dictionary"));
            ObjHelper.CheckReference(_dictionary, "dictionary returned zero");
        }
    }
}
