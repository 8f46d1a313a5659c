using System;
using System.IO;
using GalroLio.CorpServices.Activation;
using Newtonsoft.Json;

namespace GalroLio.Common
{
    /// <summary>
    /// The licence settings of the product, kept as JSON in license-settings.json beside the
    /// licence file, in the product's data folder (RaFolders).
    /// </summary>
    public class RaLicenseSettings : ILicenseSettings
    {
        private static RaLicenseSettings _instance;

        public string ActivateKey { get; set; }
        public string UserEmail { get; set; }
        public string UserName { get; set; }
        public string RegisterKey { get; set; }
        public bool ContinueWithFree { get; set; }
        public string TrialActivationCode { get; set; }

        public static string FileName => Path.Combine(RaFolders.DataPath(), "license-settings.json");

        /// <summary>
        /// Read from the file on first use; empty settings when there is none.
        /// </summary>
        public static RaLicenseSettings Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = File.Exists(FileName)
                        ? JsonConvert.DeserializeObject<RaLicenseSettings>(File.ReadAllText(FileName)) ?? new RaLicenseSettings()
                        : new RaLicenseSettings();
                }
                return _instance;
            }
        }

        public void Save()
        {
            Directory.CreateDirectory(RaFolders.DataPath());
            File.WriteAllText(FileName, JsonConvert.SerializeObject(this, Formatting.Indented));
        }
    }
}
