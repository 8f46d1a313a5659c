using System;
using System.Collections.Generic;

using App.Interop;
using App.SystemEvents;

namespace CoreFoundation
{
    /// <summary>
    /// Reads a property-list file into parallel key and value lists. The item at an index in one
    /// list belongs to the item at the same index in the other.
    /// </summary>
    public class PropertyListStore : CfConstantResolver
    {
        private const string Tag = "PList";

        private readonly string _fileName;
        private readonly List<string> _keys = new();

        private readonly List<IntPtr> _values = new();

        public PropertyListStore(string fn)
        {
            _fileName = fn;

            // fill key and value lists
            Load();

            // check count
            NativeGuard.Require(_values.Count == _keys.Count, "keys-values count mismatch");
        }

        private void Load()
        {
            string nf = $"{Tag}.Load";
            IntPtr ptr1 = IntPtr.Zero;
            try
            {
                IntPtr dictionary_class = ObjcRuntime.objc_getClass("NSMutableDictionary");
                NativeGuard.AssertValid(dictionary_class, "NSMutableDictionary returned zero");

                var url_class = ObjcRuntime.objc_getClass("NSURL");
                NativeGuard.AssertValid(url_class, "NSURL returned zero");

                ptr1 = NativeStrings.CreateNSString(_fileName);
                var nsUrlPtr = MsgSend.objc_msgSend3(url_class, CfConstantResolver.ResolveCfConstant("fileURLWithPath:"), ptr1);
                NativeGuard.AssertValid(nsUrlPtr, "fileURLWithPath returned zero");

                var dictionary = MsgSend.objc_msgSend(dictionary_class, CfConstantResolver.ResolveCfConstant("dictionaryWithContentsOfURL:error:"), nsUrlPtr, out nint errorRef);
                NativeGuard.AssertValid(dictionary, "dictionaryWithContentsOfURL returned zero");
                NativeGuard.Require(errorRef == IntPtr.Zero, "dictionaryWithContentsOfURL returned error");

                // Keys and values are read in two separate passes. Pairing them by index relies on
                // allKeys and allValues returning the same order for an unchanged dictionary.
                EnumAllKeys(dictionary);
                EnumAllValues(dictionary);
            }
            catch (Exception ex)
            {
                ErrorLogger.Error(nf, ex);
            }
            finally
            {
                // Only the path string is released here. The dictionary and the URL are not
                // released in this method.
                NativeGuard.ReleaseAll([ptr1]);
            }
        }

        private void EnumAllKeys(IntPtr dictionary)
        {
            string nf = $"{Tag}.EnumAllKeys";
            try
            {
                var nsKeysPtr = MsgSend.objc_msgSend4(dictionary, CfConstantResolver.ResolveCfConstant("allKeys"));
                NativeGuard.AssertValid(nsKeysPtr, "allKeys returned zero");

                int count = CfArrayNative.GetCount(nsKeysPtr);
                for (int i = 0; i < count; i++)
                {
                    IntPtr ptr = CfArrayNative.GetValueAtIndex(nsKeysPtr, i);
                    _keys.Add(NativeStrings.FromNative(ptr));
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.Error(nf, ex);
            }
        }

        /// <summary>
        /// Hides the inherited resolver, so on this type the name means "does this key exist"
        /// rather than resolving a constant.
        /// </summary>
        public new bool ResolveCfConstant(string path) => _keys.Contains(path);

        private void EnumAllValues(IntPtr dictionary)
        {
            string nf = $"{Tag}.EnumAllValues";
            try
            {
                var nsValuesPtr = MsgSend.objc_msgSend4(dictionary, CfConstantResolver.ResolveCfConstant("allValues"));
                NativeGuard.AssertValid(nsValuesPtr, "allValues returned zero");
                int count = CfArrayNative.GetCount(nsValuesPtr);

                for (int i = 0; i < count; i++)
                {
                    IntPtr ptr = CfArrayNative.GetValueAtIndex(nsValuesPtr, i);
                    // Raw pointers are stored here. Their validity depends on the dictionary that
                    // owns them.
                    _values.Add(ptr);
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.Error(nf, ex);
            }
        }

        /// <summary>
        /// Returns defValue when the key is absent or its value cannot be read as a string.
        /// </summary>
        public string GetStringValue(string key, string defValue = null)
        {
            string nf = $"{Tag}.{nameof(GetStringValue)}";
            int index = _keys.IndexOf(key);
            if (index < 0) return defValue;

            try
            {
                return NativeStrings.FromNative(_values[index]);
            }
            catch (Exception ex)
            {
                ErrorLogger.Error(nf, ex);
                return defValue;
            }
        }
    }
}
