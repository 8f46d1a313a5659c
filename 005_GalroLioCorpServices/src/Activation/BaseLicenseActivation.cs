/*
 * Checks, activates and releases product licenses for a desktop client. The license XML is read
 * from a key file, parsed and signature-checked into a CurrentLicenseDetails object, and that
 * object is cached. A commercial key, a trial or a freeware license can be requested from a SOAP
 * activation service. Any successful activation goes through UpdateCurrentLicense, which saves the
 * XML, forces the cache to reload and copies the email and key into the license settings. Most
 * public queries read the cached details. GetCurrentLicenseDetails may itself start a commercial,
 * freeware or trial activation when the stored license fails its checks.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Xml;
using GalroLio.CorpServices.Activation.WebServices.A6;
using GalroLio.CorpServices.Activation.WebServices.A7;
using GalroLio.CorpServices.Activation.WebServices.Reg;
using GalroLio.CorpServices.Properties;

namespace GalroLio.CorpServices.Activation;

public abstract class BaseLicenseActivation : AbstractLicenseActivation
{
	/// <summary>
	/// Parsed view of one license XML; CheckLicenseXml fills it and GetCurrentLicenseDetails then
	/// sets IsLicense and TrialStatus according to the license type.
	/// </summary>
	protected class CurrentLicenseDetails
	{
		public bool IsLicense { get; set; }

		public bool IsTrial { get; set; }

		public bool IsFreeware { get; set; }

		public DateTime? ExpirationDate { get; set; }

		public DateTime CreateDate { get; set; }

		public string ErrorMessage { get; set; }

		public Guid ProductId { get; set; }

		public string ReturnVal { get; set; }

		public string Signature { get; set; }

		public string UserEmail { get; set; }

		public string LicenseKey { get; set; }

		private DateTime _maintenanceExpires = DateTime.MinValue;

		/// <summary>
		/// While the value is still DateTime.MinValue, the create date is returned instead. So a
		/// license with no MaintenanceExpires element reports its Created date, or MinValue if that
		/// is missing too.
		/// </summary>
		public DateTime MaintenanceExpires
		{
			get
			{
				if (!_maintenanceExpires.Equals(DateTime.MinValue))
				{
					return _maintenanceExpires;
				}
				return CreateDate;
			}
			set
			{
				_maintenanceExpires = value;
			}
		}

		/// <summary>
		/// True when the license is any of commercial, trial or freeware; expiry is checked
		/// separately by IsExpired.
		/// </summary>
		public bool LicenseIsValid
		{
			get
			{
				if (!IsLicense && !IsTrial)
				{
					return IsFreeware;
				}
				return true;
			}
		}

		/// <summary>
		/// A license without an expiration date never expires.
		/// </summary>
		public bool IsExpired
		{
			get
			{
				if (ExpirationDate.HasValue)
				{
					return ExpirationDate.Value < DateTime.Now;
				}
				return false;
			}
		}

		public TrialCheckStatus TrialStatus { get; set; }

		public NameValueCollection Features { get; set; }

		public string TrialActivationCode { get; set; }

		/// <summary>
		/// Empty strings and an empty feature collection let callers read ReturnVal, Signature and
		/// Features even when parsing stops early.
		/// </summary>
		public CurrentLicenseDetails()
		{
			CreateDate = DateTime.MinValue;
			Features = new NameValueCollection();
			TrialStatus = TrialCheckStatus.NotExists;
			ReturnVal = string.Empty;
			Signature = string.Empty;
		}
	}

	private const string ClsName = "License.Base";

	/// <summary>
	/// Cached result of the last check; null means the next GetCurrentLicenseDetails call re-reads
	/// the license.
	/// </summary>
	private CurrentLicenseDetails _currentLicenseDetails;

	/// <summary>
	/// Cached license file text, filled by GetLicenseXml and SaveLicenseXml and cleared by
	/// ClearCachedLicenseInfo.
	/// </summary>
	private string _licenseXml;

	/// <summary>
	/// Static, so the cached registration result is shared by every instance until ClearRegistered
	/// resets it.
	/// </summary>
	private static bool? _isRegistered;

	protected abstract string GetLicenseKeyFile();

	/// <summary>
	/// Main function.
	/// Request product activation. 
	/// </summary>
	/// <param name="email">User email</param>
	/// <param name="activationKey">Activation key</param>
	/// <param name="message">Returned message</param>
	/// <returns>true - if product successfully activated</returns>
	public bool ActivateLicense(string email, string activationKey, out string message)
	{
		string clsMethod = ClsName + ".ActivateLicense";
		GalroLio.Log.Logger.Notice(clsMethod);
		Guid temp;
		bool activated;
		// The key must parse as a GUID before any network call is made.
		if (!Guid.TryParse(activationKey, out temp))
		{
			GalroLio.Log.Logger.Error(clsMethod + ": invalid key format");
			message = Resources.strLicenseActivationInvalidLicenseKey;
			return false;
		}

		// A null result is reported as a key that does not exist.
		var productInfo = ProductInformation.GetProductInfo(new ProductInfoParameters { LicenseActivateKey = activationKey });
		if (productInfo == null)
		{
			GalroLio.Log.Logger.Error(clsMethod + ": failed to get product info");
			message = GetActivationErrorMessage(ActivationErrorCodes.LicenseKeyDoesNotExist);
			return false;
		}

		var productId = productInfo.productID;
		if (!IsProductIdSupported(productId.ToString()))
		{
			GalroLio.Log.Logger.Error($"{clsMethod}: product {productInfo.productID} not supported; supported: {string.Join("; ", SupportedProductEditions.Select(pi => pi.Id))}, email: {email}");
			message = GetActivationErrorMessage(ActivationErrorCodes.ProductDoesNotMatch);
			return false;
		}

		activated = false;
		using var activation = new Activation7SoapClient();
		// ProductId is sent as the empty GUID; the product is identified by the activation key,
		// which was checked above against the supported editions.
		var activationParams = new OfflineActivationParameters
		{
			Email = email,
			ActivationKey = activationKey,
			ProductId = Guid.Empty.ToString()
		};
		var encryptedParams = GenerateActivationCodeEncrypted(activationParams);
		var informationString = GenerateInformationStringEncrypted();

		int errCode;
		CommercialLicense licInfo = activation.ActivateLicense(encryptedParams, informationString, out errCode);
		// Bit 0x80 is cleared before the test, so a code of exactly 0x80 counts as success while
		// 0x81 fails, because 0x81 & ~0x80 = 1.
		if ((errCode & ~0x80) > 0)
		{
			GalroLio.Log.Logger.Error($"{clsMethod} failed: error code: {errCode}");
			message = GetActivationErrorMessage((ActivationErrorCodes)errCode);
			return activated;
		}

		CurrentLicenseDetails details;
		// The returned XML is checked with the full rules (version, signature, expiry) before it
		// is saved, so a rejected license never reaches the key file.
		if (!CheckLicenseXml(licInfo.LicenseXML, out details))
		{
			GalroLio.Log.Logger.Error(clsMethod + ".CheckLicenseXml failed");
			message = GetActivationErrorMessage(ActivationErrorCodes.UnexpectedError);
			return activated;
		}

		GalroLio.Log.Logger.Notice(clsMethod + ": success. Feature set: " + licInfo.FeatureSet);
		// Saves the XML and refreshes the cache, so IsLicensed below reflects the new license. A
		// trial or freeware XML leaves IsLicense false and yields the failure message.
		UpdateCurrentLicense(licInfo.LicenseXML);
		activated = IsLicensed;
		if (!activated)
		{
			GalroLio.Log.Logger.Error($"{clsMethod} failed: error code: {errCode}");
		}
		message = (activated ? Resources.strYouSuccessfullyActivatedProduct : string.Format(Resources.strActivationFailed, GetSupportEmail()));
		return activated;
	}

	public bool ActivateOffline(string offlineLicenseXml, out string message)
	{
		message = string.Empty;
		CurrentLicenseDetails details;
		// On failure the details are still returned, so the product ID and expiry that were parsed
		// before the failing step choose the message. Other failures leave message empty.
		if (CheckLicenseXml(offlineLicenseXml, out details))
		{
			UpdateCurrentLicense(offlineLicenseXml);
			return true;
		}
		if (!IsProductIdSupported(details.ProductId.ToString()))
		{
			message = GetActivationErrorMessage(ActivationErrorCodes.ProductDoesNotMatch);
		}
		else if (details.IsExpired)
		{
			message = (details.IsTrial ? Resources.strTrialPeriodHasExpired : GetActivationErrorMessage(ActivationErrorCodes.ExpireDateIsSet));
		}
		return false;
	}

	/// <summary>
	/// Uses the stored email and the current product ID, and asks for the confirmation page after
	/// success.
	/// </summary>
	public bool ActivateTrial()
	{
		var parameters = new ActivationParameters
		{
			ProductId = GetProductId(),
			Email = GetLicenseSettings().UserEmail,
			ShowThanksForActivation = true
		};
		return ActivateTrial(parameters);
	}

	public bool ActivateTrial(ActivationParameters parameters)
	{
		string clsMethod = ClsName + ".ActivateTrial";
		GalroLio.Log.Logger.Notice(clsMethod);
		bool flag = false;
		// Read before the request because UpdateCurrentLicense replaces the cached details. The
		// confirmation call below fires only when no trial existed beforehand.
		TrialCheckStatus trialStatus = GetTrialStatus();
		using (var activationWs = new Activation7SoapClient())
		{
			string encryptedParams = GenerateActivationCodeEncrypted(parameters.GetOfflineActivationParameters());
			string informationString = GenerateInformationStringEncrypted();
			int errCode;
			TrialLicense trialLicense = activationWs.RequestTrial(encryptedParams, informationString, out errCode);
			if (errCode != 0)
			{
				GalroLio.Log.Logger.Error($"{clsMethod} failed: error code: {errCode}");
				// Error bits are tested in order 0x800, 0x400, then 1, so a code carrying several
				// of them gets the first matching message.
				if ((errCode & 0x800) == 2048)
				{
					parameters.OutMessage = Resources.strInvalidTrialActivationCode;
				}
				else if ((errCode & 0x400) == 1024)
				{
					parameters.OutMessage = Resources.strTrialPeriodHasExpired;
				}
				else if ((errCode & 1) == 1)
				{
					parameters.OutMessage = string.Format(Resources.strTrialKeyHasBeenAlreadyRequested, GetSupportEmail());
				}
				else
				{
					parameters.OutMessage = GetActivationErrorMessage((ActivationErrorCodes)errCode, GetSupportEmail());
				}
			}
			else
			{
				// Sets flag to the check result and tests it in one step; licenseDetails is used
				// in both branches.
				if (!(flag = CheckLicenseXml(trialLicense.LicenseXML, out var licenseDetails)))
				{
					// An expiry date parsed from a rejected trial is passed back so the caller can
					// report it; GetCurrentLicenseDetails uses it to set the Expired status.
					parameters.OutExpireDate = licenseDetails.ExpirationDate;
					if (parameters.OutExpireDate.HasValue && parameters.OutExpireDate.Value < DateTime.Now)
					{
						parameters.OutMessage = Resources.strTrialPeriodHasExpired;
						GalroLio.Log.Logger.Error(clsMethod + ".CheckLicenseXml failed: trial period has expired");
					}
					else
					{
						parameters.OutMessage = string.Format(Resources.strTrialRequestFailed, GetSupportEmail());
						GalroLio.Log.Logger.Error(clsMethod + ".CheckLicenseXml failed");
					}
				}
				else
				{
					GalroLio.Log.Logger.Notice(clsMethod + ": success, feature set: " + trialLicense.FeatureSet);
					UpdateCurrentLicense(trialLicense.LicenseXML);
					flag = true;
					parameters.OutMessage = Resources.strYouSuccessfullyActivatedProduct;
					if (parameters.ShowThanksForActivation && CallTrialConfirmUrl && trialStatus == TrialCheckStatus.NotExists)
					{
						TrialCallConfirmUrl(GetProductAlias(), GetProductFamily(), HardwareId.GetValue(), licenseDetails.UserEmail);
					}
				}
			}
			return flag;
		}
	}

	public virtual bool ActivateFreeware(ActivationParameters parameters)
	{
		string clsMethod = ClsName + ".ActivateFreeware";
		GalroLio.Log.Logger.Notice(clsMethod);
		bool flag = false;
		using (var activationWs = new Activation7SoapClient())
		{
			string encryptedParams = GenerateActivationCodeEncrypted(parameters.GetOfflineActivationParameters());
			string informationString = GenerateInformationStringEncrypted();
			// Cleared up front so a caller never sees an expiry date from an earlier call after a
			// service error.
			parameters.OutExpireDate = null;
			int errCode;
			FreewareLicense freewareLicense = activationWs.RequestFreeware(encryptedParams, informationString, out errCode);
			if (errCode != 0)
			{
				GalroLio.Log.Logger.Error($"{clsMethod} failed: error code: {errCode}");
				// Bits 0x800 and 1 are tested in that order, the same as for trials; there is no
				// 0x400 case here.
				if ((errCode & 0x800) == 2048)
				{
					parameters.OutMessage = Resources.strInvalidTrialActivationCode;
				}
				else if ((errCode & 1) == 1)
				{
					parameters.OutMessage = string.Format(Resources.strFreewareActivationFailed, GetSupportEmail());
				}
				else
				{
					parameters.OutMessage = GetActivationErrorMessage((ActivationErrorCodes)errCode, GetSupportEmail());
				}
			}
			else
			{
				if (!(flag = CheckLicenseXml(freewareLicense.LicenseXML, out var licenseDetails)))
				{
					parameters.OutExpireDate = licenseDetails.ExpirationDate;
					parameters.OutMessage = string.Format(Resources.strFreewareRequestFailed, GetSupportEmail());
					GalroLio.Log.Logger.Error(clsMethod + ".CheckLicenseXml failed");
				}
				else
				{
					GalroLio.Log.Logger.Notice(clsMethod + ": success");
					UpdateCurrentLicense(freewareLicense.LicenseXML);
					flag = true;
					parameters.OutMessage = Resources.strYouSuccessfullyActivatedProduct;
					// Unlike the trial path, the earlier trial status is not checked here, so
					// every successful freeware activation with ShowThanksForActivation set calls
					// the confirmation URL.
					if (parameters.ShowThanksForActivation && CallTrialConfirmUrl)
					{
						CallConfirmUrl("https://www.vendor.example/freeware-activation-thanks.aspx?c={0}", GetProductAlias(), GetProductFamily(), HardwareId.GetValue(), licenseDetails.UserEmail);
					}
				}
			}
			return flag;
		}
	}

	/// <summary>
	/// Main function.
	/// Request to release current license.
	/// </summary>
	public ActivationErrorCodes ReleaseLicense()
	{
		return ReleaseLicenseByParameters();
	}

	/// <summary>
	/// With no parameters, the stored email and activation key identify the license to release.
	/// </summary>
	protected ActivationErrorCodes ReleaseLicenseByParameters(OfflineActivationParameters parameters = null)
	{
		var clsMethod = ClsName + ".ReleaseLicense";
		var activationParameters = parameters ?? new OfflineActivationParameters
		{
			Email = GetLicenseSettings().UserEmail,
			ActivationKey = GetLicenseSettings().ActivateKey
		};
		GalroLio.Log.Logger.Notice($"{clsMethod} for {activationParameters.Email}");
		var text = GenerateActivationCodeEncrypted(activationParameters);
		using var activation6SoapClient = new Activation6SoapClient(Activation6SoapClient.EndpointConfiguration.Activation6Soap);
		// The message includes the product version so the service can log which build released the
		// license.
		var activationErrorCodes = (ActivationErrorCodes)activation6SoapClient.ReleaseLicenseActivation(text, "Released by user. Build: " + GetProductVersion());
		// NothingToReset is treated as success: it is logged as a warning and local license data
		// is still cleared. Any other non-zero code returns early and leaves the local license
		// intact.
		if (activationErrorCodes != 0)
		{
			if (activationErrorCodes != ActivationErrorCodes.NothingToReset)
			{
				GalroLio.Log.Logger.Error($"{clsMethod} failed, error code: {activationErrorCodes}");
				return activationErrorCodes;
			}
			GalroLio.Log.Logger.Warn($"{clsMethod}: {activationErrorCodes}");
		}
		// Clears the key and saves the settings, deletes the key file, then drops both caches so
		// the next query re-reads from disk and finds no license.
		GetLicenseSettings().ActivateKey = string.Empty;
		GetLicenseSettings().Save();
		DeleteLicenseKeyFile();
		ClearCachedLicenseInfo();
		return activationErrorCodes;
	}

	/// <summary>
	/// Reads cached details without forcing a reload or activating an expired license; the getters
	/// below do the same.
	/// </summary>
	public override bool IsLicensed => GetCurrentLicenseDetails(tryToActivateExpired: false, force: false).IsLicense;

	[System.Xml.Serialization.XmlIgnore]
	public string LicenseProductId
	{
		get
		{
			// An unsupported product ID, including the empty GUID of a failed parse, is reported
			// as the empty GUID string.
			var licenseId = GetCurrentLicenseDetails(tryToActivateExpired: false, force: false).ProductId.ToString();
			if (!IsProductIdSupported(licenseId))
			{
				licenseId = Guid.Empty.ToString();
			}
			return licenseId;
		}
	}

	public DateTime GetCreateDate()
	{
		return GetCurrentLicenseDetails(tryToActivateExpired: false, force: false).CreateDate;
	}

	/// <summary>
	/// Main function.
	/// Returns maintenance expiration date from current license.
	/// </summary>
	/// <returns>Maintenance expiration date</returns>
	public DateTime GetMaintenanceExpires()
	{
		return GetCurrentLicenseDetails(tryToActivateExpired: false, force: false).MaintenanceExpires;
	}

	public override NameValueCollection GetLicenseFeatures()
	{
		return GetCurrentLicenseDetails(tryToActivateExpired: false, force: false).Features;
	}

	public virtual string GetTrialActivationCode()
	{
		return GetCurrentLicenseDetails(tryToActivateExpired: false, force: false).TrialActivationCode;
	}

	public override DateTime? GetExpirationDate()
	{
		return GetCurrentLicenseDetails(tryToActivateExpired: false, force: false).ExpirationDate;
	}

	public int TrialDaysLeft()
	{
		if (!IsTrial)
		{
			return 0;
		}
		DateTime? expirationDate = GetExpirationDate();
		if (!expirationDate.HasValue)
		{
			return 0;
		}
		// TotalDays is truncated toward zero and one is added, so a partial day counts as a whole
		// day: 2.5 days left gives 2 + 1 = 3.
		return (int)expirationDate.Value.Subtract(DateTime.Now).TotalDays + 1;
	}

	public bool IsExpired => GetCurrentLicenseDetails(tryToActivateExpired: false, force: false).IsExpired;

	public override TrialCheckStatus GetTrialStatus()
	{
		return GetCurrentLicenseDetails(tryToActivateExpired: false, force: false).TrialStatus;
	}

	/// <summary>
	/// Forces a reload and allows activation attempts even for an expired license, unlike
	/// GetTrialStatus, which only reads the cache.
	/// </summary>
	public TrialCheckStatus CheckAndActivateTrialKey()
	{
		return GetCurrentLicenseDetails(tryToActivateExpired: true, force: true).TrialStatus;
	}

	protected CurrentLicenseDetails GetCurrentLicenseDetails(bool force)
	{
		return GetCurrentLicenseDetails(tryToActivateExpired: true, force);
	}

	/// <summary>
	/// Unless forced, returns the cached details. Otherwise it checks the stored XML and, if that
	/// fails, tries in turn the stored commercial key, then freeware when IsFreeWare is true, then
	/// a trial when no key is stored. Activation calls UpdateCurrentLicense, which calls back into
	/// this method with force set and replaces _currentLicenseDetails, so the field is re-read
	/// after each activation. For a valid license the final block makes the three type flags
	/// exclusive and sets TrialStatus.
	/// </summary>
	protected virtual CurrentLicenseDetails GetCurrentLicenseDetails(bool tryToActivateExpired, bool force)
	{
		string clsMethod = ClsName + ".GetCurrentLicenseDetails";
		if (!force && _currentLicenseDetails != null)
		{
			return _currentLicenseDetails;
		}
		// Replaces the cached details even when the check fails, so the failure's parsed data,
		// such as the expiry date, is available below.
		var valid = CheckLicenseXml(out _currentLicenseDetails);
		var activateKey = GetLicenseSettings().ActivateKey;
		var email = GetLicenseSettings().UserEmail;
		if (!valid)
		{
			// With tryToActivateExpired false, an expired license is not re-activated through the
			// stored key.
			if (tryToActivateExpired || !_currentLicenseDetails.IsExpired)
			{
				if (!string.IsNullOrEmpty(activateKey))
				{
					GalroLio.Log.Logger.Notice(clsMethod + ": activate by known activation key required");
					string msg;
					// The details are re-checked only on success, but the message is stored either
					// way; on success it is the "activated" text.
					if (ActivateLicense(email, activateKey, out msg))
					{
						valid = CheckLicenseXml(out _currentLicenseDetails);
					}
					_currentLicenseDetails.ErrorMessage = msg;
				}
			}
		}
		// Freeware products return from this branch, so the trial logic and the final type
		// classification below are skipped. Without an email no request is made and the error
		// message is cleared.
		if (!valid && IsFreeWare)
		{
			if (string.IsNullOrEmpty(email))
			{
				_currentLicenseDetails.ErrorMessage = null;
			}
			else
			{
				GalroLio.Log.Logger.Notice(clsMethod + ": activate freeware required");
				var freewareParams = new ActivationParameters
				{
					Email = email,
					ProductId = GetFreewareProductId(),
					IsFreeware = true
				};
				if (ActivateFreeware(freewareParams))
				{
					CheckLicenseXml(out _currentLicenseDetails);
					_currentLicenseDetails.ErrorMessage = freewareParams.OutMessage;
				}
				else
				{
					_currentLicenseDetails.ErrorMessage = null;
				}
			}
			return _currentLicenseDetails;
		}
		if (!valid)
		{
			if (string.IsNullOrEmpty(activateKey))
			{
				// Without force, a trial is requested only if a license file already exists. A
				// forced call with no file may request a first trial. An empty product GUID always
				// blocks the request.
				bool flag = !force && string.IsNullOrEmpty(GetLicenseXml());
				if (string.Compare(GetProductId(), Guid.Empty.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
				{
					flag = true;
				}
				if (flag)
				{
					GalroLio.Log.Logger.Notice(clsMethod + ": activate trial cancelled, was not requested before");
					_currentLicenseDetails.TrialStatus = TrialCheckStatus.NotExists;
				}
				else
				{
					GalroLio.Log.Logger.Notice(clsMethod + ": activate trial required");
					var trialParams = new ActivationParameters
					{
						Email = email,
						ProductId = GetProductId(),
						ShowThanksForActivation = false
					};
					// Because of &&, an expired license with tryToActivateExpired false skips the
					// request and goes straight to the failure handling.
					if ((tryToActivateExpired || !_currentLicenseDetails.IsExpired) && ActivateTrial(trialParams))
					{
						valid = CheckLicenseXml(out _currentLicenseDetails);
					}
					else
					{
						if (!string.IsNullOrEmpty(trialParams.OutMessage))
						{
							_currentLicenseDetails.ErrorMessage = trialParams.OutMessage;
						}
						// The failure status is chosen in order: a missing hardware ID gives
						// HIDError, an expiry date from the rejected trial gives Expired, and
						// anything else gives Failed.
						if (string.IsNullOrEmpty(HardwareId.GetValue()))
						{
							GalroLio.Log.Logger.Error(clsMethod + ": hardware id error");
							_currentLicenseDetails.TrialStatus = TrialCheckStatus.HIDError;
						}
						else if (trialParams.OutExpireDate.HasValue)
						{
							GalroLio.Log.Logger.Notice(clsMethod + ": trial license valid until " + trialParams.OutExpireDate.Value.ToLocalTime().ToLongDateString());
							_currentLicenseDetails.TrialStatus = TrialCheckStatus.Expired;
							_currentLicenseDetails.ExpirationDate = trialParams.OutExpireDate;
						}
						else
						{
							GalroLio.Log.Logger.Error(clsMethod + ": trial license key is invalid");
							_currentLicenseDetails.TrialStatus = TrialCheckStatus.Failed;
						}
					}
				}
			}
		}
		// Trial wins over freeware, and only a license of neither type is marked as commercial
		// (IsLicense true).
		if (valid)
		{
			if (_currentLicenseDetails.IsTrial)
			{
				_currentLicenseDetails.IsLicense = false;
				_currentLicenseDetails.IsFreeware = false;
				_currentLicenseDetails.TrialStatus = TrialCheckStatus.OK;
			}
			else if (_currentLicenseDetails.IsFreeware)
			{
				_currentLicenseDetails.IsLicense = false;
				_currentLicenseDetails.TrialStatus = TrialCheckStatus.NotExists;
			}
			else
			{
				_currentLicenseDetails.IsLicense = true;
				_currentLicenseDetails.IsFreeware = false;
				_currentLicenseDetails.TrialStatus = TrialCheckStatus.NotExists;
			}
		}
		return _currentLicenseDetails;
	}

	protected virtual bool CheckLicenseXml(out CurrentLicenseDetails licenseDetails)
	{
		return CheckLicenseXml(GetLicenseXml(), out licenseDetails);
	}

	/// <summary>
	/// Parses licenseXml into new details and returns whether it is usable. Any missing required
	/// element, unsupported product, bad date or mismatch returns false, with the fields read so
	/// far left filled. When isCurrentProductLicense is false, the version, signature and expiry
	/// checks are skipped. Malformed XML or a ProductID that is not a GUID throws instead of
	/// returning false.
	/// </summary>
	protected bool CheckLicenseXml(string licenseXml, out CurrentLicenseDetails licenseDetails, bool isCurrentProductLicense = true)
	{
		// A fresh object every call, so a failed check never carries over data from an earlier
		// license.
		licenseDetails = new CurrentLicenseDetails();
		if (string.IsNullOrEmpty(licenseXml))
		{
			return false;
		}
		CurrentLicenseDetails currentLicenseDetails = licenseDetails;
		DateTime? expirationDate = null;
		currentLicenseDetails.ExpirationDate = expirationDate;
		licenseDetails.IsTrial = false;
		licenseDetails.IsFreeware = false;
		licenseDetails.CreateDate = DateTime.MinValue;
		var licenseXmlDoc = new XmlDocument();
		licenseXmlDoc.LoadXml(licenseXml);
		var licenseNode = licenseXmlDoc.SelectSingleNode("License");
		if (licenseNode == null)
		{
			return false;
		}
		var productIdNode = licenseNode.SelectSingleNode("ProductID");
		if (productIdNode == null)
		{
			return false;
		}
		var productGuid = productIdNode.InnerText;
		licenseDetails.ProductId = new Guid(productGuid);
		if (!IsProductIdSupported(productGuid))
		{
			return false;
		}
		var typeNode = licenseNode.SelectSingleNode("Type");
		if (typeNode == null)
		{
			return false;
		}
		// Any other type text, like "Commercial", leaves both flags false, so the license is later
		// classified as commercial.
		switch (typeNode.InnerText)
		{
			case "Freeware":
				licenseDetails.IsFreeware = true;
				break;
			case "Trial":
				licenseDetails.IsTrial = true;
				break;
			case "Commercial":
				break;
		}
		// Unlike the other lookups, this finds an Options element at any depth under License, not
		// only as a direct child.
		var optionsNode = licenseXmlDoc.SelectSingleNode("License//Options");
		if (optionsNode != null)
		{
			foreach (var featurePair in optionsNode.InnerText.Split(';'))
			{
				if (!string.IsNullOrEmpty(featurePair))
				{
					// Entries split on the first '=': "A=1;B;;C=x=y" gives A=1, B=True and C=x=y,
					// and the empty entry is skipped. An entry that starts with '=' has IndexOf 0
					// and is stored whole with the value "True".
					if (featurePair.IndexOf('=') > 0)
					{
						licenseDetails.Features.Add(featurePair.Substring(0, featurePair.IndexOf('=')), featurePair.Substring(featurePair.IndexOf('=') + 1));
					}
					else
					{
						licenseDetails.Features.Add(featurePair, "True");
					}
				}
			}
		}
		var emailNode = licenseNode.SelectSingleNode("Email");
		if (emailNode != null)
		{
			licenseDetails.UserEmail = emailNode.InnerText;
		}
		var keyNode = licenseNode.SelectSingleNode("LicenseKey");
		if (keyNode != null)
		{
			licenseDetails.LicenseKey = keyNode.InnerText;
		}
		var activationCodeNode = licenseNode.SelectSingleNode("Code");
		if (activationCodeNode != null)
		{
			licenseDetails.TrialActivationCode = activationCodeNode.InnerText;
		}
		var expiresNode = licenseNode.SelectSingleNode("Expires");
		if (expiresNode != null)
		{
			// Parsed with the invariant culture and read as UTC; the result is converted to local
			// time, so the comparisons with DateTime.Now below are consistent.
			if (!DateTime.TryParse(expiresNode.InnerText, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AssumeUniversal, out var expiresDate))
			{
				return false;
			}
			licenseDetails.ExpirationDate = expiresDate;
			if (licenseDetails.IsExpired)
			{
				licenseDetails.ErrorMessage = Resources.strTrialPeriodHasExpired;
			}
		}
		var createDateNode = licenseNode.SelectSingleNode("Created");
		if (createDateNode != null)
		{
			if (!DateTime.TryParse(createDateNode.InnerText, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AssumeUniversal, out var createdDate))
			{
				return false;
			}
			licenseDetails.CreateDate = createdDate;
		}
		// Reset so a license without this element falls back to its create date through the
		// property getter.
		licenseDetails.MaintenanceExpires = DateTime.MinValue;
		var maintenanceExpiresNode = licenseNode.SelectSingleNode("MaintenanceExpires");
		if (maintenanceExpiresNode != null)
		{
			if (!DateTime.TryParse(maintenanceExpiresNode.InnerText, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AssumeUniversal, out var maintenanceDate))
			{
				return false;
			}
			licenseDetails.MaintenanceExpires = maintenanceDate;
		}
		var productVersionNode = licenseNode.SelectSingleNode("ProductVersion");
		if (productVersionNode == null)
		{
			return false;
		}
		var productVersion = productVersionNode.InnerText;
		// The license must name exactly this product version, ignoring case, or it is rejected.
		if (isCurrentProductLicense && string.Compare(productVersion, GetProductVersion(), StringComparison.OrdinalIgnoreCase) != 0)
		{
			return false;
		}
		// The Signature element is swapped for a Serial element holding this machine's hardware
		// ID. The resulting document text, not the received XML, is what CheckSign verifies
		// against the extracted signature.
		var hardwareIdNode = licenseXmlDoc.CreateElement("Serial");
		hardwareIdNode.InnerText = HardwareId.GetValue();
		var signatureNode = licenseNode.SelectSingleNode("Signature");
		if (signatureNode != null)
		{
			licenseDetails.Signature = signatureNode.InnerText;
			licenseNode.ReplaceChild(hardwareIdNode, signatureNode);
			licenseDetails.ReturnVal = licenseXmlDoc.InnerXml;
		}
		// Without a Signature element ReturnVal stays empty, so an unsigned license always fails
		// here.
		if (string.IsNullOrEmpty(licenseDetails.ReturnVal))
		{
			return false;
		}
		if (isCurrentProductLicense && !CheckSign(licenseDetails.ReturnVal, licenseDetails.Signature))
		{
			return false;
		}
		// An expired license fails this check even though its details, including ExpirationDate,
		// are returned.
		if (isCurrentProductLicense)
		{
			var expires = licenseDetails.ExpirationDate;
			if (expires.HasValue)
			{
				expires = licenseDetails.ExpirationDate;
				if (expires < DateTime.Now)
				{
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Compared as text, ignoring case, against each supported edition's Id.
	/// </summary>
	private bool IsProductIdSupported(string licenseProductId)
	{
		return SupportedProductEditions.Any((BaseProductEdition item) => item.Id.Equals(licenseProductId, StringComparison.OrdinalIgnoreCase));
	}

	public virtual bool IsAuthorizedToRun(out string errorMessage, out bool expired)
	{
		return IsAuthorizedToRun(tryToActivateExpired: true, out errorMessage, out expired);
	}

	public virtual bool IsAuthorizedToRun(bool tryToActivateExpired, out string errorMessage, out bool expired)
	{
		CurrentLicenseDetails currentLicenseDetails = GetCurrentLicenseDetails(tryToActivateExpired, force: false);
		expired = currentLicenseDetails.IsExpired;
		errorMessage = currentLicenseDetails.ErrorMessage;
		// Authorized only when the license is of a known type and not expired; errorMessage and
		// expired are set in every case.
		if (currentLicenseDetails.LicenseIsValid)
		{
			return !currentLicenseDetails.IsExpired;
		}
		return false;
	}

	/// <summary>
	/// Only a non-empty cached value is reused. With no cache and no file, the call returns the
	/// cached null or empty value and checks the disk again on the next call.
	/// </summary>
	public virtual string GetLicenseXml()
	{
		if (!string.IsNullOrEmpty(_licenseXml))
		{
			return _licenseXml;
		}
		if (File.Exists(GetLicenseKeyFile()))
		{
			_licenseXml = File.ReadAllText(GetLicenseKeyFile());
		}
		return _licenseXml;
	}

	/// <summary>
	/// The file is written before the cache is updated, so a failed write leaves the old cached
	/// text in place.
	/// </summary>
	public virtual void SaveLicenseXml(string licenseXml)
	{
		File.WriteAllText(GetLicenseKeyFile(), licenseXml);
		_licenseXml = licenseXml;
	}

	public virtual void DeleteLicenseKeyFile()
	{
		File.Delete(GetLicenseKeyFile());
	}

	protected virtual void UpdateCurrentLicense(string licenseXml)
	{
		SaveLicenseXml(licenseXml);
		// Forcing the reload is what makes the _currentLicenseDetails reads below see the saved
		// license.
		GetCurrentLicenseDetails(tryToActivateExpired: true, force: true);
		GetLicenseSettings().ContinueWithFree = _currentLicenseDetails.IsFreeware;
		if (_currentLicenseDetails.IsFreeware || _currentLicenseDetails.IsTrial)
		{
			GetLicenseSettings().TrialActivationCode = string.Empty;
		}
		GetLicenseSettings().UserEmail = _currentLicenseDetails.UserEmail;
		GetLicenseSettings().ActivateKey = _currentLicenseDetails.LicenseKey;
		GetLicenseSettings().Save();
	}

	public void ClearCachedLicenseInfo()
	{
		_currentLicenseDetails = null;
		_licenseXml = null;
	}

	/// <summary>
	/// False here, which keeps GetCurrentLicenseDetails off the freeware path unless a derived
	/// class overrides it.
	/// </summary>
	public virtual bool IsFreeWare => false;

	public virtual bool RequestRegistrationKey(string userName, string email, out string message)
	{
		return RequestRegistrationKey(GetFreewareProductId(), userName, email, out message);
	}

	/// <summary>
	/// The name and email are saved to the settings before the service call, so they persist even
	/// if registration fails.
	/// </summary>
	public virtual bool RequestRegistrationKey(string productId, string userName, string email, out string message)
	{
		GetLicenseSettings().UserName = userName;
		GetLicenseSettings().UserEmail = email;
		GetLicenseSettings().Save();
		string text = GenerateRegisteredUserInformationStringEncrypted(productId, userName, email);
		using var webService1SoapClient = new WebService1SoapClient(WebService1SoapClient.EndpointConfiguration.WebService1Soap);
		return webService1SoapClient.RegisterProduct2(text, out message);
	}

	/// <summary>
	/// Freeware licenses count as registered. Otherwise the stored register key is checked against
	/// the user name and email. A valid key also triggers a freeware activation, and its result
	/// does not change the returned value.
	/// </summary>
	public virtual bool IsRegistered
	{
		get
		{
			if (_isRegistered.HasValue)
			{
				return _isRegistered.Value;
			}
			if (GetCurrentLicenseDetails(tryToActivateExpired: false, force: false).IsFreeware)
			{
				_isRegistered = true;
				return _isRegistered.Value;
			}
			var registerKey = GetLicenseSettings().RegisterKey;
			if (string.IsNullOrEmpty(registerKey))
			{
				_isRegistered = false;
				return _isRegistered.Value;
			}
			var userName = GetLicenseSettings().UserName;
			var email = GetLicenseSettings().UserEmail;
			_isRegistered = CheckRegisterKey(userName, email, registerKey);
			if (_isRegistered.Value)
			{
				var activationParameters = new ActivationParameters
				{
					Email = email,
					ProductId = GetFreewareProductId(),
					IsFreeware = true
				};
				ActivateFreeware(activationParameters);
			}
			return _isRegistered.Value;
		}
	}

	/// <summary>
	/// Forces the next IsRegistered read to re-check.
	/// </summary>
	public void ClearRegistered()
	{
		_isRegistered = null;
	}

	/// <summary>
	/// The key is a signature over the user information string for the freeware product ID. The
	/// name and email are saved whether or not it verifies, but the key is stored only when it
	/// does.
	/// </summary>
	public virtual bool CheckRegisterKey(string userName, string email, string registerKey)
	{
		GetLicenseSettings().UserName = userName;
		GetLicenseSettings().UserEmail = email;
		bool flag = CheckSign(GenerateRegisteredUserInformationString(GetFreewareProductId(), userName, email), registerKey);
		if (flag)
		{
			GetLicenseSettings().RegisterKey = registerKey;
		}
		GetLicenseSettings().Save();
		return flag;
	}
}
