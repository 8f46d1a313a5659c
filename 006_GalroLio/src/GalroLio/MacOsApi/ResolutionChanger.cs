/*
 * Changes display resolutions inside one CoreGraphics display configuration transaction.
 * StartChanges opens the transaction and keeps its handle in _config. SetResolution can then be
 * called for any number of displays to queue a mode whose width and height match exactly.
 * CompleteChanges either applies the queued changes with a chosen option or cancels them.
 * _isInProgress ties these calls together: SetResolution refuses to run before StartChanges, and
 * CompleteChanges clears the flag in its finally block so a new transaction can start.
 */
using System;
using GalroLio.MacOsApi.CoreFoundation;
using GalroLio.MacOsApi.CoreGraphics;

namespace GalroLio.MacOsApi
{
    public partial class Displays
    {
        public class ResolutionChanger
        {
            private const string ClsName = "ResolutionChanger";

            /// <summary>
            /// Pinned buffer into which CGBeginDisplayConfiguration writes the configuration
            /// handle. It is disposed by CompleteChanges.
            /// </summary>
            private PinnedPointer _ppConfig;
            private IntPtr _config;
            private bool _isInProgress;

            public bool StartChanges()
            {
                const string tag = ClsName + ".StartChanges";

                // A second call while a transaction is open reuses that transaction and reports
                // success without beginning another.
                if (_isInProgress)
                {
                    return true;
                }

                try
                {
                    _ppConfig = new PinnedPointer( IntPtr.Size );
                    var cgError = CGDisplay.CGBeginDisplayConfiguration( _ppConfig.Ptr );
                    if (cgError != CGError.Success)
                    {
                        ExHelper.HandleWarning( tag, $"CGBeginDisplayConfiguration error {cgError}" );
                        return false;
                    }

                    // The handle written by the native call is read back from the pinned buffer as
                    // a 64-bit value.
                    _config = new IntPtr( BitConverter.ToInt64( _ppConfig.Buffer, 0 ) );
                    _isInProgress = true;
                    return true;
                }
                catch (Exception ex)
                {
                    ExHelper.HandleError( tag, ex );
                    return false;
                }
            }

            public bool SetResolution(uint displayId, CGSize size)
            {
                const string tag = ClsName + ".SetResolution";

                if (!_isInProgress)
                {
                    ExHelper.HandleWarning( tag, $"{nameof( StartChanges )} not invoked" );
                    return false;
                }

                var curDisplayModeRef = IntPtr.Zero;

                var modeRefToSet = IntPtr.Zero;
                var modeFound = false;

                var allDisplayModes = IntPtr.Zero;
                try
                {
                    // Modes are searched in array order, and the first one whose width and height
                    // both equal the requested size is chosen.
                    allDisplayModes = GetAllDisplayModes( displayId );
                    ObjHelper.CheckReference( allDisplayModes, "CGDisplayCopyAllDisplayModes returned zero" );

                    var count = CFArray.CFArrayGetCount( allDisplayModes );
                    for (var i = 0; i < count; i++)
                    {
                        curDisplayModeRef = CFArray.CFArrayGetValueAtIndex( allDisplayModes, i );
                        ObjHelper.CheckReference( curDisplayModeRef, "CFArrayGetValueAtIndex returned zero" );

                        if ((CGDisplay.CGDisplayModeGetWidth( curDisplayModeRef ) == size.Width)
                            && (CGDisplay.CGDisplayModeGetHeight( curDisplayModeRef ) == size.Height))
                        {
                            // The mode reference is owned by the array, which is released below
                            // after the mode is used.
                            modeRefToSet = curDisplayModeRef;
                            modeFound = true;
                            break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    ExHelper.HandleError( tag + ".1", ex );
                }
                finally
                {
                    // The array is released here only when no mode was chosen, including after an
                    // exception. Otherwise modeRefToSet still points into the array, so the
                    // release waits for the finally block at the end of the method. Either way the
                    // array is released once.
                    if (!modeFound)
                    {
                        ObjHelper.Release( allDisplayModes );
                    }
                }

                if (!modeFound)
                {
                    ExHelper.HandleWarning( tag, "resolution not supported" );
                    return false;
                }

                try
                {
                    // Passes null options. The change is only queued in _config and takes effect
                    // when CompleteChanges applies the configuration.
                    var cgError = CGDisplay.CGConfigureDisplayWithDisplayMode( _config, displayId, modeRefToSet, IntPtr.Zero );
                    if (cgError != CGError.Success)
                    {
                        ExHelper.HandleWarning( tag, $"CGConfigureDisplayWithDisplayMode error {cgError}" );
                        return false;
                    }

                    return true;
                }
                catch (Exception ex)
                {
                    ExHelper.HandleError( tag + ".2", ex );
                    return false;
                }
                finally
                {
                    ObjHelper.Release( allDisplayModes );
                }
            }

            public bool CompleteChanges(bool completeOrCancel, CGConfigureOption configureOption)
            {
                if (!_isInProgress)
                {
                    return false;
                }

                const string tag = ClsName + ".CompleteChanges";

                try
                {
                    CGError cgError;

                    // true applies the queued changes with configureOption, and false discards
                    // them. The result is true only when the chosen call reports success.
                    if (completeOrCancel)
                    {
                        cgError = CGDisplay.CGCompleteDisplayConfiguration( _config, configureOption );
                        if (cgError != CGError.Success)
                        {
                            ExHelper.HandleWarning( tag, $"CGCompleteDisplayConfiguration error {cgError}" );
                        }
                    }
                    else
                    {
                        cgError = CGDisplay.CGCancelDisplayConfiguration( _config );
                        if (cgError != CGError.Success)
                        {
                            ExHelper.HandleWarning( tag, $"CGCancelDisplayConfiguration error {cgError}" );
                        }
                    }

                    return cgError == CGError.Success;
                }
                catch (Exception ex)
                {
                    ExHelper.HandleError( tag, ex );
                    return false;
                }
                finally
                {
                    // Runs on success, failure and exception alike, freeing the handle buffer and
                    // clearing the flag so StartChanges can open a new transaction.
                    _ppConfig?.Dispose();
                    _ppConfig = null;
                    _isInProgress = false;
                }
            }
        }
    }
}
