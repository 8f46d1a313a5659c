namespace GalroLio.Wpf.ViewModel
{
    /// <summary>The viewer's recording of the remote screen.</summary>
    [System.Reflection.Obfuscation]
    public class SessionRecordClientVM : SessionRecordVM
    {
        public SessionRecordClientVM(ISessionRecordVmOwner owner) : base(owner)
        {
        }

        protected override bool AutoStart => GalroLio.Common.RaConfig.Instance.VideoConfig.AutoStartRecorderOnClient;
    }
}
