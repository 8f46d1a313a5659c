using System;
using System.IO;
using JaldaNo;
using Newtonsoft.Json;

namespace GalroLio.Common
{
    /// <summary>
    /// Keeps the node that the relay assigned to the service in a file under RaFolders.ServicePath(),
    /// so that the service goes back to it after a restart and the app can read where the service is
    /// registered. The file lives while the service is registered.
    /// </summary>
    public class SioConnectDataControl
    {
        private readonly RaSioBase _owner;

        public SioConnectDataControl(RaSioBase owner)
        {
            _owner = owner;
        }

        public static string FileName() => Path.Combine(RaFolders.ServicePath(), "sio-node.json");

        /// <summary>
        /// Connects the owner to the node kept from an earlier registration, if any.
        /// </summary>
        public void UseServiceConnectData()
        {
            try
            {
                if (!File.Exists(FileName())) return;
                var location = JsonConvert.DeserializeObject<RaNodeLocation>(File.ReadAllText(FileName()));
                if (location != null && location.IsValid()) _owner.UpdateServerUri(location);
            }
            catch (Exception e)
            {
                Logger.Error($"{nameof(SioConnectDataControl)}.{nameof(UseServiceConnectData)}", e);
            }
        }

        public void SetServiceConnectData()
        {
            try
            {
                var uri = _owner.ServerUri;
                var location = new RaNodeLocation(null) { Host = uri.Host, Port = uri.Port, UseSsl = uri.UseSsl };
                Directory.CreateDirectory(RaFolders.ServicePath());
                File.WriteAllText(FileName(), JsonConvert.SerializeObject(location));
            }
            catch (Exception e)
            {
                Logger.Error($"{nameof(SioConnectDataControl)}.{nameof(SetServiceConnectData)}", e);
            }
        }

        public void FreeServiceConnectData()
        {
            try
            {
                File.Delete(FileName());
            }
            catch (Exception e)
            {
                Logger.Error($"{nameof(SioConnectDataControl)}.{nameof(FreeServiceConnectData)}", e);
            }
        }
    }
}
