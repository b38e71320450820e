/*
 * Main window and its controller. The controller's loading constructor reads the test type from
 * the t_System table and passes it back to the caller through its ref argument. It then sets the
 * license object's application code and the window title to match, and loops on CheckLicense until
 * the license is valid or the user declines. CheckLicense activates the license and offers the
 * modal unlock dialog when the status is not 1. For licenses with no expiry date, it enforces a
 * trial window counted from the first-use date.
 */
using System;
using System.Drawing;
using AppLicLibrary;

using MonoMac.Foundation;
using MonoMac.AppKit;

namespace TopScorePro
{
	[MonoMac.Foundation.Register("MainWindow")]
	public class MainWindow : MonoMac.AppKit.NSWindow
	{
		#region Constructors

		// Called when created from unmanaged code
		public MainWindow (IntPtr handle) : base (handle)
		{
			Initialize ();
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public MainWindow (NSCoder coder) : base (coder)
		{
			Initialize ();
		}
		
		// Shared initialization code
		void Initialize ()
		{
		}

		#endregion

		void ReleaseDesignerOutlets ()
		{
		}
	}
	[MonoMac.Foundation.Register("MainWindowController")]
	public class MainWindowController : MonoMac.AppKit.NSWindowController
	{
		string m_sTest;

		#region Constructors
		CAppLicControl m_AppLic;

		// Called when created from unmanaged code
		public MainWindowController (IntPtr handle) : base (handle)
		{
			Initialize ();
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public MainWindowController (NSCoder coder) : base (coder)
		{
			Initialize ();
		}
		
		// Call to load from the XIB/NIB file
		public MainWindowController (ref CAppLicControl appLic, ref String sTestType) : base ("MainWindow")
		{
			Initialize ();

			try
			{
				m_AppLic = appLic;

				CDatabase db = new CDatabase();
				sTestType = db.GetValue("SELECT TestType FROM t_System").ToString();
				m_sTest = sTestType;

				// The application code is set before the license loop below, which checks
				// m_AppLic. An unknown type shows a message and closes the window.
				switch ((string)sTestType)
				{
				case "DAT":
					m_AppLic.ApplicationCode = "TSPDAT";
					this.Window.Title = "TopScore Pro® for the DAT";
					break;
				case "CDAT":
					m_AppLic.ApplicationCode = "TSPCDAT";
					this.Window.Title = "TopScore Pro® for the Canadian DAT";
					break;
				case "OAT":
					m_AppLic.ApplicationCode = "TSPOAT";
					this.Window.Title = "TopScore Pro® for the OAT";
					break;
				case "PCAT":
					m_AppLic.ApplicationCode = "TSPPCAT";
					this.Window.Title = "TopScore Pro® for the PCAT";
					break;
				default:
					MessageBox.Show("You cannot use this application!", "TopScore Pro");
					Close();
					break;
				}

				// Set homepage background image

				if(sTestType == "OAT")
				{
					// DAT and CDAT keep the background image from the nib.
					HomeBackgroundImageView.Image = NSImage.ImageNamed ("HomeBGOAT");
				}
				else if(sTestType == "PCAT")
				{
					HomeBackgroundImageView.Image = NSImage.ImageNamed ("HomeBGPCAT");
				}

				// Each pass through CheckLicense offers the unlock dialog again. Answering No
				// closes the window and leaves the loop, and the delegate's
				// terminate-after-last-window setting then ends the app.
				while (!CheckLicense()) {
					// this will ask for unlock and if it doesnt unlock, the application terminates
					if (MessageBox.Show("Your License is not valid. Would you like to activate it now?", "TopScore Pro", "YesNo") == false) {
						MessageBox.Show("You will not be able to start a test without a valid license.", "TopScore Pro");
						Close();
						break;
					}
				}
			}
			catch (System.Exception ex)
			{
				// Any exception in setup shows its message and closes the window.
				MessageBox.Show(ex.Message, "Could not license application.");
				Close();
			}

		}
		
		//strongly typed window accessor
		public new MainWindow Window
		{
			get
			{
				// Hides the base property so the window is returned typed as MainWindow.
				return (MainWindow)base.Window;
			}
		}
		// Shared initialization code
		void Initialize ()
		{
		}
		#endregion

		public bool CheckLicense()
		{
			bool bReturn = false;

			try
			{
				// Points the license object at the bundle's Contents/MonoBundle folder before
				// activating it.
				m_AppLic.Path = System.IO.Path.Combine(NSBundle.MainBundle.BundlePath, "Contents/MonoBundle");

				//Check for unlock
				m_AppLic.ActivateSecurity ();
				if (m_AppLic.GetLicenseStatus() == 1) {
					bReturn = true;
				}
				else
				{
					//ask to unlock - modal
					using (UnlockController unlockController = new UnlockController (ref m_AppLic, m_sTest))
					{
						unlockController.Window.ReleasedWhenClosed = true;
						NSApplication.SharedApplication.RunModalForWindow (unlockController.Window);
						unlockController.Close ();
					}

					//check for unlock
					m_AppLic.ActivateSecurity ();
					if (m_AppLic.GetLicenseStatus() == 1) {
						bReturn = true;
					}
				}

				if (bReturn)
				{
					string sChkFirstDate = string.Empty;
					// Only licenses with no expiry date get a trial window. It ends GetFeatureCode
					// days after the first-use date, which is taken from the first 8 characters of
					// CustomData when set, otherwise from GetFirstUseDate.
					if(String.IsNullOrWhiteSpace(m_AppLic.GetExpiryDate()))
					{
						//Check for expiry 
						if(m_AppLic.CustomData == string.Empty) {
							sChkFirstDate = m_AppLic.GetFirstUseDate();
						}
						else 
						{
							//Return substring of firstUse Date
							sChkFirstDate = m_AppLic.CustomData.Substring(0, 8);
						}


						// The date string is read as yyyyMMdd: characters 0-3 are the year, 4-5
						// the month and 6-7 the day. A non-numeric or short string throws here.
						int iYear = Convert.ToInt16(sChkFirstDate.Substring(0,4));
						int iMonth = Convert.ToInt16(sChkFirstDate.Substring(4,2));
						int iDay = Convert.ToInt16(sChkFirstDate.Substring(6,2));
						DateTime chkOut = new DateTime(iYear,iMonth,iDay);
						chkOut = chkOut.AddDays(Convert.ToDouble(m_AppLic.GetFeatureCode()));

						// TimeSpan.Days truncates toward zero. With a feature code of 30, a span
						// of -0.5 days gives 0 and passes, so the license is invalidated only once
						// the end is at least one full day past.
						TimeSpan ts = chkOut - DateTime.Now.ToUniversalTime();

						if (ts.Days < 0) {
							m_AppLic.Invalidate();
							bReturn = false;
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Errors are shown, not rethrown, and the method returns bReturn as it stood when
				// the exception occurred.
				MessageBox.Show (ex.Message, ex.TargetSite.ToString());
			}

			return bReturn;
		}

		#region Outlets

		[Outlet]
		NSImageView HomeBackgroundImageView { get; set; }
		#endregion

		void ReleaseDesignerOutlets ()
		{
			// Disposes the outlet and nulls it, so a second call does nothing.
			if (HomeBackgroundImageView != null) {
				HomeBackgroundImageView.Dispose ();
				HomeBackgroundImageView = null;
			}
		}
	}
}
