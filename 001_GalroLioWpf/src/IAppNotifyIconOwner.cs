namespace GalroLio.Wpf
{
    /// <summary>
    /// The window that the tray icon hides, restores and shuts down.
    /// </summary>
    public interface IAppNotifyIconOwner
    {
        void HideOwnerWindow();

        /// <summary>
        /// Returns true when the window was shown again.
        /// </summary>
        bool ShowOwnerWindow();

        void ShutdownApp(string reason);
    }
}
