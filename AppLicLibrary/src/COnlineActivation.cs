/*
 * Asks a license server over HTTP to verify or activate a license and records the outcome. Callers
 * set the server, fingerprint and application code first, because both request builders read these
 * fields. VerifyLicense sends CK=1, and ValidateLicense sends CK=0 with extra info, machine and
 * user names. Both pass an Activate.aspx query to CheckLicenseOnline, which reads the first line
 * of the reply. That line is either handed to the shared CLicense to check and store, or turned
 * into an error code and message that GetLastError returns.
 */
using System;
using System.Net;
using System.IO;
using System.Text;

namespace AppLicLibrary
{
	internal class COnlineActivation
	{
        private string m_sFingerprint;
		private string m_sApplicationCode;
		private string m_sServer;
		private int m_iLastErrorCode;
		private string m_sLastError;
		private CLicense m_License;

		public COnlineActivation(ref CLicense license)
		{
			m_License = license;
		}

		public void SetServerAddress(string sServer)
		{
			m_sServer = sServer;
		}

        public void SetFingerprint(string sFingerprint)
        {
            // The formatted fingerprint is what gets sent to the server and later passed to
            // CheckAndStoreActivationCode.
            m_sFingerprint = m_License.FormatExternalUseFingerprint(sFingerprint, true);
        }
        
		public void SetApplicationCode(string sApplicationCode)
		{
			m_sApplicationCode = sApplicationCode;
		}

		/// <summary>
		/// These values are reset to 0 and empty on a successful reply, set from the server's error
		/// text, or set to 500 on a non-OK status. An exception leaves them as they were.
		/// </summary>
		public void GetLastError(ref string sError, ref int iErrorCode)
		{
			sError = m_sLastError;
			iErrorCode = m_iLastErrorCode;
		}

		public bool VerifyLicense(string sLicenseKey)
		{
			string sPageDetails = string.Empty;

			//Note: The value of the querystring CK tells the server do not want to check the license
			//just verify it. Sort of a double check.
			sPageDetails  = "Activate.aspx?FP=";
			sPageDetails += m_sFingerprint;
			sPageDetails += "&CK=1";
			sPageDetails += "&AC=";
			sPageDetails += m_sApplicationCode;
			sPageDetails += "&LK=";
			sPageDetails += sLicenseKey;

			// Check the license using the action page.
			bool bResult = CheckLicenseOnline(sPageDetails);
			
			if(!bResult)
			{
				CLog.LOG_MSG("Failed to verify license");
			}

			return bResult;
		}

		private bool CheckLicenseOnline(string sPageDetails, bool bIgnoreErrors=true)
		{
			bool bSendResult = false;

			//Go and connect up
			try
			{
				string sURL = string.Empty;

				if(m_sServer.IndexOf("http")==-1)
					sURL = "http://";
				sURL = sURL + m_sServer + "/" + sPageDetails;
				
				HttpWebRequest request = (HttpWebRequest) WebRequest.Create(sURL);
				HttpWebResponse response = (HttpWebResponse)request.GetResponse();
			
				if(response.StatusCode == HttpStatusCode.OK)
				{
					Stream dataStream = response.GetResponseStream();
					
					//Read the reponse
					Encoding enc = System.Text.Encoding.GetEncoding("utf-8");
					StreamReader loResponseStream = new StreamReader(dataStream, enc );
					string sDataToRead = loResponseStream.ReadToEnd();
				
					// Only text before the first carriage return counts, so a reply "ABC\r\nmore"
					// is treated as "ABC".
					int iLineEnd = sDataToRead.IndexOf("\r");
					if(iLineEnd != -1)
						sDataToRead = sDataToRead.Substring(0,iLineEnd);

					//Did the website return an error?
					if(sDataToRead.IndexOf("Error:")==-1)
					{
						bSendResult  = m_License.CheckAndStoreActivationCode(sDataToRead, m_sFingerprint, m_sApplicationCode);
	 					m_iLastErrorCode = 0;
	 					m_sLastError = string.Empty;
					}
					else
					{
						m_iLastErrorCode = CheckError(ref sDataToRead);
						m_sLastError = sDataToRead;
						// If the message box isn't turned off,
						// Error messages appear when ith shouldn't
						if(!bIgnoreErrors) CLog.LOG_MSG(sDataToRead);
					}

					response.Close(); 
				}
				else
				{
					CLog.LOG_ERR("Failed to connect to website");
					m_iLastErrorCode = 500;
					m_sLastError = "Error: Could not connect to the website for validation. Try an offline activation.";
					CLog.LOG_MSG(m_sLastError);
					return false;
				}  
			}
			catch(Exception ex)
			{
				// HttpWebRequest throws for many error statuses, so those cases land here and
				// return false without updating the last-error fields.
				CLog.LOG_ERR("CheckLicenseOnline: " + ex.Message);
				return false;
			}

			return bSendResult;
		}
		
		/// <summary>
		/// Tests the text in a fixed order: "exist" gives 400, then "expired" gives 300, then
		/// "revoked", "valid" or "used" gives 200. Any other text gives 100 and is left unchanged.
		/// For example, "Error: invalid key" contains "valid", becomes 200, and is replaced with
		/// the fixed message.
		/// </summary>
		public int CheckError(ref string sError)
		{
			int iResult = 100;

			if(sError.IndexOf("exist")!=-1)
			{
				iResult = 400;
				sError = "No such user or user has been deleted";
			}
			else if(sError.IndexOf("expired") != -1)
			{
				iResult = 300;
				sError = "License has expired";
			}
			else if(sError.IndexOf("revoked") != -1 || sError.IndexOf("valid") != -1 || sError.IndexOf("used") != -1)
			{
				iResult = 200;
				sError = "Not a valid license or it has been revoked";
			}
			else
			{
				iResult = 100;
			}

			return iResult;
		}

        //Check license then install
        public bool ValidateLicense(string sInfo1, string sInfo2, string sInfo3, string sInfo4, string sLicenseKey)
		{
			// Unlike VerifyLicense, this sends CK=0 and adds four caller info fields plus the
			// local machine and user names; the result is whatever CheckLicenseOnline returns.
			bool bSendResult = false;
		 	string sPageDetails = string.Empty;
		 	
		 	//Check the license using the action page. 
			sPageDetails  = "Activate.aspx?FP=";
			sPageDetails += m_sFingerprint;
			sPageDetails += "&CK=0";
			sPageDetails += "&I1=";
			sPageDetails += sInfo1;
			sPageDetails += "&I2=";
			sPageDetails += sInfo2;
			sPageDetails += "&I3=";
			sPageDetails += sInfo3;
			sPageDetails += "&I4=";
			sPageDetails += sInfo4;
			sPageDetails += "&AC=";
			sPageDetails += m_sApplicationCode;
			sPageDetails += "&LK=";
			sPageDetails += sLicenseKey;
			sPageDetails += "&MN=";
			sPageDetails += Environment.MachineName;
			sPageDetails += "&US=";
			sPageDetails += Environment.UserName;

		    // Check the license
			bSendResult = CheckLicenseOnline(sPageDetails);
			
			return bSendResult;
		}
	}
}
