/*
 * Lets a session record view model query recording and secure desktop state, ask whether recording
 * may start, toggle recording and reach the active dialog.
 */
namespace GalroLio.Wpf.ViewModel
{
    [System.Reflection.Obfuscation]
    public interface ISessionRecordVmOwner
    {
        bool SessionRecordingInProgress { get; }
        /// <summary>
        /// The out parameter means every implementation must assign message on each return path,
        /// even when the result is true.
        /// </summary>
        bool SessionRecordingStartEnabled(out string message);
        bool IsOnSecureDesktop { get; }
        void ToggleSessionRecording();
        DialogWindowVM GetActiveDialogWindowVm { get; }
    }
}
