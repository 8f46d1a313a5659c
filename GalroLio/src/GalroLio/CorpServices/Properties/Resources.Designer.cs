namespace GalroLio.CorpServices.Properties
{
    /// <summary>
    /// The activation messages in Resources.resx. Those with {0} take the support email.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal Resources()
        {
        }

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("GalroLio.CorpServices.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        internal static string strActivationFailed => ResourceManager.GetString("strActivationFailed", Culture);

        internal static string strActivationFailed2 => ResourceManager.GetString("strActivationFailed2", Culture);

        internal static string strActivationFailed3 => ResourceManager.GetString("strActivationFailed3", Culture);

        internal static string strActivationFailedResetLimit => ResourceManager.GetString("strActivationFailedResetLimit", Culture);

        internal static string strActivationFailed_InvalidEmail => ResourceManager.GetString("strActivationFailed_InvalidEmail", Culture);

        internal static string strActivationLicenseExpired => ResourceManager.GetString("strActivationLicenseExpired", Culture);

        internal static string strErrorInLicenseActivation => ResourceManager.GetString("strErrorInLicenseActivation", Culture);

        internal static string strFreewareActivationFailed => ResourceManager.GetString("strFreewareActivationFailed", Culture);

        internal static string strFreewareRequestFailed => ResourceManager.GetString("strFreewareRequestFailed", Culture);

        internal static string strInvalidTrialActivationCode => ResourceManager.GetString("strInvalidTrialActivationCode", Culture);

        internal static string strLicenseActivationInvalidLicenseKey => ResourceManager.GetString("strLicenseActivationInvalidLicenseKey", Culture);

        internal static string strTrialKeyHasBeenAlreadyRequested => ResourceManager.GetString("strTrialKeyHasBeenAlreadyRequested", Culture);

        internal static string strTrialPeriodHasExpired => ResourceManager.GetString("strTrialPeriodHasExpired", Culture);

        internal static string strTrialRequestFailed => ResourceManager.GetString("strTrialRequestFailed", Culture);

        internal static string strYouSuccessfullyActivatedProduct => ResourceManager.GetString("strYouSuccessfullyActivatedProduct", Culture);
    }
}
