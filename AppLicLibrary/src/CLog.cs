/*
 * Appends timestamped, severity-tagged lines to one log file whose path is held in static state
 * for the whole process. Until LOG_INIT sets that path, every logging call does nothing. Each call
 * opens the file, writes one line and closes it, so no handle stays open between calls.
 */
using System;
using System.IO;

namespace AppLicLibrary
{
	internal static class CLog
	{
		static string m_sFilename;


		/// <summary>
		/// Initialize logging
		/// </summary>
		public static void LOG_INIT(string sFilename, string sPath)
		{
			// The parts are joined with "/" as given, so an empty sPath with "ABC.log" gives
			// "/ABC.log".
			m_sFilename = sPath + "/" + sFilename;
		}


		/// <summary>
		/// Log an ERROR message
		/// </summary>
		public static void LOG_ERR(string sMessage)
		{
			if(!string.IsNullOrWhiteSpace(m_sFilename))
			{
				string sLogMsg = "Error (" + DateTime.Now + "): " + sMessage;

				// The true argument appends to the file and creates it if absent; write failures
				// are not caught here.
				using (StreamWriter sw = new StreamWriter(m_sFilename, true))
				{
					sw.WriteLine(sLogMsg);
				}
			}
		}


		/// <summary>
		/// Log a MESSAGE message
		/// </summary>
		public static void LOG_MSG(string sMessage)
		{
			if(!string.IsNullOrWhiteSpace(m_sFilename))
			{
				string sLogMsg = "Message (" + DateTime.Now + "): " + sMessage;

				using (StreamWriter sw = new StreamWriter(m_sFilename, true))
				{
					sw.WriteLine(sLogMsg);
				}
			}
		}


		/// <summary>
		/// Log a WARNING message
		/// </summary>
		public static void LOG_WARN(string sMessage)
		{
			if(!string.IsNullOrWhiteSpace(m_sFilename))
			{
				string sLogMsg = "Warning (" + DateTime.Now + "): " + sMessage;

				using (StreamWriter sw = new StreamWriter(m_sFilename, true))
				{
					sw.WriteLine(sLogMsg);
				}
			}
		}

		/// <summary>
		/// Log a FATAL message
		/// </summary>
		public static void LOG_FATAL(string sMessage)
		{
			if(!string.IsNullOrWhiteSpace(m_sFilename))
			{
				string sLogMsg = "Fatal (" + DateTime.Now + "): " + sMessage;

				using (StreamWriter sw = new StreamWriter(m_sFilename, true))
				{
					sw.WriteLine(sLogMsg);
				}
			}
		}
	}
}
