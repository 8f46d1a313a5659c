// Stand-in for the desktop effects that a session turns off and back on (Windows: DWM composition
// and Aero, the wallpaper and the Explorer "show file extensions" setting through
// SystemParametersInfo and the registry; the layered-window tracker of boot-restore mode), which this
// machine has no desktop for. It keeps the settings asked of it, so that a restore gives back the
// ones read at the start; nothing on this machine changes.
using System;

namespace GalroLio.Sd
{
    public interface IUiEffects
    {
        void DisableAero();
        void SetAero(bool enabled);
        void SetCompositionWin7(bool enabled);
        void DisableDesktopWallpaper();
        void SetDesktopWallpaper(bool enabled);
        void ShowFileExt();
        void ApplyChanges();
        void RestoreUiEffects();
    }

    public class UiEffects : IUiEffects
    {
        private readonly bool _aero;
        private readonly bool _wallpaper;
        private readonly bool _fileExt;

        public bool Aero { get; private set; } = true;
        public bool Composition { get; private set; } = true;
        public bool Wallpaper { get; private set; } = true;
        public bool FileExt { get; private set; }

        private UiEffects()
        {
            _aero = Aero;
            _wallpaper = Wallpaper;
            _fileExt = FileExt;
        }

        public static IUiEffects NewUiEffects() => new UiEffects();

        public void DisableAero() => Aero = false;

        public void SetAero(bool enabled) => Aero = enabled;

        public void SetCompositionWin7(bool enabled) => Composition = enabled;

        public void DisableDesktopWallpaper() => Wallpaper = false;

        public void SetDesktopWallpaper(bool enabled) => Wallpaper = enabled;

        public void ShowFileExt() => FileExt = true;

        public void ApplyChanges() => Logger.Notice($"UiEffects.ApplyChanges: aero {Aero}, composition {Composition}, wallpaper {Wallpaper}, file extensions {FileExt}");

        public void RestoreUiEffects()
        {
            Aero = _aero;
            Wallpaper = _wallpaper;
            FileExt = _fileExt;
        }
    }

    [System.Runtime.Versioning.SupportedOSPlatform("windows")]
    public class LayeredWindowsControl
    {
        public void Start()
        {
        }

        public void Stop(bool wait)
        {
        }
    }
}
