using System.Reflection;
using GalroLio.Common;

namespace GalroLio.Wpf.ViewModel
{
    /// <summary>The viewer's recording of the remote screen.</summary>
    public class SessionRecordClientVM : SessionRecordVM
    {
        public SessionRecordClientVM(ISessionRecordVmOwner owner) : base(owner)
        {
        }

        protected override bool AutoStart => RaConfig.Instance.VideoConfig.AutoStartRecorderOnClient;
    }
}
