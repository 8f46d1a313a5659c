/*
 * Builds and checks the data an application exchanges with an activation service. Each product
 * subclasses AbstractLicenseActivation and supplies its identity, license state and settings
 * through abstract members, while the base class assembles XML payloads from those values.
 * Computer details, registered-user details, trial requests and activation requests are each built
 * as one element carrying attributes, turned into text through InnerXml and, in the Encrypted
 * variants, passed through EncryptUtils.EncryptData. GetOfflineActivationRequestEncrypted fills
 * any missing key and product values, then joins the encrypted activation request to the encrypted
 * computer information. Static helpers verify an RSA signature over text, test e-mail and GUID
 * strings, and map activation error flags to resource messages.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Net.Mail;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using C;
using GalroLio.CorpServices.Properties;

namespace GalroLio.CorpServices.Activation
{
    /// <summary>
    /// Abstract class that should be inherited by each application
    /// </summary>
    public abstract class AbstractLicenseActivation
    {
        /// <summary>
        /// Prefix for logger source names; for example, CheckSign logs under
        /// "License.Abstract.CheckSign".
        /// </summary>
        private const string ClsName = "License.Abstract";

        /// <summary>
        /// Determine if application is licensed
        /// </summary>
        /// <returns></returns>
        public abstract bool IsLicensed { get; }

        /// <summary>
        /// Get trial status
        /// </summary>
        /// <returns></returns>
        public abstract TrialCheckStatus GetTrialStatus();

        /// <summary>
        /// Determine if application is trial
        /// </summary>
        /// <returns></returns>
        public bool IsTrial => GetTrialStatus() == TrialCheckStatus.OK;

        /// <summary>
        /// Get the expiration date of current license/trial, null if never expires
        /// </summary>
        /// <returns></returns>
        public abstract DateTime? GetExpirationDate();

        /// <summary>
        /// Return URL to buy this product
        /// </summary>
        /// <returns></returns>
        public abstract string GetBuyLink();

        /// <summary>
        /// Return productId
        /// </summary>
        /// <returns></returns>
        public abstract string GetProductId();

        /// <summary>
        /// Return productVersion
        /// </summary>
        /// <returns></returns>
        public abstract string GetProductVersion();

        /// <summary>
        /// Get support email
        /// </summary>
        /// <returns></returns>
        public abstract string GetSupportEmail();

        /// <summary>
        /// Get product alias
        /// </summary>
        /// <returns></returns>
        public abstract string GetProductAlias();

        /// <summary>
        /// Get product family
        /// </summary>
        /// <returns></returns>
        public abstract string GetProductFamily();

        /// <summary>
        /// Default for products without feature entries: each call returns a new empty collection,
        /// so a caller can change it without affecting later calls.
        /// </summary>
        public virtual NameValueCollection GetLicenseFeatures()
        {
            return new NameValueCollection();
        }

        /// <summary>
        /// For internal use only
        /// </summary>
        /// <param name="data"></param>
        /// <param name="sign"></param>
        /// <returns></returns>
        public static bool CheckSign(string data, string sign)
        {
            bool retValue;
            try
            {
                // A sign that is not valid Base64 throws FormatException here, and the catch below
                // turns that into a logged false instead of an exception for the caller.
                byte[] bytes = Convert.FromBase64String(sign);
                const string crsPublicKeyStr = "<RSAKeyValue><Modulus>xn2Xlin9pfSf3W5nJs8ocMU5O0tZJ2E6UlzkPx2ALnQUZom5clhHNCxVuI4wdMS2sijMLU2KBauzkd6P6F0NJlJS6fMBLCzCmEx1vXgeNxyAHda+69Qoi0Blol3pQMQe+om+TiVyXp/ZEsRrXhHu47/eDX/IvIaNsnfPlW0P9f8=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
                using RSACryptoServiceProvider rsaProvider = new RSACryptoServiceProvider();
                using SHA1 sha1 = SHA1.Create();
                // Only a public modulus and exponent are loaded, so this provider can verify
                // signatures but cannot create them.
                rsaProvider.FromXmlString(crsPublicKeyStr);
                // The data is hashed with SHA-1 as UTF-16 bytes (Encoding.Unicode), so the signer
                // must have signed exactly those bytes; the same text signed as UTF-8 bytes would
                // fail verification.
                retValue = rsaProvider.VerifyData(Encoding.Unicode.GetBytes(data), sha1, bytes);
            }
            catch (Exception e)
            {
                // Every failure, whether decoding, key loading or verification, is logged and
                // reported as false, so false means either an invalid signature or an error.
                Logger.Error(ClsName + ".CheckSign", e);
                retValue = false;
            }

            return retValue;
        }


        /// <summary>
        /// Matches the 8-4-4-4-12 hexadecimal GUID layout in either letter case; the \b anchors
        /// stop a match inside a longer run of word characters, so an extra hex digit directly
        /// before the first group blocks a match at that spot.
        /// </summary>
        private static readonly Regex _guidRegex = new Regex(@"\b[A-F0-9]{8}(?:-[A-F0-9]{4}){3}-[A-F0-9]{12}\b", RegexOptions.IgnoreCase);

        public static bool IsEmailAddress(string value)
        {
            if (string.IsNullOrEmpty(value))
                return false;

            try
            {
                // MailAddress does the validation: its constructor throws on text it cannot parse,
                // and the new object is discarded. It also accepts a display name followed by an
                // address in angle brackets.
                new MailAddress(value);
                return true;
            }
            catch
            {
                // Every exception type is treated as "not an e-mail address".
                return false;
            }
        }

        public static bool IsGuid(string value)
        {
            if (string.IsNullOrEmpty(value))
                return false;

            // IsMatch is unanchored, so the GUID may appear anywhere in the text; "key
            // {3F2504E0-4F89-11D3-9A0C-0305E82C3301}" returns true.
            return _guidRegex.IsMatch(value);
        }

        protected static string GetOperatingSystemNameForMbs()
        {
            return CF.C().A();
        }

        protected virtual bool CallTrialConfirmUrl => true;

        protected void TrialCallConfirmUrl(string alias, string family, string hid, string email)
        {
            // The {0} placeholder in this template receives the encoded parameter string that
            // CallConfirmUrl builds.
            CallConfirmUrl("http://www.vendor.example/activation-thanks.aspx?c={0}", alias, family, hid, email);
        }

        protected void CallConfirmUrl(string url, string alias, string family, string hid, String email)
        {
            try
            {
                // Packs the four values into one semicolon-separated key=value string, for example
                // alias=a;family=f;sn=h;email=e.
                string customParam = $"alias={alias};family={family};sn={hid};email={email}";
                // The transformed string is escaped with Uri.EscapeDataString so it can sit inside
                // the URL query without breaking it.
                string customParamEnc = Uri.EscapeDataString(CZ.A(customParam, "bla-bla", false));
                // string.Format fills the url's {0} placeholder; a url without that placeholder
                // silently drops the parameter.
                CF.f().A(string.Format(url, customParamEnc), false);
            }
            catch (Exception e)
            {
                // Failures are logged and swallowed, so the caller never sees an exception from
                // this method.
                Logger.Error(ClsName + ".CallConfirmUrl", e);
            }
        }

        /// <summary>
        /// Get error message against specific error code
        /// </summary>
        /// <param name="errorCode"></param>
        /// <returns></returns>
        public string GetActivationErrorMessage(ActivationErrorCodes errorCode)
        {
            // Supplies the product's own support e-mail to the messages that include one.
            return GetActivationErrorMessage(errorCode, GetSupportEmail());
        }

        /// <summary>
        /// Get error message against specific error code
        /// </summary>
        /// <param name="errorCode"></param>
        /// <param name="supportEmail"></param>
        /// <returns></returns>
        protected static string GetActivationErrorMessage(ActivationErrorCodes errorCode, string supportEmail)
        {
            // The checks run in a fixed order and the first matching flag wins; for example, a
            // code with both EmailDoesNotMatch and UnexpectedError yields the invalid-email
            // message.
            if (errorCode.HasFlag(ActivationErrorCodes.EmailDoesNotMatch))
                return Resources.strActivationFailed_InvalidEmail;

            if (errorCode.HasFlag(ActivationErrorCodes.UnexpectedError))
                return string.Format(Resources.strActivationFailed, supportEmail);

            if (errorCode.HasFlag(ActivationErrorCodes.ResetLimitAchieved))
                return string.Format(Resources.strActivationFailedResetLimit, supportEmail);

            // Three different failure flags share a single message that includes the support
            // address.
            if (errorCode.HasFlag(ActivationErrorCodes.ErrorInCodeDecryption) ||
                errorCode.HasFlag(ActivationErrorCodes.LicenseKeyDoesNotExist) ||
                errorCode.HasFlag(ActivationErrorCodes.LicenseIsRefunded))
            {
                return string.Format(Resources.strActivationFailed2, supportEmail);
            }

            if (errorCode.HasFlag(ActivationErrorCodes.ProductDoesNotMatch))
                return string.Format(Resources.strActivationFailed3, supportEmail);

            if (errorCode.HasFlag(ActivationErrorCodes.ExpireDateIsSet))
                return string.Format(Resources.strActivationLicenseExpired);

            // Fallback for codes that match none of the flags above: the enum's own text is
            // inserted into the generic message, so unexpected combinations stay visible.
            return string.Format(Resources.strErrorInLicenseActivation, errorCode);
        }

        /// <summary>
        /// Return ProductId that should be used during activation. Seems to be relevant only for single edition application, 
        /// because for multi-edition this value is unpredictable from LicenseHelper
        /// See also: SupportedProductEditions property
        /// </summary>
        /// <returns></returns>
        protected virtual string GetActivationProductId()
        {
            // The default SupportedProductEditions holds exactly one edition, so this returns
            // GetProductId() unless an override lists more. Count is read directly, so the
            // property must not return null.
            if (SupportedProductEditions.Count == 1)
                return GetProductId();

            // With several editions, the Guid.Empty text is returned instead of any single
            // edition's id.
            return Guid.Empty.ToString();
        }

        /// <summary>
        /// Return ProductId that should be used for analytics of usage freeware editions.
        /// </summary>
        /// <returns></returns>
        public virtual string GetFreewareProductId()
        {
            return GetProductId();
        }

        /// <summary>
        /// Backing field for the lazily built default edition list; it stays null until
        /// SupportedProductEditions is first read.
        /// </summary>
        private IList<BaseProductEdition> _supportedProductEditions;

        /// <summary>
        /// Return list of supported product editions. If product supports only one edition - this function should return null or empty list
        /// </summary>
        public virtual IList<BaseProductEdition> SupportedProductEditions
        {
            get
            {
                // Built on first access and reused afterwards, so later reads return the same list
                // instance.
                if (_supportedProductEditions == null)
                {
                    _supportedProductEditions = new List<BaseProductEdition>
                    {
                        new BaseProductEdition {Id = GetProductId()}
                    };
                }

                return _supportedProductEditions;
            }
        }

        protected virtual XmlDocument GenerateInformationXml()
        {
            // Logger prefix; each failing step appends its own suffix, such as ".GetComputerIp".
            string prefix = $"{ClsName}.{nameof(GenerateInformationXml)}";
            string ipAddress = string.Empty;

            try
            {
                // Addresses are joined with ";". If the lookup throws, the error is logged and IP
                // stays empty rather than aborting the document.
                ipAddress = string.Join(";", NetworkHelper.GetInternalIpAddresses());
            }
            catch (Exception e)
            {
                Logger.Error(prefix + ".GetComputerIp", e);
            }

            // This call sits outside any try block, so an exception from it leaves
            // GenerateInformationXml, unlike the IP and MAC lookups. Its joined values become the
            // HDDID attribute.
            string hddid = string.Join(";", CF.C().C());

            List<string> macAddresses = new List<string>();
            try
            {
                // Enumeration errors are logged; addresses collected before the failure are kept.
                foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (nic.OperationalStatus == OperationalStatus.Up) //только активные сетевые подключения
                    {
                        // PhysicalAddress.ToString returns uppercase hex with no separators, such
                        // as "001A2B3C4D5E"; interfaces that are not up are skipped.
                        macAddresses.Add(nic.GetPhysicalAddress().ToString());
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error(prefix + ".GetMacAddress", e);
            }

            // Empty when no interface is up, which gives MACAddr="".
            string mac = string.Join(";", macAddresses.ToArray());
            string machineName = Environment.MachineName;

            XmlDocument xmlDoc = new XmlDocument();
            // The element is created in the "computerInfo" namespace, so its serialized form
            // carries that default namespace declaration.
            XmlNode nodeActivationInfo = xmlDoc.CreateNode(XmlNodeType.Element, "computerInfo", "computerInfo");
            XmlAttribute attrNameMachineName = xmlDoc.CreateAttribute("Name");
            attrNameMachineName.Value = machineName;
            nodeActivationInfo.Attributes.Append(attrNameMachineName);
            XmlAttribute attrNameIP = xmlDoc.CreateAttribute("IP");
            attrNameIP.Value = ipAddress;
            nodeActivationInfo.Attributes.Append(attrNameIP);
            XmlAttribute attrNameHDDID = xmlDoc.CreateAttribute("HDDID");
            attrNameHDDID.Value = hddid;
            nodeActivationInfo.Attributes.Append(attrNameHDDID);
            XmlAttribute attrNameMACAddress = xmlDoc.CreateAttribute("MACAddr");
            attrNameMACAddress.Value = mac;
            nodeActivationInfo.Attributes.Append(attrNameMACAddress);

            // On platforms other than Windows this attribute and SERVER_OS are left out entirely,
            // not written empty.
            if (OperatingSystem.IsWindows())
            {
                XmlAttribute attrDotNetFrameworkBitSet = xmlDoc.CreateAttribute("DOTNETFramework");
                // The framework value is cast to int and written in invariant culture, so the
                // attribute is plain digits on every locale.
                attrDotNetFrameworkBitSet.Value =
                    ((int)NetFramework.GetInstalledFrameworks()).ToString(CultureInfo.InvariantCulture);
                nodeActivationInfo.Attributes.Append(attrDotNetFrameworkBitSet);
            }

            XmlAttribute attrSocketsNumber = xmlDoc.CreateAttribute("SocketsNumber");
            // Written on every platform as the Count of the collection that call returns.
            attrSocketsNumber.Value = CF.C().D().Count.ToString();
            nodeActivationInfo.Attributes.Append(attrSocketsNumber);

            if (OperatingSystem.IsWindows())
            {
                XmlAttribute attrServerOs = xmlDoc.CreateAttribute("SERVER_OS");
                attrServerOs.Value = CF.C().b()
                    .ToString();
                nodeActivationInfo.Attributes.Append(attrServerOs);
            }

            // Attributes serialize in append order: Name, IP, HDDID, MACAddr, DOTNETFramework
            // (Windows only), SocketsNumber, SERVER_OS (Windows only).
            xmlDoc.AppendChild(nodeActivationInfo);
            return xmlDoc;
        }

        protected string GenerateInformationString()
        {
            // InnerXml here is only the root element's markup, with no XML declaration because
            // none was added.
            return GenerateInformationXml().InnerXml;
        }

        protected string GenerateInformationStringEncrypted()
        {
            return EncryptUtils.EncryptData(GenerateInformationString());
        }

        public static XmlDocument GenerateRegisteredUserInformationXml(string productId, string userName, string email)
        {
            XmlDocument xmlDoc = new XmlDocument();
            // Same pattern as the computer document: one userInfo element in its own namespace,
            // with every value stored as an attribute.
            XmlNode nodeActivationInfo = xmlDoc.CreateNode(XmlNodeType.Element, "userInfo", "userInfo");
            XmlAttribute attribute1 = xmlDoc.CreateAttribute("UserName");
            attribute1.Value = userName;
            nodeActivationInfo.Attributes.Append(attribute1);

            XmlAttribute attribute2 = xmlDoc.CreateAttribute("Email");
            attribute2.Value = email;
            nodeActivationInfo.Attributes.Append(attribute2);

            XmlAttribute attrProductId = xmlDoc.CreateAttribute("ProductID");
            attrProductId.Value = productId;
            nodeActivationInfo.Attributes.Append(attrProductId);

            XmlAttribute attrBuildNumber = xmlDoc.CreateAttribute("BuildNumber");
            // BuildNumber is always written and always empty.
            attrBuildNumber.Value = string.Empty;
            nodeActivationInfo.Attributes.Append(attrBuildNumber);

            xmlDoc.AppendChild(nodeActivationInfo);
            return xmlDoc;
        }


        public static string GenerateRegisteredUserInformationString(string productId, string userName, string email)
        {
            return GenerateRegisteredUserInformationXml(productId, userName, email).InnerXml;
        }

        public static string GenerateRegisteredUserInformationStringEncrypted(string productId, string userName, string email)
        {
            return EncryptUtils.EncryptData(GenerateRegisteredUserInformationString(productId, userName, email));
        }

        public static XmlDocument GenerateTrialCodeXml(string productId, string hardwareId, DateTime date, bool invariantCulture = true)
        {
            string methodName = $"{ClsName}.GenerateTrialCode";

            XmlDocument xmlDoc = new XmlDocument();
            XmlNode nodeActivationInfo = xmlDoc.CreateNode(XmlNodeType.Element, "trialInfo", "trialInfo");

            if (nodeActivationInfo.Attributes == null)
            {
                string msg = methodName + ": NodeActivationInfo.Attributes is null";
                Logger.Error(msg);
                throw new Exception(msg);
            }

            XmlAttribute attribute1 = xmlDoc.CreateAttribute("DateRequested");
            // Invariant culture gives locale-independent month/day/year text with 24-hour time.
            // The other branch uses the current culture, so the text varies by machine locale and
            // must be parsed with that same culture.
            if (invariantCulture)
            {
                Logger.Debug(methodName + ": convert date to string InvariantCulture");
                attribute1.Value = date.ToString(CultureInfo.InvariantCulture);
            }
            else
            {
                Logger.Debug(methodName + ": convert date to string");
                attribute1.Value = date.ToString();
            }
            nodeActivationInfo.Attributes.Append(attribute1);

            XmlAttribute attrProductId = xmlDoc.CreateAttribute("ProductID");
            attrProductId.Value = productId;
            nodeActivationInfo.Attributes.Append(attrProductId);

            XmlAttribute attrSerial = xmlDoc.CreateAttribute("Serial");
            // The hardware id is stored under the attribute name Serial.
            attrSerial.Value = hardwareId;
            nodeActivationInfo.Attributes.Append(attrSerial);

            xmlDoc.AppendChild(nodeActivationInfo);
            return xmlDoc;
        }

        public static string GenerateTrialCodeString(string productId, string hardwareId, DateTime date, bool invariantCulture = true)
        {
            return GenerateTrialCodeXml(productId, hardwareId, date, invariantCulture).InnerXml;
        }

        protected XmlDocument GenerateActivationCodeXml(OfflineActivationParameters parameters)
        {
            // Trial by default, overwritten for commercial or freeware
            string licenseType = "Trial";
            // A local copy, so it can be blanked without changing parameters.Email.
            string email = parameters.Email;

            XmlDocument xmlDoc = new XmlDocument();
            XmlNode nodeActivationInfo = xmlDoc.CreateNode(XmlNodeType.Element, "activationInfo", "activationInfo");

            if (!string.IsNullOrEmpty(parameters.TrialActivationCode))
            {
                XmlAttribute attribute1 = xmlDoc.CreateAttribute("TrialActivationCode");
                attribute1.Value = parameters.TrialActivationCode;
                nodeActivationInfo.Attributes.Append(attribute1);
                // When a trial activation code is present, the Email attribute is still written
                // but left empty.
                email = string.Empty;
            }

            XmlAttribute pcNodeEmail = xmlDoc.CreateAttribute("Email");
            pcNodeEmail.Value = email;
            nodeActivationInfo.Attributes.Append(pcNodeEmail);

            // Source is left out entirely, not written empty, when no alias is given.
            if (!string.IsNullOrEmpty(parameters.SourceAlias))
            {
                XmlAttribute pcNodeSource = xmlDoc.CreateAttribute("Source");
                pcNodeSource.Value = parameters.SourceAlias;
                nodeActivationInfo.Attributes.Append(pcNodeSource);
            }

            XmlAttribute attrProductId = xmlDoc.CreateAttribute("ProductID");
            attrProductId.Value = parameters.ProductId;
            nodeActivationInfo.Attributes.Append(attrProductId);

            XmlAttribute attrProductVersion = xmlDoc.CreateAttribute("ProductVersion");
            // The version comes from the subclass, not from parameters.
            attrProductVersion.Value = GetProductVersion();
            nodeActivationInfo.Attributes.Append(attrProductVersion);

            if (!string.IsNullOrEmpty(parameters.ActivationKey))
            {
                XmlAttribute attrLicenseKey = xmlDoc.CreateAttribute("LicenseKey");
                attrLicenseKey.Value = parameters.ActivationKey;
                nodeActivationInfo.Attributes.Append(attrLicenseKey);

                // Only a key that parses as a GUID other than Guid.Empty marks the request
                // Commercial. The Guid.Empty text filled in by
                // GetOfflineActivationRequestEncrypted is still written as LicenseKey but leaves
                // the type Trial, and so does any key that is not a GUID.
                if (Guid.TryParse(parameters.ActivationKey, out Guid result) &&
                    result != Guid.Empty)
                {
                    licenseType = "Commercial";
                }
            }

            XmlAttribute attrHDDID = xmlDoc.CreateAttribute("Serial");
            attrHDDID.Value = HardwareId.GetValue();
            nodeActivationInfo.Attributes.Append(attrHDDID);

            // Checked last, so Freeware overrides Commercial even when a valid key was given.
            if (parameters.IsFreeware)
            {
                licenseType = "Freeware";
            }

            // Whatever the variable's name, this is the LicenseType attribute, the last one
            // written.
            XmlAttribute attrDateRequested = xmlDoc.CreateAttribute("LicenseType");
            attrDateRequested.Value = licenseType;
            nodeActivationInfo.Attributes.Append(attrDateRequested);

            xmlDoc.AppendChild(nodeActivationInfo);
            return xmlDoc;
        }


        protected string GenerateActivationCode(OfflineActivationParameters parameters)
        {
            return GenerateActivationCodeXml(parameters).InnerXml;
        }

        protected string GenerateActivationCodeEncrypted(OfflineActivationParameters parameters)
        {
            return EncryptUtils.EncryptData(GenerateActivationCode(parameters));
        }

        public string GetOfflineActivationRequestEncrypted(OfflineActivationParameters parameters)
        {
            // Missing values are filled on the parameters object before building, so the request
            // always has LicenseKey and ProductID; an empty key becomes the Guid.Empty text.
            if (string.IsNullOrEmpty(parameters.ActivationKey))
                parameters.ActivationKey = Guid.Empty.ToString();

            if (string.IsNullOrEmpty(parameters.ProductId))
                parameters.ProductId = GetActivationProductId();

            // The result is two encrypted parts joined by one "|", with the activation request
            // first and the computer information second.
            return GenerateActivationCodeEncrypted(parameters) + "|" + GenerateInformationStringEncrypted();
        }

        public abstract ILicenseSettings GetLicenseSettings();

    }
}
