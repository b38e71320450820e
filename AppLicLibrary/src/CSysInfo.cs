using System;
using System.Diagnostics;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;

namespace AppLicLibrary
{
	internal class CSysInfo
	{
		public CSysInfo()
		{

		}


		/// <summary>
		/// Find the difference in fingerprints - try to match the MAC address
		/// </summary>
		public bool FindTheDifference(string sCurrentFP, string sStoredFP)
		{
			// A fingerprint is a 12-character serial or MAC plus 4 padding characters, then
			// reversed, so the serial or MAC part sits at positions 4 to 15. Both strings need at
			// least 16 characters, or Substring throws here outside the try.
			if(sCurrentFP.Substring(4, 12) == sStoredFP.Substring(4, 12))
			{
				//MAC matched, so thats about close enough
				return true;
			}
			else
			{
				// Hard trying to match MAC
				try
				{
					bool bMatch = false;
					CSysInfo SysInfo = new CSysInfo();

					// Get current number of network adapters
					int iNumberOfAdapters = 0;

					// This first call is used only for the adapter count.
					SysInfo.GetMACAddress(ref sCurrentFP, ref iNumberOfAdapters);

					for(int i = 1; i <= iNumberOfAdapters; i++)
					{
						sCurrentFP = string.Empty;
						int iDummy = 0;

						// With index i, GetMACAddress stops at the i-th interface of any type and
						// yields the last Ethernet MAC seen by then, or leaves the string empty.
						SysInfo.GetMACAddress(ref sCurrentFP, ref iDummy, i);
						if(sCurrentFP.Length == 12)
						{
							// Reverse it
							char[] charArray = sCurrentFP.Substring(sCurrentFP.Length - 12, 12).ToCharArray();
							Array.Reverse(charArray);
							sCurrentFP = new string(charArray);

							if(sCurrentFP == sStoredFP.Substring(4, 12))
							{
								// Found a matching MAC address
								bMatch = true;
							}
						}
					}

					return bMatch;
				}
				catch(Exception ex)
				{
					CLog.LOG_ERR("FindTheDifference: " + ex.Message);
					return false;
				}
			}
		}


		/// <summary>
		/// Generates the computer fingerprint.
		/// </summary>
		/// <returns>The fingerprint.</returns>
		public string GenerateFingerprint()
		{
			string sFingerPrint = string.Empty;
			int iNumberOfAdapters = 0;

			try
			{
				// Get serial number
				if(GetSerialNumber(ref sFingerPrint))
				{
					// An 11-character serial gets a trailing '0' so it fills 12 characters, like a
					// MAC.
					if(sFingerPrint.Length == 11)
					{
						sFingerPrint += "0";
					}
				}
				else if(!GetMACAddress(ref sFingerPrint, ref iNumberOfAdapters, 0))
				{
					// In this case, some issue accessing NIC and OS X blocking access to serial
					// In rare cases MAC cannot be fetched
					// Ignore and pad it out
					sFingerPrint = "000000000000";
				}

				// The username is upper-cased, stripped of non-alphanumerics and sorted. For
				// example, a 12-character base with user "ab_c1" gains "1ABC" and reaches 16.
				if(sFingerPrint.Length < 16)
				{
					// Pad it out
					string sUserName = System.Environment.UserName.ToUpper();
					Regex rgx = new Regex("[^a-zA-Z0-9]");
					sUserName = rgx.Replace(sUserName, string.Empty);
					char[] charArray = sUserName.ToCharArray();
					Array.Sort(charArray);
					sFingerPrint += new String(charArray).ToUpper();
				}

				if(sFingerPrint.Length > 16)
				{
					// Cut it off
					sFingerPrint = sFingerPrint.Substring(0,16);
				}

				// Pads with '0' to 16 characters when the username is too short or empty.
				while(sFingerPrint.Length < 16)
				{
					sFingerPrint = sFingerPrint + "0";
				}

 				// Reverse it
				char[] charArray2 = sFingerPrint.ToCharArray();
				// On an exception the partly built value is returned, which may be unreversed or
				// empty.
				Array.Reverse(charArray2);
				sFingerPrint = new string(charArray2);
			}
			catch(Exception ex)
			{
				CLog.LOG_FATAL("Generate Fingerprint: " + ex.Message);
			}

			return sFingerPrint;
		}


		/// <summary>
		/// Gets the serial number.
		/// </summary>
		/// <returns><c>true</c>, if serial number was gotten, <c>false</c> otherwise.</returns>
		/// <param name="sSerialNumber">S serial number.</param>
		bool GetSerialNumber(ref string sSerialNumber)
		{
			try
			{
				// Command fetches the serial number
				using(Process p = new Process())
				{
					// Regular expression defines what we are looking for
					Regex rx = new Regex(@"""IOPlatformSerialNumber"" = ""(\S+)""");

					// ioreg exists only on macOS. Elsewhere, or when the pattern is not found,
					// Captures[0] throws and the false result sends GenerateFingerprint to the MAC
					// fallback.
					p.StartInfo = new ProcessStartInfo("/usr/sbin/ioreg", "-c IOPlatformExpertDevice");
					p.StartInfo.UseShellExecute = false;
					// Read the command output
					p.StartInfo.RedirectStandardOutput = true;
					p.Start();

					// Output is read before WaitForExit so the child process cannot stall on a
					// full pipe.
					sSerialNumber = rx.Match(p.StandardOutput.ReadToEnd()).Groups[1].Captures[0].Value;

					p.WaitForExit();
				}

				return true;
			}
			catch(Exception ex)
			{
				CLog.LOG_ERR("GetSerialNumber: " + ex.Message);
				return false;
			}
		}


		/// <summary>
		/// Gets the mac address.
		/// </summary>
		/// <returns>The mac address.</returns>
		bool GetMACAddress(ref string sMACAddress, ref int iNumberOfAdapters, int iAdapterNum = 0)
		{
			// iAdapterNum 0 stops at the first Ethernet adapter, and a positive value stops at
			// that 1-based interface position. The method returns true even when there is no
			// Ethernet adapter, leaving sMACAddress unchanged. The count covers all interfaces,
			// not only Ethernet.
			NetworkInterfaceType networkInterfaceType = new NetworkInterfaceType();
			int iAdapterIterator = 0;

			try
			{
				NetworkInterface[] interfaces = NetworkInterface.GetAllNetworkInterfaces();
				foreach (NetworkInterface ni in interfaces)
				{
					networkInterfaceType = ni.NetworkInterfaceType;
					iAdapterIterator += 1;

					//check to see if the current interface is an ethernet
					if(networkInterfaceType == NetworkInterfaceType.Ethernet ||
						networkInterfaceType == NetworkInterfaceType.GigabitEthernet ||
						networkInterfaceType == NetworkInterfaceType.FastEthernetFx)
				   	{
						//if we end up here, the nic is infact an ethernet..
						//take its MAC address
						sMACAddress = ni.GetPhysicalAddress().ToString();

						// FirstAdapter
						if(iAdapterNum == 0)
							break;
					}

					if(iAdapterIterator == iAdapterNum)
						break;
				}

				// Count adapters
				iNumberOfAdapters = NetworkInterface.GetAllNetworkInterfaces().Length;

				return true;
			}
			catch(Exception ex)
			{
				CLog.LOG_ERR(ex.Message);
				return false;
			}
		}
	}
}
