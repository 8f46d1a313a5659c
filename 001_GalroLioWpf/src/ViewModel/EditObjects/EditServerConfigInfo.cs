using System.Reflection;
using GalroLio.Common;
using TorbeRo.Shared.DynamicProxies;

namespace GalroLio.Wpf.ViewModel.EditObjects
{
    /// <summary>
    /// Edit dynamic proxy for ServerConfigInfo, adds IDataErrorInfo and INotifyPropertyChanged Support
    /// </summary>
    [Obfuscation(Feature = ObfuscationDefines.ObfuscationFeatures.WpfBinding)]
    public class EditServerConfigInfo : DataErrorInfoProxy
    {
        private const string IdRsaPublicKeyBase64 = "RsaPublicKeyBase64";
        const string IdIsEncryptionRequired = "IsEncryptionRequired";

        public EditServerConfigInfo(object proxiedObject) : base(proxiedObject)
        {

        }

        /// <summary>
        /// Records the error under RsaPublicKeyBase64 and returns false when the value fails
        /// RsaEncryption.ValidateBase64.
        /// </summary>
        public bool ValidateRsaPublicKeyBase64()
        {
            var result = true;
            if (RsaEncryption.ValidateBase64(GetMember(IdRsaPublicKeyBase64) as string, out string error) == false)
            {
                AddValidationResult(IdRsaPublicKeyBase64, error);
                result = false;
            }

            return result;
        }


        public override bool Validate()
        {
            var result = base.Validate();

            // The server config rule replaces any base Id error. An invalid Id returns false at
            // once, and the key is then not checked.
            _validationResults.Remove("Id");
            TryGetMember("Id", out var member);

            var remoteId = member as string;
            if (!RaConfig.Instance.ServerConfig.IsValidRemoteId(remoteId, out var error))
            {
                AddValidationResult("Id", error);
                return false;
            }

            // Id is valid, validate RsaPublicKeyBase64 
            _validationResults.Remove(IdRsaPublicKeyBase64);
            // A non-null flag must be a bool, or the cast throws.
            var isEncryptionRequired = GetMember(IdIsEncryptionRequired);
            if (isEncryptionRequired == null || (bool)isEncryptionRequired) // if older server doesn't have this element in config, must validate
            {
                result = ValidateRsaPublicKeyBase64() && result;
            }

            return result;
        }
    }
}
