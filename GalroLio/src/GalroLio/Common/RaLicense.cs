using System;
using System.IO;
using GalroLio.CorpServices.Activation;

namespace GalroLio.Common
{
    /// <summary>
    /// The product's licence: its facts for BaseLicenseActivation, the licence file license.xml in
    /// the product's data folder, and RaLicenseSettings.
    /// </summary>
    public class RaLicense : BaseLicenseActivation
    {
        public static RaLicense Instance { get; } = new RaLicense();

        /// <summary>
        /// Set by a build of the product that offers no free activation; the text then stands where
        /// free activation would be offered.
        /// </summary>
        public static bool PreventActivationFree { get; set; }
        public static string ActivationFreeAlternative { get; set; }

        /// <summary>
        /// Raised by ActivationInfoUpdated, after the licence changed.
        /// </summary>
        public event EventHandler OnActivationInfoUpdated;

        /// <summary>
        /// The full feature set: a commercial licence or a running trial.
        /// </summary>
        public bool IsProMode => IsLicensed || IsTrial;

        public void ActivationInfoUpdated()
        {
            OnActivationInfoUpdated?.Invoke(this, EventArgs.Empty);
        }

        public override string GetProductId() => RaConfigStatic.ProductId;

        public override string GetProductVersion() => RaConfigStatic.ProductVersion.ToString();

        public override string GetSupportEmail() => RaConfigStatic.SupportEmail;

        public override string GetProductAlias() => RaConfigStatic.ProductAlias;

        public override string GetProductFamily() => RaConfigStatic.ProductFamily;

        /// <summary>
        /// The purchase page that the product-info service names; null when it doesn't answer.
        /// </summary>
        public override string GetBuyLink()
        {
            return ProductInformation.GetProductInfo(new ProductInfoParameters { ProductId = GetProductId(), Alias = GetProductAlias() })?.productPurchaseUrl;
        }

        public override ILicenseSettings GetLicenseSettings() => RaLicenseSettings.Instance;

        protected override string GetLicenseKeyFile() => Path.Combine(RaFolders.DataPath(), "license.xml");

        public override void SaveLicenseXml(string licenseXml)
        {
            Directory.CreateDirectory(RaFolders.DataPath());
            base.SaveLicenseXml(licenseXml);
        }
    }
}
