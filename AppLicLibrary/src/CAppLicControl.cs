using System;
using System.Linq;


namespace AppLicLibrary
{
	/// <summary>
	/// Facade over CLicense and COnlineActivation. Everything CLicense reads or writes is keyed by
	/// m_sApplicationCode, so set that code before calling any getter or ActivateSecurity.
	/// </summary>
	public class CAppLicControl
	{
		private string m_sApplicationCode;
		private CLicense m_License;

		private short m_iDemoLength;
		private short m_iDemoType;
		private string m_sInternetUnlockAddress;
		private string m_sOfflineUnlockMessage;
		private string m_sOnlineActivationMessage;
		private string m_sLicenseKeyLabel;
		private string m_sInformation1Label;
		private string m_sInformation2Label;
		private string m_sInformation3Label;
		private string m_sInformation4Label;
		private string m_sInformation1Value;
		private string m_sInformation2Value;
		private string m_sInformation3Value;
		private string m_sInformation4Value;
		private string m_sLicenseKey;
		private string m_sActivationCode;
		private bool m_bInfo1Visible;
		private bool m_bInfo2Visible;
		private bool m_bInfo3Visible;
		private bool m_bInfo4Visible;
		private string m_sIdentifier;

		private string m_sLastError;
		private int m_iLastErrorCode;
		private COnlineActivation m_online;

		private string m_sFingerprint;
		private string m_sPath;

		/// <summary>
		/// Set up defaults
		/// </summary>
		public CAppLicControl()
		{
			// Runs first so the code is never null. Each construction draws a fresh 8-character
			// code from 36 symbols, so stored data is only found again across runs when
			// ApplicationCode is set explicitly.
			GenerateRandomApplicationCode();
			m_iDemoType = 0;
			m_sInternetUnlockAddress = "activation.vendor.example";
			m_sOfflineUnlockMessage = "Contact your software vendor for an activation code\r\nYour vendor will need the above fingerprint.\r\nEnter the activation code below.";
			m_sOnlineActivationMessage = "Enter the activation code you were given by your vendor below.";
			m_sLicenseKeyLabel = "License Key:";
			m_bInfo1Visible = true;
			m_sInformation1Label = "Email Address";
			m_bInfo2Visible = true;
			m_sInformation2Label = "Phone Number";
			m_bInfo3Visible = false;
			m_sInformation3Label = string.Empty;
			m_bInfo4Visible = false;
			m_sInformation4Label = string.Empty;
			m_sIdentifier = "Fingerprint";
			m_License = new CLicense();
			m_online = new COnlineActivation(ref m_License);
			m_sPath = string.Empty;
		}

		/// <summary>
		/// Sets the path to store the files
		/// </summary>
		/// <value>The path.</value>
		public string Path 
		{ 
			// Also forwarded to CLicense, which opens its store under this path. ActivateSecurity
			// logs under m_sPath too, so set it before that call.
			set 
			{ 
				m_sPath = value;
				m_License.SetPath(value);
			} 
		}

		/// <summary>
		/// Information 1 value.
		/// </summary>
		/// <value>The information1 value.</value>
		public string Information1Value{ set {m_sInformation1Value = value;} } 

		/// <summary>
		/// Information 2 value.
		/// </summary>
		/// <value>The information2 value.</value>
		public string Information2Value{ set {m_sInformation2Value = value;} } 

		/// <summary>
		/// Sets the application code.
		/// </summary>
		/// <value>The application code.</value>
		public string ApplicationCode { set	{ m_sApplicationCode = value; } }


		/// <summary>
		/// Sets the license key.
		/// </summary>
		/// <param name="sLicenseKey">License key.</param>
		public void SetLicenseKey(string sLicenseKey) { m_sLicenseKey = sLicenseKey; }


		/// <summary>
		/// Sets the activation code.
		/// </summary>
		/// <param name="sActivationCode">Activation code.</param>
		public void SetActivationCode(string sActivationCode) { m_sActivationCode = sActivationCode; }


		/// <summary>
		/// Retrieves the feature code
		/// </summary>
		/// <returns>The feature code.</returns>
		public string GetFeatureCode()
		{
			return m_License.GetFeatureCode(m_sApplicationCode);
		}


		/// <summary>
		/// Retrieves the license status.
		/// </summary>
		/// <returns>The license status.</returns>
		public short GetLicenseStatus()
		{
			return m_License.GetLicenseState(m_sApplicationCode);
		}


		/// <summary>
		/// Gets the expiry date.
		/// </summary>
		/// <returns>The expiry date.</returns>
		public string GetExpiryDate()
		{
			return m_License.GetExpiryDate(m_sApplicationCode);
		}


		/// <summary>
		/// Invalidates the license.
		/// </summary>
		public void Invalidate()
		{
			m_License.InvalidateLicense(m_sApplicationCode);
		}


		/// <summary>
		/// Gets the first use date.
		/// </summary>
		/// <returns>The first use date.</returns>
		public string GetFirstUseDate()
		{
			return m_License.GetFirstUseDate(m_sApplicationCode);
		}


		/// <summary>
		/// Gets the custom data.
		/// </summary>
		/// <returns>The custom data.</returns>
		public string CustomData
		{
			get { return m_License.GetCustomData(m_sApplicationCode); }
			set { m_License.SetCustomData(m_sApplicationCode, value); }
		}


		/// <summary>
		/// Generates a random application code.
		/// Used if the application code is not specified.
		/// </summary>
		private void GenerateRandomApplicationCode ()
		{
			var chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
			var random = new Random();

			var result = new string(Enumerable.Repeat(chars, 8).Select(s => s[random.Next(s.Length)]).ToArray());

			m_sApplicationCode = result.ToString ();
		}


		/// <summary>
		/// Initialises the activation.
		/// </summary>
		private void InitialiseActivation()
		{
			try
			{
				m_online.SetApplicationCode(m_sApplicationCode);
				m_online.SetServerAddress(m_sInternetUnlockAddress);
				m_sFingerprint = m_License.GetStoredFingerprint(m_sApplicationCode);

				// A stored fingerprint wins over the live one, so a registered machine keeps
				// presenting its registered fingerprint after a hardware change.
				if(m_sFingerprint.Length > 0)
				{
					m_online.SetFingerprint(m_sFingerprint);
				}
				else
				{
					// Begin a new license process
					string sFingerprint = m_License.GetSystemFingerprint();
					m_online.SetFingerprint(sFingerprint);
					m_sFingerprint = sFingerprint;
				}
			}
			catch(Exception ex)
			{
				CLog.LOG_ERR("Initialise Dialogs: " + ex.Message);
			}
		}


		/// <summary>
		/// All-in-one validation using the license key or activation code
		/// set beforehand.
		/// </summary>
		/// <returns>The license status.</returns>
		public short ActivateSecurity()
		{
			try
			{
				// Starts from CheckIfDemoLicensedOrUnlicensed: 1 licensed, 2 unregistered demo, 0
				// invalid. A license key takes precedence over an activation code, and either can
				// raise the result to 1. InitialiseActivation must run first because it fills
				// m_sFingerprint for the activation-code check.
				short sLicenseStatus = 0;

				// Truncate before LOG_INIT and every store call so all of them use the same key.
				// For example, a 14-character code keeps only its first 12.
				if (m_sApplicationCode.Length > 12)
				{
					m_sApplicationCode = m_sApplicationCode.Substring (0, 12);
				}

				// Set up log location
				CLog.LOG_INIT(m_sApplicationCode + ".log", m_sPath);

				// Set up environment
				InitialiseActivation();

				// Check if the application is licensed
				sLicenseStatus = m_License.CheckIfDemoLicensedOrUnlicensed(m_sApplicationCode, m_iDemoLength, m_iDemoType);

				// Using properties
				if(! string.IsNullOrWhiteSpace(m_sLicenseKey))
				{
					// Key provided
					if(m_online.ValidateLicense(m_sInformation1Value, m_sInformation2Value, m_sInformation3Value, m_sInformation4Value, m_sLicenseKey))
					{
						// Saved only after online validation succeeds, so a rejected key leaves
						// the stored key unchanged.
						m_License.SaveLicenseKey(m_sLicenseKey, m_sApplicationCode);
						sLicenseStatus = 1;
					}
				}
				else if(! string.IsNullOrWhiteSpace(m_sActivationCode))
				{
					// Code provided
					if(m_License.CheckAndStoreActivationCode(m_sActivationCode, m_sFingerprint, m_sApplicationCode))
					{
						sLicenseStatus = 1;
					}
				}

				// Only a licensed result with a stored key goes through the online check.
				// Convert.ToInt16 turns true into 1 and false into 0, so the status stays 1 unless
				// the server returned a blocking error code.
				if(!string.IsNullOrWhiteSpace(m_License.GetLicenseKey(m_sApplicationCode)) && sLicenseStatus == 1)
				{
					// Run a final security check before handing back control
					sLicenseStatus = Convert.ToInt16(OnlineLicenseCheck(m_License.GetLicenseKey(m_sApplicationCode))) ;
				}


				return sLicenseStatus;
			}
			catch(Exception ex)
			{
				// Any exception reports 0, the same as an invalid license.
				CLog.LOG_FATAL("Activate Security: " + ex.Message);
				return 0;
			}
		}


		/// <summary>
		/// Online check that the license key is still valid.
		/// </summary>
		/// <returns><c>true</c>, if check was online licensed, <c>false</c> otherwise.</returns>
		/// <param name="sLicenseKey">License key.</param>
		private bool OnlineLicenseCheck(string sLicenseKey)
		{
			bool bVerify;
			bool bNotBlocked = true;

			// Check software state
			bVerify = m_online.VerifyLicense(sLicenseKey);

			// The return value depends only on the error code. bVerify only steers the offline
			// counter.
			m_online.GetLastError(ref m_sLastError, ref m_iLastErrorCode);
			bNotBlocked = m_License.CheckErrors(m_sLastError, m_iLastErrorCode, m_sApplicationCode);

			// Error code 0 with a failed verify counts one offline use, and a successful verify
			// resets the count. Any other error code leaves the count unchanged.
			if(m_iLastErrorCode == 0 && bVerify == false)
			{
				// Using offline, account for temporary solution
				m_License.IncrementOfflineUsageCount(m_sApplicationCode);
			}
			else if(bVerify)
			{
				// Reset the offline counter
				m_License.ResetOfflineUsageCount(m_sApplicationCode);
			}

			return bNotBlocked;
		}


		/// <summary>
		/// Gets the fingerprint.
		/// </summary>
		/// <returns>The fingerprint.</returns>
		/// <param name="bFormatted">If set to <c>true</c> formatted fingerprint will be returned.</param>
		public string GetFingerprint(bool bFormatted)
		{
			// Refreshes m_sFingerprint on every call, preferring the stored value over the system
			// one.
			m_sFingerprint = m_License.GetStoredFingerprint(m_sApplicationCode);

			if(string.IsNullOrWhiteSpace(m_sFingerprint))
				m_sFingerprint = m_License.GetSystemFingerprint();

			return m_License.FormatExternalUseFingerprint(m_sFingerprint, bFormatted);
		}


		/// <summary>
		/// Gets the license key.
		/// </summary>
		/// <returns>The license key.</returns>
		public string GetLicenseKey()
		{
			// Caches the stored key in m_sLicenseKey, so a later ActivateSecurity takes the
			// license-key branch and validates it online again.
			if(string.IsNullOrWhiteSpace(m_sLicenseKey))
				m_sLicenseKey = m_License.GetLicenseKey(m_sApplicationCode);

			return m_sLicenseKey;
		}
	}
}
