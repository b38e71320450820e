using System;
using System.Globalization;

namespace AppLicLibrary
{
	/// <summary>
	/// Keeps license state in CSecurityDatabase columns keyed by application code, and every value
	/// passes through XOR on save and read. The codes stored in BA9923H7 map to statuses in
	/// GetLicenseState.
	/// </summary>
	internal class CLicense
	{
		CSysInfo m_SysInfo;

		string m_sPath;

		#region "Constructors"
		public CLicense ()
		{
			m_SysInfo = new CSysInfo();
			m_sPath = string.Empty;
		}
		#endregion

		#region "Public Methods"
		public string GetSystemFingerprint()
		{
			return m_SysInfo.GenerateFingerprint();
		}

		public void SetPath(string sPath)
		{
			m_sPath = sPath;
		}
		#endregion

		#region "Other Methods"
		/// <summary>
		/// Maps each character to exactly one character, so the output has the same length as the
		/// input. CheckAndStoreActivationCode relies on this when it reuses sDate.Length as an
		/// offset into sCode.
		/// </summary>
		private void Decrypt(ref string sString)
		{
			string s2 = string.Empty;

			for (int i = 0; i < sString.Length; i++)
			{
				if (sString[i] >= 'a' && sString[i] <= 'e')
				{
					s2 = s2 + (char)(sString[i] - 44);
				}
				else if (sString[i] >= 'f' && sString[i] <= 'j')
				{
					s2 = s2 + (char)(sString[i] - 16);
				}
				else
				{
					s2 = s2 + (char)(sString[i] - 5);
				}
			}

			sString = s2;
		}


		/// <summary>
		/// Checks the activation code and stores it if successful.
		/// </summary>
		/// <returns><c>true</c>, if and store activation code was checked, <c>false</c> otherwise.</returns>
		/// <param name="sCode">S code.</param>
		/// <param name="sActivationFingerprint">S activation fingerprint.</param>
		public bool CheckAndStoreActivationCode(string sCode, string sActivationFingerprint, string sApplicationCode)
		{
			bool bSuccess = false;

			try
			{
				// The layout is an encoded feature-code length, the letter 'F', the feature code,
				// then an encoded date block. The length part ends at the first 'F', so it cannot
				// contain one. Any malformed code throws and ends in the catch with false.
				string sFeatureCode = string.Empty;

				// Check the datecode
				string sDate = sCode.Substring(0, sCode.IndexOf('F'));

				// Get feature length
				Decrypt(ref sDate);

				// Get feature code
				sFeatureCode = sCode.Substring(sDate.Length + 1, Convert.ToInt16(sDate));

				// Get date
				sDate = sCode.Substring(sDate.Length + 1 + Convert.ToInt16(sDate), (sCode.Length) - (sDate.Length + 1) - Convert.ToInt16(sDate));

				// Decrypt the date
				Decrypt(ref sDate);

				// Divide the date code chunks
				string sDay = sDate.Substring(1, Convert.ToInt16(sDate.Substring(0, 1)));
				// Day and month are each a one-digit count followed by that many digits. For
				// example, a block starting "215" gives day "15" and drops those three characters.
				sDate = sDate.Substring(sDay.Length + 1, sDate.Length - 1 - sDay.Length);
				string sMonth = sDate.Substring(1, Convert.ToInt16(sDate.Substring(0, 1)));
				sDate = sDate.Substring(sMonth.Length + 1, sDate.Length - 1 - sMonth.Length);

				// Working backwards, get the fingerprint
				string sFingerprint = string.Empty;
				string sYear = string.Empty;
				char[] charArray;
				int iYear;

				// The last 16 characters are the fingerprint stored reversed. Reversing them gives
				// the form that is compared with the dash-free supplied fingerprint, and what
				// precedes them is the encoded year.
				charArray = sDate.Substring(sDate.Length - 16, 16).ToCharArray();
				Array.Reverse(charArray);

				sFingerprint = new string(charArray);
				sDate = sDate.Substring(0, sDate.Length - 16);

				// Now the year
				iYear = (Convert.ToInt16(sDate) - 1234);

				// The year is offset by 1234 and stored reversed. For example, remaining digits
				// 3579 give 2345, which is read back as 5432.
				sYear = iYear.ToString();

				if (sYear.Length < 4)
				{
					sYear = "0" + sYear;
				}

				charArray = sYear.ToCharArray();
				Array.Reverse(charArray);

				sYear = new string(charArray);

				// All done with date decoding

				// Compute date
				DateTime appDate = new DateTime(Convert.ToInt16(sYear), Convert.ToInt16(sMonth), Convert.ToInt16(sDay));

				// Check the fingerprint
				string sUnlockFp = sActivationFingerprint;
				// Dashes are stripped so a fingerprint formatted by FormatExternalUseFingerprint
				// still matches.
				sUnlockFp = sUnlockFp.Replace("-", string.Empty);


				// Check the fingerprint
				if (string.Compare(sFingerprint, sUnlockFp) == 0)
				{
					bSuccess = true;
				}

				// Check good, store it
				if (bSuccess == true)
				{
					// Expiry date and feature code are stored only after the fingerprint matched.
					StoreExpiryDate(appDate, sApplicationCode);
					StoreFeatureCode(sFeatureCode, sApplicationCode);

					// An already stored fingerprint is kept. The decoded one is written only when
					// none is stored.
					if(GetStoredFingerprint(sApplicationCode) == string.Empty)
						StoreFingerprint(sFingerprint, sApplicationCode);

					// Writes 2553, which GetLicenseState reports as licensed.
					SetLicenseStateToLicensed(sApplicationCode);
				}
			}
			catch (Exception ex)
			{
				CLog.LOG_ERR(ex.Message);
				bSuccess = false;
			}


			return bSuccess;
		}


		/// <summary>
		/// Checks if is demo licensed
		/// </summary>
		/// <returns><c>true</c>, if is demo licensed was checked, <c>false</c> otherwise.</returns>
		/// <param name="iDemoLength">I demo length.</param>
		public short CheckIfDemoLicensedOrUnlicensed(string sKey, short iDemoLength, short iDemoType)
		{
			// Returns 1 for licensed, 2 for unregistered within the demo, and 0 otherwise. With
			// nothing stored the state starts at 2553, so a fresh store is not treated as
			// deactivated.
			short sReturnVal = 1;
			int iLicenseState = 2553;
			string sData = string.Empty;

			ReadKey(sKey, "BA9923H7", ref sData);

			if (sData.Trim() != string.Empty)
			{
				iLicenseState = Convert.ToInt16(sData);
			}

			// Check the stored state
			if (iLicenseState != 3742 && iLicenseState != 2553)
			{
				// Was forcibly deactivated
				sReturnVal = 0;
				string sMessage = "License invalid: " + iLicenseState;
				CLog.LOG_WARN (sMessage);
			}
			else
			{
				string sLicenseKey = string.Empty;
				// HHJD4091 is the column GetStoredFingerprint reads, so having no stored
				// fingerprint is what marks an install as never registered.
				if (! ReadKey(sKey, "HHJD4091", ref sLicenseKey))
				{
					// Never registered
					sReturnVal = 2;
					iLicenseState = 3742;

					// Check if demo mode is on
					if (iDemoLength > 0)
					{
						// WW952DDN holds eight date digits followed by the usage count. The count
						// is checked before UpdateUsageCount increments it, so with iDemoLength 5
						// the first five calls pass and the sixth fails.
						string sTime = string.Empty;

						// Demo days use CheckDemoDays. Zero or fewer days left, including the 0
						// returned on a parse failure, ends the demo.
						if (ReadKey(sKey, "WW952DDN", ref sTime))
						{
							// Time has previously been stored, check if it has expired
							if (iDemoType == 0)
							{
								// Demo days
								if (CheckDemoDays(iDemoLength, sKey) <= 0)
								{
									// Nope, expired
									iLicenseState = 5532;
									string sMessage = "License invalid: " + iLicenseState;
									CLog.LOG_WARN(sMessage);
									sReturnVal = 0;
								}
							}
							else
							{
								// Demo uses
								if (Convert.ToInt16(sTime.Substring(8)) >= iDemoLength)
								{
									iLicenseState = 5532;
									string sMessage = "License invalid: " + iLicenseState;
									CLog.LOG_WARN(sMessage);
									sReturnVal = 0;
								}
							}
						}
						else
						{
							// Doesn't exist yet - write time signature to initialize trial
							SetTimeAndUsageCount(sKey);
						}
					}
					else
					{
						// A demo length of 0 or less means there is no trial, so an unregistered
						// install fails.
						iLicenseState = 3814;
						string sMessage = "License invalid: " + iLicenseState;
						CLog.LOG_WARN(sMessage);
						sReturnVal = 0;
					}
				}
				else
				{
					// Compare fingerprints
					var compareFP = CompareFingerprints(sKey);

					if (compareFP == true)
					{
						// Ok the fingerprint matches
						// Check date
						string sExpiryDate = string.Empty;

						// Both values are yyyyMMdd numbers, so numeric order equals date order.
						// The expiry must be strictly later than today, so on the expiry date
						// itself the license is already invalid.
						if (ReadKey(sKey, "BBGB9877", ref sExpiryDate))
						{
							long lExpiryDate = Convert.ToInt64(sExpiryDate);
							long lToday = Convert.ToInt64(DateTime.UtcNow.ToString("yyyyMMdd"));

							if (lExpiryDate > lToday)
							{
								// License Valid
								sReturnVal = 1;
								iLicenseState = 2553;
								string sMessage = "License valid: " + iLicenseState;
								CLog.LOG_MSG(sMessage);
							}
							else
							{
								// License Invalid
								sReturnVal = 0;
								iLicenseState = 6142;
								string sMessage = "License invalid: " + iLicenseState;
								CLog.LOG_WARN(sMessage);
							}
						}
						else
						{
							CLog.LOG_ERR("Could not retrieve Expiry Date");
						}
					}
					else
					{
						sReturnVal = 0;
						iLicenseState = 3814;
						string sMessage = "License invalid: " + iLicenseState;
						CLog.LOG_WARN(sMessage);
					}
				}

				// Runs for both licensed and demo results. Each passing check counts one use and
				// advances the last-known-good date, and the final state is then written back to
				// BA9923H7.
				if (sReturnVal > 0)
				{
					// Update demo stuff
					UpdateUsageCount(sKey);
					bool chk = CheckAndUpdateLastKnownGoodDate(sKey);

					if(! chk)
					{
						iLicenseState = 7901;
						sReturnVal = 0;
						string sMessage = "License invalid: " + iLicenseState;
						CLog.LOG_WARN(sMessage);
					}
				}

				// Update state
				if (! SaveKey(sKey, "BA9923H7", iLicenseState.ToString()))
				{
					string sError = "Could not write to registry: BA9923H7";
					CLog.LOG_ERR(sError);
				}
			}

			return sReturnVal;
		}


		/// <summary>
		/// Update usage count
		/// </summary>
		private void UpdateUsageCount(string sKey)
		{
			string sTime = string.Empty;

			// Check the stored value
			if (ReadKey(sKey, "WW952DDN", ref sTime))
			{
				string sNextTime;
				// The count follows the eight date digits, and the date part is kept as is, so
				// GetFirstUseDate keeps returning the first-use date.
				long iUsageCount = Convert.ToInt32(sTime.Substring(8)) + 1;
				sNextTime = sTime.Substring(0, 8) + iUsageCount.ToString();

				if (! SaveKey(sKey, "WW952DDN", sNextTime))
				{
					string sError = "Could not write to registry: WW952DDN";
					CLog.LOG_ERR(sError);
				}
			}
			else
			{
				SetTimeAndUsageCount(sKey);
			}
		}


		/// <summary>
		/// Checks the and update last known good date.
		/// </summary>
		/// <returns><c>true</c>, if and update last known good date was checked, <c>false</c> otherwise.</returns>
		/// <param name="sKey">Key.</param>
		private bool CheckAndUpdateLastKnownGoodDate (string sKey)
		{
			try
			{
				bool bChecksOut = true;
				string sGoodDate = string.Empty;
				// The stored date only moves forward. A today earlier than the stored date fails
				// the check and leaves the stored date alone. An exception also reports false,
				// which the caller turns into state 7901.
				long lToday = Convert.ToInt64(DateTime.UtcNow.ToString("yyyyMMdd"));

				// Read
				if (ReadKey(sKey, "SD9917HH", ref sGoodDate))
				{
					long lGoodDate = Convert.ToInt64(sGoodDate);

					// Compare
					if (lToday < lGoodDate)
					{
						// Out of order
						CLog.LOG_WARN ("Incorrect system clock");
						bChecksOut = false;
					}
					else
					{
						// Save it
						SaveKey(sKey, "SD9917HH", DateTime.UtcNow.ToString("yyyyMMdd"));
					}
				}
				else
				{
					// Doesn't exist, add
					if (! SaveKey(sKey, "SD9917HH", DateTime.UtcNow.ToString("yyyyMMdd")))
					{
						string sError = "Could not write to registry:SD9917HH";
						CLog.LOG_ERR(sError);
					}
				}

				return bChecksOut;
			}
			catch (Exception ex)
			{
				CLog.LOG_ERR(ex.Message);
				return false;
			}
		}


		/// <summary>
		/// Checks if is demo days
		/// </summary>
		/// <returns><c>true</c>, if is demo days was checked, <c>false</c> otherwise.</returns>
		/// <param name="iDemoLength">I demo length.</param>
		public short CheckDemoDays(short iDemoLength, string sApplicationCode)
		{
			try
			{
				short iDaysLeft = 0;
				string sFirstUse = GetFirstUseDate(sApplicationCode);
				DateTime firstUse = DateTime.ParseExact(sFirstUse, "yyyyMMdd", CultureInfo.InvariantCulture);
				DateTime today = DateTime.UtcNow.Date;

				// For example, iDemoLength 30 with 29 days elapsed gives 1, and 30 days elapsed
				// gives 0, which the caller treats as expired.
				iDaysLeft = (short)(iDemoLength - (today - firstUse).Days);

				return iDaysLeft;
			}
			catch (Exception ex)
			{
				CLog.LOG_ERR("Could not calculate demo days: " + ex.Message);
				return 0;
			}
		}


		/// <summary>
		/// Gets the stored fingerprint.
		/// </summary>
		/// <returns>The stored fingerprint.</returns>
		public string GetStoredFingerprint(string sKey)
		{
			string sFingerprint = string.Empty;
			ReadKey(sKey, "HHJD4091", ref sFingerprint);

			if (sFingerprint == string.Empty)
			{
				CLog.LOG_WARN ("Failed to get stored fingerprint");
			}

			return sFingerprint;
		}


		/// <summary>
		/// Gets the custom data.
		/// </summary>
		/// <returns>The custom data.</returns>
		public string GetCustomData(string sKey)
		{
			string sCustomData = string.Empty;

			if (! ReadKey(sKey, "R190TTJ1", ref sCustomData))
			{
				CLog.LOG_WARN ("Failed to get stored custom data");
			}

			return sCustomData;
		}


		/// <summary>
		/// Sets the custom data.
		/// </summary>
		/// <param name="sCustomData">S custom data.</param>
		public void SetCustomData(string sApplicationCode, string sCustomData)
		{
			var checkStorage = SaveKey(sApplicationCode, "R190TTJ1", sCustomData);

			if(!checkStorage)
			{
				CLog.LOG_ERR ("Failed to save custom data");
			}
		}


		/// <summary>
		/// Compares the fingerprints.
		/// </summary>
		/// <returns><c>true</c>, if fingerprints matched, <c>false</c> otherwise.</returns>
		private bool CompareFingerprints(string sKey)
		{
			try
			{
				CSysInfo SysInfo = new CSysInfo();
				string sCurrentFingerprint;
				string sStoredFingerprint;

				sCurrentFingerprint = m_SysInfo.GenerateFingerprint();

				sStoredFingerprint = GetStoredFingerprint(sKey);

				// An exact match passes. Otherwise FindTheDifference accepts a match on the
				// 12-character middle section or on any current Ethernet MAC.
				if (sCurrentFingerprint == sStoredFingerprint)
				{
					CLog.LOG_MSG("Fingerprints match.");

					return true;
				}

				// Dont force a deactivation yet, this can result in a lot of false deactivations

				// Try matching on the MAC address
				if (SysInfo.FindTheDifference(sCurrentFingerprint, sStoredFingerprint))
				{
					// We got there eventually
					CLog.LOG_MSG("Fingerprints close enough.");

					return true;
				}

				CLog.LOG_WARN("Fingerprints do not match.");

				return false;
			}
			catch (Exception ex)
			{
				CLog.LOG_ERR(ex.Message);

				return false;
			}
		}


		/// <summary>
		/// Xor the specified value.
		/// </summary>
		/// <param name="value">Value.</param>
		private void XOR(ref string value, bool bUpperCaseEncrypt = false)
		{
			string inB = string.Empty;

			string key;

			// Use the key
			if (bUpperCaseEncrypt == true)
			{
				key = "XORKEYPLACEHOLDER";
			}
			else
			{
				key = "xorkeyplaceholder";
			}

			// XOR is its own inverse, so save and read call the same routine. The key repeats, so
			// value character i uses key character i modulo the key length.
			short keyLength = (short)key.Length;
			short sLength = (short)value.Length;

			short keycnt = 0;
			short cnt = 0;

			for (cnt = 0; cnt < sLength; cnt++)
			{
				char temp = System.Convert.ToChar(value[cnt] ^ key[keycnt]);

				inB = inB + temp;

				if (++keycnt >= keyLength)
					keycnt = 0;
			}

			value = inB;
		}


		/// <summary>
		/// Saves the key.
		/// </summary>
		/// <returns><c>true</c>, if key was saved, <c>false</c> otherwise.</returns>
		/// <param name="sKey">Key.</param>
		/// <param name="sValue">Value name.</param>
		/// <param name="sData">Data.</param>
		private bool SaveKey(string sKey, string sValue, string sData)
		{
			bool bSave = false;

			try
			{
				// The four listed columns use the upper-case key. ReadKey must list the same four
				// names, or those values read back garbled.
				CSecurityDatabase db = new CSecurityDatabase(sKey, m_sPath);

				// XOR it first
				if(sValue == "HG18HG19" || sValue == "AFG173I7" || sValue == "MMBD8899" || sValue == "ID173P5D")
				{
					XOR(ref sData, true);
				}
				else
				{
					XOR(ref sData);
				}

				// Single quotes are doubled so the data fits inside the SQL string literal. sValue
				// is inserted as a bare column name, so it must be one of the fixed column names.
				// With no WHERE clause, the column is set on every row of Data.
				sData = sData.Replace("\'", "''");
				bSave = db.ExecuteSQL("Update Data Set " + sValue + "=\'" + sData + "\'");
			}
			catch (Exception ex)
			{
				CLog.LOG_ERR(ex.Message);
				bSave = false;
			}

			return bSave;
		}


		/// <summary>
		/// Reads the key.
		/// </summary>
		/// <returns><c>true</c>, if key was read, <c>false</c> otherwise.</returns>
		/// <param name="sKey">Key.</param>
		/// <param name="sValue">Value name.</param>
		/// <param name="sData">Data.</param>
		private bool ReadKey(string sKey, string sValue, ref string sData)
		{
			bool bReadKey = false;

			try
			{
				CSecurityDatabase db = new CSecurityDatabase(sKey, m_sPath);

				// An empty or whitespace value is returned without XOR and reported as false, so
				// callers treat it as not found.
				sData = db.GetValue("Select " + sValue + " From Data").ToString();

				// If not empty, can decrypt
				if (!string.IsNullOrWhiteSpace(sData))
				{
					// XOR
					if(sValue == "HG18HG19" || sValue == "AFG173I7" || sValue == "MMBD8899" || sValue == "ID173P5D")
					{
						XOR(ref sData, true);
					}
					else
					{
						XOR(ref sData);
					}

					bReadKey = true;
				}
			}
			catch (Exception ex)
			{
				CLog.LOG_ERR(ex.Message);
				bReadKey = false;
			}

			return bReadKey;
		}


		/// <summary>
		/// Stores the expiry date.
		/// </summary>
		/// <param name="sysTime">Sys time.</param>
		/// <param name="sApplicationCode">The application code.</param>
		public void StoreExpiryDate(DateTime sysTime, string sApplicationCode)
		{
			string sDate = sysTime.ToString("yyyyMMdd");

			if (! SaveKey(sApplicationCode, "BBGB9877", sDate))
			{
				CLog.LOG_ERR ("Failed to store expiry date");
			}
		}


		/// <summary>
		/// Stores the feature code.
		/// </summary>
		/// <param name="sFeatureCode">S feature code.</param>
		/// <param name="sApplicationCode">The application code.</param>
		public void StoreFeatureCode(string sFeatureCode, string sApplicationCode)
		{
			if (! SaveKey(sApplicationCode, "BEBAX90S", sFeatureCode))
			{
				CLog.LOG_ERR ("Failed to store feature code");
			}
		}


		/// <summary>
		/// Stores the fingerprint.
		/// </summary>
		/// <param name="sFingerprint">S fingerprint.</param>
		/// <param name="sApplicationCode">The application code.</param>
		public void StoreFingerprint(string sFingerprint, string sApplicationCode)
		{
			if (! SaveKey(sApplicationCode, "HHJD4091", sFingerprint))
			{
				CLog.LOG_ERR ("Failed to store fingerprint");
			}
		}


		/// <summary>
		/// Sets the time and usage count.
		/// </summary>
		private void SetTimeAndUsageCount(string sApplicationCode)
		{
			string sCurrentTime = DateTime.UtcNow.ToString("yyyyMMdd");

			// Writes today's date with a count of 0. This is also the first-use date that
			// GetFirstUseDate and CheckDemoDays read.
			if (! SaveKey(sApplicationCode, "WW952DDN", sCurrentTime + "0"))
			{
				string sError = "Could not save to registry: WW952DDN";
				CLog.LOG_ERR(sError);
			}
		}


		/// <summary>
		/// Gets the license key.
		/// </summary>
		/// <returns>The license key.</returns>
		/// <param name="sApplicationCode">The application code.</param>
		public string GetLicenseKey(string sApplicationCode)
		{
			string sData = string.Empty;

			if(ReadKey(sApplicationCode, "HA76BK01", ref sData))
			{
				return sData;
			}

			return string.Empty;
		}


		/// <summary>
		/// Gets the feature code.
		/// </summary>
		/// <returns>The feature code.</returns>
		/// <param name="sKey">S key.</param>
		public string GetFeatureCode(string sKey)
		{
			string sFeatureCode = string.Empty;

			if(ReadKey(sKey, "BEBAX90S", ref sFeatureCode))
			{
				return sFeatureCode;
			}

			return string.Empty;
		}

		/// <summary>
		/// Retrieve expiry date
		/// </summary>
		public string GetExpiryDate(string sKey)
		{
			string sDate = string.Empty;

			if (ReadKey(sKey, "BBGB9877", ref sDate))
			{
				// A stored year of 9999 is returned as empty. Otherwise yyyyMMdd becomes
				// yyyy-MM-dd.
				if (sDate.Substring(0, 4) == "9999" || sDate.Length != 8)
				{
					sDate = string.Empty;
				}
				else
				{
					sDate = sDate.Substring(0, 4) + "-" + sDate.Substring(4, 2) + "-" + sDate.Substring(6, 2);
				}

				return sDate;
			}

			return string.Empty;
		}


		/// <summary>
		/// Saves the license key.
		/// </summary>
		/// <param name="sLicenseKey">S license key.</param>
		public void SaveLicenseKey(string sLicenseKey, string sApplicationCode)
		{
			if (! SaveKey(sApplicationCode, "HA76BK01", sLicenseKey))
			{
				CLog.LOG_ERR ("Failed to save license key");
			}
		}


		/// <summary>
		/// Sets the license state to licensed.
		/// </summary>
		public void SetLicenseStateToLicensed(string sKey)
		{
			if (! SaveKey(sKey, "BA9923H7", "2553"))
			{
				CLog.LOG_ERR ("Failed to save license state");
			}
		}


		/// <summary>
		/// Checks if license has been deactivated
		/// </summary>
		/// <returns><c>true</c>, if errors was checked, <c>false</c> otherwise.</returns>
		/// <param name="sLastError">S last error.</param>
		/// <param name="iLastErrorCode">I last error code.</param>
		/// <param name="sApplicationCode">The application code.</param>
		public bool CheckErrors(string sLastError, int iLastErrorCode, string sApplicationCode)
		{
			// Codes below 200, including 0, permit. Any code of 200 or more blocks, but
			// DealWithError changes the stored state only for 200, 300 and 400.
			bool bResult = true;	// Permitted

			//if there is an error from our servers..
			if(iLastErrorCode >= 200)
			{
			    //deal with the errors we are getting back..
                DealWithError(iLastErrorCode, sApplicationCode);
				bResult = false;	// Blocked
			}

			return bResult;
		}


		/// <summary>
		/// Deals with errors.
		/// </summary>
		/// <param name="iErrorCode">I error code.</param>
		/// <param name="sKey">S key.</param>
		void DealWithError(int iErrorCode, string sKey)
		{
			// On 200 or 400 a licensed state (2553) becomes 8802 and any other state becomes 3814.
			// On 300 the state becomes 6142.
			string sLicenseState = string.Empty;
			string sNewLicenseState = string.Empty;

			ReadKey(sKey, "BA9923H7", ref sLicenseState);
			//deal with the errors we are getting back..

			// 400 = The server was unable to communiciate with the client
			// 200 = Security Error coupled with an existing good license state
			if(iErrorCode == 400 || iErrorCode == 200)
			{
                //check first to see if we already exist..
                if (sLicenseState == 2553.ToString())
                {
                    // Sometimes get 200 errors (security ones) - yet going online confirms it is ok
                    // In these cases, modify state temporarily
					int tmp_sNewLicenseState = 8802;
					sNewLicenseState = tmp_sNewLicenseState.ToString();
                    //*** state 8802 means temporarily discompliant by design

                    SaveKey(sKey, "BA9923H7", sNewLicenseState);
                }
                else
                {
					int temp_sNewLicenseState = 3814;
					sNewLicenseState = temp_sNewLicenseState.ToString();
                    SaveKey(sKey, "BA9923H7", sNewLicenseState);
                }
			}
			else if(iErrorCode == 300)
			{
				sNewLicenseState = 6142.ToString();
                SaveKey(sKey, "BA9923H7", sNewLicenseState);
			}
		}


		/// <summary>
		/// Formats the external use fingerprint.
		/// </summary>
		/// <returns>The external use fingerprint.</returns>
		/// <param name="sFingerprint">S fingerprint.</param>
		/// <param name="bFormatted">If set to <c>true</c> b formatted.</param>
		public string FormatExternalUseFingerprint(string sFingerprint, bool bFormatted = true)
		{
			string sValid;
			try
			{
				// Remove any dashes, just in case
				sValid = sFingerprint;
				sValid = sValid.Replace("-", string.Empty);

				// A value shorter than 16 characters is still returned without dashes and is only
				// logged. Formatting keeps just the first 16 characters, split into four
				// dash-separated groups of four.
				if(sValid.Length < 16)
				{
					CLog.LOG_FATAL ("Fingerprint is too short.");
				}
				else
				{
					if(bFormatted)
						sValid = sValid.Substring(0,4) + "-" + sValid.Substring(4,4) + "-" + sValid.Substring(8,4) + "-" + sValid.Substring(12,4);

					return sValid;
				}
			}
			catch(Exception ex)
			{
				CLog.LOG_ERR(ex.Message);
				sValid = string.Empty;
			}
			return sValid;
		}


		/// <summary>
		/// Gets the license state.
		/// </summary>
		/// <returns>The license state.</returns>
		public short GetLicenseState(string sKey)
		{
			short sLicenseState = 0;

			string sData = string.Empty;
			ReadKey(sKey, "BA9923H7", ref sData);

			if (sData == 2553.ToString())
			{
				sLicenseState = 1;	// Licensed permanent
			}
			else if (sData == 3742.ToString())
			{
				sLicenseState = 2; // Not licensed demo
			}
			else if (sData == 3814.ToString())
			{
				sLicenseState = 3;    // Failed
			}
			else if (sData == 5532.ToString())
			{
				sLicenseState = 4;    // Demo ended
			}
			else if (sData == 6142.ToString())
			{
				sLicenseState = 5;    // License expired
			}
			else if (sData == 7901.ToString())
			{
				sLicenseState = 6;    // datechange_error
			}
			else if (sData == 8802.ToString())
			{
				sLicenseState = 7;    // discompliance_error
			}
			else if (sData == 9822.ToString())
			{
				sLicenseState = 8;    // deactivated
			}
			else
			{
				sLicenseState = 0;
			}

			return sLicenseState;
		}


		/// <summary>
		/// Gets the first use date.
		/// </summary>
		/// <returns>The first use date.</returns>
		public string GetFirstUseDate(string sKey)
		{
			string sFirstUse = string.Empty;

			if (ReadKey(sKey, "WW952DDN", ref sFirstUse))
			{
				return sFirstUse.Substring(0, 8);
			}
			else
			{
				CLog.LOG_ERR ("Failed to get first use date");
			}

			return string.Empty;
		}


		/// <summary>
		/// Invalidates the license.
		/// </summary>
		public void InvalidateLicense(string sKey)
		{
			// CheckIfDemoLicensedOrUnlicensed treats any state other than 2553 or 3742, including
			// this one, as forcibly deactivated.
			string iLicenseCheck = 9822.ToString();

			if (! SaveKey(sKey, "BA9923H7", iLicenseCheck))
			{
				CLog.LOG_ERR ("Error invalidating license");
			}
		}


		/// <summary>
		/// Increments the offline usage count.
		/// </summary>
		public void IncrementOfflineUsageCount(string sKey)
		{
			long iOfflineUsageCount = GetOfflineUsageCount(sKey);
			string sOfflineCount;
			
			// Stored as text. GetOfflineUsageCount parses it back as a 32-bit value.
			iOfflineUsageCount = iOfflineUsageCount + 1;
			sOfflineCount = iOfflineUsageCount.ToString();

			if (! SaveKey(sKey, "CT771X88", sOfflineCount))
			{
				string sError = "Could not write to registry: CT771X88";
				CLog.LOG_ERR(sError);
			}
		}


		/// <summary>
		/// Reset the offline usage count.
		/// </summary>
		public void ResetOfflineUsageCount(string sKey)
		{
			if (! SaveKey(sKey, "CT771X88", 0.ToString()))
			{
				string sError = "Could not write to registry: CT771X88";
				CLog.LOG_ERR(sError);
			}
		}


		/// <summary>
		/// Gets the offline usage count.
		/// </summary>
		/// <returns>The offline usage count.</returns>
		public long GetOfflineUsageCount(string sKey)
		{
			string sValue = string.Empty;
			if (ReadKey(sKey, "CT771X88", ref sValue))
			{
				return Convert.ToInt32(sValue);
			}

			return 0;
		}
		#endregion
	}
}
