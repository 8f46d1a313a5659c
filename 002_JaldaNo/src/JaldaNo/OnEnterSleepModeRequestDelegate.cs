/*
 * Declares a callback that reports through an out parameter whether sleep mode is enabled.
 */
namespace JaldaNo
{
    public delegate void OnEnterSleepModeRequestDelegate(out bool sleepModeEnabled);
}
