/*
 * Reads and switches keyboard layouts through the Text Input Sources API. GetLayouts lists input
 * sources and keeps only those whose TISPropertyInputSourceID starts with the keylayout prefix, so
 * input methods and other kinds of source are dropped. SetLayout builds a one-entry filter
 * dictionary from a short id and selects the first matching source. SetEnUsLayout joins the two:
 * it strips the prefix from each enabled layout and calls SetLayout on those that match an English
 * id.
 */
#region

using System;
using System.Collections.Generic;
using GalroLio.MacOsApi.Carbon;
using GalroLio.MacOsApi.CoreFoundation;

#endregion

namespace GalroLio.MacOsApi;

public class Keyboard : ObjCBase
{
    #region Public api

    public static List<string> GetLayouts(bool includeAllInstalled)
    {
        const string procName = "Keyboard.GetAllLayouts";

        var layouts = new List<string>();

        // Declared outside the try block so that finally can release the CFString even if building
        // the source list fails first.
        var propertyIdPtr = IntPtr.Zero;

        try
        {
            var inputSourceListPtr = TextInputSources.TISCreateInputSourceList(IntPtr.Zero, includeAllInstalled);
            ObjHelper.CheckReference(inputSourceListPtr, "TISCreateInputSourceList returned zero");

            var inputSourcesCount = CFArray.CFArrayGetCount(inputSourceListPtr);
            // An empty list is treated as an error and goes to ExHelper.HandleError like any other
            // failure in this block.
            ObjHelper.CheckCondition(inputSourcesCount > 0, "CFArrayGetCount return 0");

            propertyIdPtr = CFStringHelper.CreateCfStringAscii("TISPropertyInputSourceID");

            for (var i = 0; i < inputSourcesCount; i++)
            {
                var inputSourcePtr = CFArray.CFArrayGetValueAtIndex(inputSourceListPtr, i);
                ObjHelper.CheckReference(inputSourcePtr, $"CFArrayGetValueAtIndex({i}) returned zero");

                var sourceIdPtr = TextInputSources.TISGetInputSourceProperty(inputSourcePtr, propertyIdPtr);
                ObjHelper.CheckReference(sourceIdPtr, $"TISGetInputSourceProperty({i}) returned zero");

                var layoutId = CFStringHelper.GetStringFromCfString(sourceIdPtr);
                if (layoutId.StartsWith(LayoutPrefix))
                {
                    layouts.Add(layoutId);
                }
            }
        }
        catch (Exception ex)
        {
            ExHelper.HandleError(procName, ex);
        }
        finally
        {
            ObjHelper.Release(propertyIdPtr);
        }

        return layouts;
    }

    public static bool SetLayout(string layoutId)
    {
        const string procName = "Keyboard.SetLayout";

        var result = false;

        var propertyIdPtr = IntPtr.Zero;
        var valuePtr = IntPtr.Zero;
        var dictPtr = IntPtr.Zero;

        try
        {
            propertyIdPtr = CFStringHelper.CreateCfStringAscii("TISPropertyInputSourceID");
            // The caller passes the id without the prefix; for example "US" becomes
            // "com.apple.keylayout.US".
            valuePtr = CFStringHelper.CreateCfStringAscii(LayoutPrefix + layoutId);

            var keys = new[] { propertyIdPtr };
            var values = new[] { valuePtr };

            dictPtr = CFDictionaryHelper.Create(keys, values);
            ObjHelper.CheckReference(dictPtr, "CFDictionaryCreate returned zero");

            var inputSourcesPtr = TextInputSources.TISCreateInputSourceList(dictPtr, false);
            if (inputSourcesPtr != IntPtr.Zero && CFArray.CFArrayGetCount(inputSourcesPtr) > 0) //it's ok if returned null for unknown id
            {
                var firstSourcePtr = CFArray.CFArrayGetValueAtIndex(inputSourcesPtr, 0);
                ObjHelper.CheckReference(firstSourcePtr, "CFArrayGetValueAtIndex returned zero");

                var status = TextInputSources.TISSelectInputSource(firstSourcePtr);
                // TISSelectInputSource returns an OSStatus where 0 means success; result is set
                // before the check, so a nonzero status leaves it false.
                result = status == 0;
                ObjHelper.CheckCondition(result, $"TISSelectInputSource error {status}");
            }
        }
        catch (Exception ex)
        {
            ExHelper.HandleError(procName, ex);
        }
        finally
        {
            ObjHelper.Release([dictPtr, valuePtr, propertyIdPtr]);
        }

        return result;
    }

    public static bool SetEnUsLayout()
    {
        var ids = GetLayouts(false);
        // Layouts are tried in the order the system lists them, not in the order of EnUsLayoutIds,
        // so the first enabled English layout in the system list wins.
        foreach (var fullId in ids)
        {
            var id = fullId.Substring(LayoutPrefix.Length);
            foreach (var enId in EnUsLayoutIds)
            {
                // Prefix matching is loose: "USInternational-PC" also matches "US". If selecting a
                // match fails, the search moves on to the next candidate.
                if (id.StartsWith(enId))
                {
                    if (SetLayout(id))
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    #endregion

    #region Auxiliary functions

    private const string ClsName = "Keyboard";

    private const string LayoutPrefix = "com.apple.keylayout.";

    private static readonly List<string> EnUsLayoutIds = ["ABC", "US", "British"];

    #endregion
}
