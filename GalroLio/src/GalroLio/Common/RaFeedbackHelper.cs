using System;
using System.Collections.Generic;
using System.IO;
using GalroLio.CorpServices;
using GalroLio.CorpServices.Feedback;
using GalroLio.CorpServices.Zip;
using GalroLio.Log;

namespace GalroLio.Common
{
    /// <summary>
    /// The product's feedback report: the user's text with the product facts, HID and licence key,
    /// and as attachments the application's log files and a system information file.
    /// </summary>
    public class RaFeedbackHelper : FeedbackHelperBase
    {
        public override FeedbackConfig GetFeedbackConfig(UserDefinedFeedbackConfig userDefinedConfig)
        {
            return new FeedbackConfig(userDefinedConfig)
            {
                ComputerName = Environment.MachineName,
                ProductId = RaConfigStatic.ProductId,
                ProductAlias = RaConfigStatic.ProductAlias,
                BuildNumber = RaConfigStatic.ProductVersion.ToString(),
                Hid = HardwareId.GetValue(),
                ActivationKey = RaLicenseSettings.Instance.ActivateKey,
            };
        }

        /// <summary>
        /// GetEnvironmentInfo written to SystemInfo.txt in a temporary folder, deleted once sent.
        /// </summary>
        protected override AttachedFile GenerateSystemInfoFile()
        {
            var path = Path.Combine(Directory.CreateTempSubdirectory("galrolio-feedback").FullName, "SystemInfo.txt");
            File.WriteAllText(path, GetEnvironmentInfo());
            return new AttachedFile(path, null, true);
        }

        /// <summary>
        /// The files beside the application log that share its name (the log and its backups).
        /// </summary>
        protected override IEnumerable<AttachedFile> GetAttachedFilesList()
        {
            var files = new List<AttachedFile>();
            var logFile = AppLog.Instance.FileFullName;
            if (!string.IsNullOrEmpty(logFile))
            {
                AttachFiles(files, Path.GetDirectoryName(logFile), Path.GetFileNameWithoutExtension(logFile) + "*");
            }
            return files;
        }
    }
}
