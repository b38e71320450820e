/*
 * Runs the modal window where the user views and activates the license. AwakeFromNib fills the
 * labels from the license object passed to the constructor and from the database, then attaches
 * the button handlers. The Internet and Offline buttons each work in two clicks. The first click
 * shows the input fields and retitles the button "Unlock Now". The second click checks the fields
 * through CheckInformation and calls ActivateSecurity. A successful activation writes the entered
 * details to t_System and stops the modal session. Exit either ends the session or, once a mode is
 * open, restores the starting layout.
 */
using System;
using MonoMac.Foundation;
using MonoMac.AppKit;
using Mono.Data.Sqlite;
using AppLicLibrary;

namespace TopScorePro
{
    [Register ("UnlockController")]
    public class UnlockController : MonoMac.AppKit.NSWindowController
    {
        #region Private Variables

        /// <summary>
        /// Every activation and status query goes through this object, shared with the caller. Only
        /// the third constructor sets it, so it stays null when the window comes from either nib
        /// constructor.
        /// </summary>
        private CAppLicControl m_AppLic;
        /// <summary>
        /// Appended to the version label after " for the " in AwakeFromNib.
        /// </summary>
        private string m_sTest;

        #endregion

        #region Constructors

        // Called when created from unmanaged code
        public UnlockController (IntPtr handle) : base (handle)
        {
			Initialize ();
        }
        
        // Called when created directly from a XIB file
        [Export ("initWithCoder:")]
        public UnlockController (NSCoder coder) : base (coder)
        {
	        Initialize ();
        }

        /// <summary>
        /// Loads the nib named "Unlock". The caller's license object is stored by value, so if the
        /// caller later reassigns its own variable, this window does not see the change.
        /// </summary>
        public UnlockController(ref CAppLicControl appLic, string sTest) : base ("Unlock")
        {
            m_AppLic = appLic;
            m_sTest = sTest;

            Initialize();
        }              

        // Shared initialization code
        void Initialize ()
        {
        }
        
        #endregion

        //strongly typed window accessor
        public new Unlock  Window {
            get {
                // Throws InvalidCastException if the window loaded from the nib is not an Unlock.
                return (Unlock)base.Window;
            }
        }

		#region Button Clicked Events
		
		private void ExitButton_Click(object sender, EventArgs e)
		{
            // The button title serves as the mode flag. "Exit" means no unlock mode is open, so
            // the modal run ends. Any other title ("Cancel", set by the other handlers) means a
            // mode is open and the layout is reset.
            if (ExitButton.Title == "Exit")
            {
                NSApplication.SharedApplication.StopModal();
            }
            else
            {
                //Set the view to original state
                ExitButton.Title = "Exit";
                // Each step here undoes something the Internet or Offline first click changed, so
                // any control those handlers hide or retitle must be reset here too. Text typed
                // into the boxes is kept.
                InternetUnlockButton.Title = "Internet Unlock";
                OfflineUnlockButton.Title = "Offline Unlock";
                InternetUnlockButton.Hidden = false;
                OfflineUnlockButton.Hidden = false;
                InternetUnlockInstructionsLabel.Hidden = false;
                OfflineUnlockInstructionsLabel.Hidden = false;
                LicenseKeyInputLabel.Hidden = true;
                EmailAddressInputLabel.Hidden = true;
                PhoneNumberInputLabel.Hidden = true;
                ActivationCodeInputLabel.Hidden = true;
                LicenseKeyTextBox.Hidden = true;
                EmailAddressTextBox.Hidden = true;
                PhoneNumberTextBox.Hidden = true;
                ActivationCodeTextBox.Hidden = true;
                ExtraOfflineInstructionLabel.Hidden = true;
                // Both instruction labels were overwritten with the warning text, so their
                // starting text is written back here.
                InternetUnlockInstructionsLabel.StringValue = "<< Click if this computer is currently connected to the internet to unlock THIS computer.";
                OfflineUnlockInstructionsLabel.StringValue = "<< Click if you must go to another computer to obtain the Unlock Code for THIS computer.";
            }
		}
		
		private void InternetUnlockButton_Click(object sender, EventArgs e)
		{
            try
            {
                // The title is the mode flag again. The first click shows the fields, and every
                // later click validates and activates. Any exception shows an alert titled with
                // the method that threw.
                if (InternetUnlockButton.Title == "Internet Unlock")
                {
                    //Change form to show that the user wants to unlock using the internet method
                    ExitButton.Title = "Cancel";
                    // The offline controls are hidden so only one mode is open, and the activation
                    // code box stays hidden, so CheckInformation does not require it here.
                    InternetUnlockButton.Title = "Unlock Now";
                    OfflineUnlockButton.Hidden = true;
                    OfflineUnlockInstructionsLabel.Hidden = true;
                    LicenseKeyInputLabel.Hidden = false;
                    EmailAddressInputLabel.Hidden = false;
                    PhoneNumberInputLabel.Hidden = false;
                    LicenseKeyTextBox.Hidden = false;
                    EmailAddressTextBox.Hidden = false;
                    PhoneNumberTextBox.Hidden = false;
                    InternetUnlockInstructionsLabel.StringValue = "WARNING: This must be your study computer. The license key is for one (1) computer only. Time begins once you unlock.";
                }
                else if (CheckInformation())
                {
                    // If the license key has changed and custom data doesn't have the new license key, keep the old key in the custom data
                    if (!string.IsNullOrWhiteSpace(m_AppLic.GetLicenseKey()) &&
                        m_AppLic.GetLicenseKey().ToUpper() != LicenseKeyTextBox.StringValue.ToUpper() &&
                        (m_AppLic.CustomData.ToUpper()).IndexOf(LicenseKeyTextBox.StringValue.ToUpper()) == -1)
                    {
                        // Rebuilds CustomData as today's yyyyMMdd stamp, then whatever followed
                        // the old value's first eight characters, then the current key. Example:
                        // an old value of stamp + "K1", current key "K2" and typed key "K3" give
                        // today's stamp + "K1K2". AwakeFromNib reads those first eight characters
                        // as the start date.
                        string sTmpCD = m_AppLic.CustomData;
                        m_AppLic.CustomData = DateTime.Now.ToString("yyyyMMdd");
                        if (sTmpCD.Length > 8)
                        {
                            m_AppLic.CustomData += sTmpCD.Substring(8, (sTmpCD.Length - 8));
                        }
                        m_AppLic.CustomData += m_AppLic.GetLicenseKey();
                    }
                    // The check is a case-insensitive substring match. If the typed key already
                    // appears in CustomData, no key is set and no activation runs, and the status
                    // checks below report on the license as it already stands.
                    if ((m_AppLic.CustomData.ToUpper()).IndexOf(LicenseKeyTextBox.StringValue.ToUpper()) == -1)
                    {
                        //Set the values
                        m_AppLic.SetLicenseKey(LicenseKeyTextBox.StringValue);
                        m_AppLic.Information1Value = EmailAddressTextBox.StringValue;
                        m_AppLic.Information2Value = PhoneNumberTextBox.StringValue;

                        //Call the method to activate.
                        m_AppLic.ActivateSecurity();
                    }
                        //Check the ActivationStatus and show a form accordingly.

                        if (m_AppLic.GetLicenseStatus() == 1)
                        {
                            //save the User Info and License ID in the database
                            CDatabase db = new CDatabase();
                            // Runs only when the status is 1. The update has no WHERE clause, so
                            // every t_System row gets the values. If the update fails, ExecuteSQL
                            // shows its own alert and the success message below still follows.
                            db.ExecuteSQL("Update t_System SET UserInfo1=@UserInfo1, UserInfo2=@UserInfo2, LicenseID=@LicenseID",
                                new SqliteParameter("@UserInfo1", EmailAddressTextBox.StringValue),
                                new SqliteParameter("@UserInfo2", PhoneNumberTextBox.StringValue),
                                new SqliteParameter("@LicenseID", LicenseKeyTextBox.StringValue));

                            //active
                            MessageBox.Show("You have successfully activated the software", "TopScore Pro");
                            // Ends the modal session that runs this window, so the code that
                            // started it continues.
                            NSApplication.SharedApplication.StopModal();
                        }
                        else if (m_AppLic.GetLicenseStatus() == 3)
                        {
                            //Could be invalid reason, could be revoked reason
                            if (MessageBox.Show("The online unlock process returned that your license is invalid or revoked. You may be required to use the Offline Unlock process because of unique firewall or internet connection restrictions. Please immediately try unlocking your software by following the Offline Unlock process. This may likely resolve this issue.\n\nWould you like to go to the VelveRex website in order to unlock offline?", "Try unlocking offline", "YesNo"))
                            {
                                // Opens the page with the system's default handler; this window
                                // stays open in internet mode.
                                System.Diagnostics.Process.Start("http://velverex.com/Unlock-Software-TSP.htm");
                            }
                        }
                        else
                        {
                            // Every status other than 1 and 3 ends here.
                            MessageBox.Show("Invalid License", "TopScore Pro");
                        }
                }
            }
            catch (Exception ex) 
            {
                // TargetSite is the method that threw the exception; its name becomes the alert
                // title.
                MessageBox.Show(ex.Message, (ex.TargetSite).ToString());
            }
		}

        /// <summary>
        /// Trims all four text boxes in place, so the handlers read trimmed values after calling
        /// it. Every missing field is added to one alert instead of stopping at the first. Example:
        /// a blank key and a blank phone give the heading followed by the lines "License Key" and
        /// "Phone Number", and the method returns false.
        /// </summary>
        private bool CheckInformation()
        {
            try
            {
                //Removes any leading and trailing white spaces
                LicenseKeyTextBox.StringValue = LicenseKeyTextBox.StringValue.Trim();
                EmailAddressTextBox.StringValue = EmailAddressTextBox.StringValue.Trim();
                PhoneNumberTextBox.StringValue = PhoneNumberTextBox.StringValue.Trim();
                ActivationCodeTextBox.StringValue = ActivationCodeTextBox.StringValue.Trim();

                //This method will check to see if the methods contain valid data
                string sMessage = "Please fill in the following information:\n";
                bool bInformationFilled = true;
                if (string.IsNullOrWhiteSpace(LicenseKeyTextBox.StringValue))
                {
                    bInformationFilled = false;
                    sMessage += "\nLicense Key";
                }
                if (string.IsNullOrWhiteSpace(EmailAddressTextBox.StringValue))
                {
                    bInformationFilled = false;
                    sMessage += "\nEmail Address";
                }
                if (string.IsNullOrWhiteSpace(PhoneNumberTextBox.StringValue))
                {
                    bInformationFilled = false;
                    sMessage += "\nPhone Number";
                }
                // The activation code box is visible only after the Offline first click, so
                // internet mode never requires a code.
                if (!ActivationCodeTextBox.Hidden && string.IsNullOrWhiteSpace(ActivationCodeTextBox.StringValue))
                {
                    bInformationFilled = false;
                    sMessage += "\nActivation Code";
                }

                if (!bInformationFilled)
                {
                    MessageBox.Show(sMessage, "Software Activation");
                }

                return bInformationFilled;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, (ex.TargetSite).ToString());
                return false;
            }
        }
		
		private void OfflineUnlockButton_Click(object sender, EventArgs e)
		{
            // Mirrors the internet handler: the first click shows the offline fields, including
            // the activation code, and hides the internet controls.
            if (OfflineUnlockButton.Title == "Offline Unlock")
            {
                //Change form to show that the user wants to unlock using the offline method
                ExitButton.Title = "Cancel";
                OfflineUnlockButton.Title = "Unlock Now";
                InternetUnlockButton.Hidden = true;
                InternetUnlockInstructionsLabel.Hidden = true;
                LicenseKeyInputLabel.Hidden = false;
                EmailAddressInputLabel.Hidden = false;
                PhoneNumberInputLabel.Hidden = false;
                ActivationCodeInputLabel.Hidden = false;
                LicenseKeyTextBox.Hidden = false;
                EmailAddressTextBox.Hidden = false;
                PhoneNumberTextBox.Hidden = false;
                ActivationCodeTextBox.Hidden = false;
                ExtraOfflineInstructionLabel.Hidden = false;
                OfflineUnlockInstructionsLabel.StringValue = "WARNING: This must be your study computer. The license key is for one (1) computer only. Time begins once you unlock.";
            }
            else if (CheckInformation())
            {
                //Set the activation code
                m_AppLic.SetActivationCode(ActivationCodeTextBox.StringValue);
                // The offline path passes the activation code, not the typed license key, to the
                // license object. The key is only written to the database after a status of 1.
                m_AppLic.Information1Value = EmailAddressTextBox.StringValue;
                m_AppLic.Information2Value = PhoneNumberTextBox.StringValue;

                //Check if the activation code is right
                m_AppLic.ActivateSecurity();

                // Unlike the internet path, any status other than 1 shows the same generic alert,
                // and no key comparison or CustomData rebuild happens.
                if (m_AppLic.GetLicenseStatus() == 1)
                {
                    //save the User Info and License ID in the database
                    CDatabase db = new CDatabase();
                    db.ExecuteSQL("Update t_System SET UserInfo1=@UserInfo1, UserInfo2=@UserInfo2, LicenseID=@LicenseID",
                        new SqliteParameter("@UserInfo1", EmailAddressTextBox.StringValue),
                        new SqliteParameter("@UserInfo2", PhoneNumberTextBox.StringValue),
                        new SqliteParameter("@LicenseID", LicenseKeyTextBox.StringValue));

                    //Active
                    MessageBox.Show("You have successfully activated the software.", "TopScore Pro");
                    NSApplication.SharedApplication.StopModal();
                }
                else
                {
                    MessageBox.Show("Invalid License.", "TopScore Pro");
                }
            }
		}

        #endregion

        #region Overriden method

        /// <summary>
        /// Runs once the nib's outlets are connected, so this is the first point where labels can
        /// be written. It needs m_AppLic from the third constructor. Any exception shows one plain
        /// alert and skips the handler wiring at the end, so the buttons then do nothing.
        /// </summary>
        public override void AwakeFromNib()
        {
            try
            {
                base.AwakeFromNib();

                //Set Version Number
                NSBundle appBundle = NSBundle.MainBundle;
                // Example: a short version of "2.1", a bundle version of "45" and m_sTest "X" give
                // "2.1.45 for the X".
                VersionNumberLabel.StringValue = appBundle.ObjectForInfoDictionary("CFBundleShortVersionString").ToString() + "." +
                                                    appBundle.ObjectForInfoDictionary("CFBundleVersion").ToString() + 
                                                    " for the " + m_sTest;

                // Runs before the status is read, so the status reflects the license as it is now.
                m_AppLic.ActivateSecurity();

                if (m_AppLic.GetLicenseStatus() == 1)
                {
                    //License is activated
                    ActivationStatusLabel.StringValue = "License is active";

                    // The start stamp is the first eight characters of CustomData when it is set,
                    // otherwise GetFirstUseDate. Either way it must be yyyyMMdd digits. After the
                    // internet path rebuilds CustomData, the count starts again from that day.
                    string sMacBase = string.Empty;
                    if (m_AppLic.CustomData == string.Empty)
                    {
                        sMacBase = m_AppLic.GetFirstUseDate();
                    }
                    else
                    {
                        sMacBase = m_AppLic.CustomData.Substring(0, 8);
                    }
                    // Fixed positions: characters 0–3 are the year, 4–5 the month and 6–7 the day.
                    // Non-digit text throws a FormatException into the catch.
                    short iYear = Convert.ToInt16(sMacBase.Substring(0, 4));
                    short iMonth = Convert.ToInt16(sMacBase.Substring(4, 2));
                    short iDay = Convert.ToInt16(sMacBase.Substring(6, 2));

                    // Shown as month-day-year with no zero padding, for example "3-7-2000" style
                    // output for a stamp ending in 0307.
                    FirstUseDateLabel.StringValue = iMonth.ToString() + "-" + iDay.ToString() + "-" + iYear.ToString();

                    DateTime dtEndResult = new DateTime(iYear, iMonth, iDay);
                    // The end date is the start date plus the feature code, read as a number of
                    // days.
                    dtEndResult = dtEndResult.AddDays(Convert.ToDouble(m_AppLic.GetFeatureCode()));
                    TimeSpan ts = dtEndResult - DateTime.Now.ToUniversalTime();
                    // ts.Days drops the partial day, and the +1 counts the current day. Example:
                    // 10 days and 6 hours left gives Days 10, so "11" is shown. Within the first
                    // 24 hours after the end, Days is 0, so "1" is shown.
                    DaysLeftLabel.StringValue = (ts.Days + 1).ToString();

                    // When the license reports an expiry date, DaysLeftLabel ends up showing that
                    // date in place of the day count.
                    if (!string.IsNullOrWhiteSpace(m_AppLic.GetExpiryDate()))
                    {
                        DaysLeftLabel.StringValue = "Expiry Date:";
                        DaysLeftLabel.StringValue = m_AppLic.GetExpiryDate();
                    }

                    FingerprintLabel.StringValue = m_AppLic.GetFingerprint(true);

                    //Retrieve the license id from the database
                    CDatabase db = new CDatabase();
                    // Each field is read with its own query from t_System. If the table has no
                    // row, GetValue returns null and ToString throws, which sends control to the
                    // catch and skips the handler wiring.
                    LicenseKeyLabel.StringValue = db.GetValue("SELECT LicenseID FROM t_System").ToString();
                    EmailAddressLabel.StringValue = db.GetValue("SELECT UserInfo1 FROM t_System").ToString();
                    PhoneNumberLabel.StringValue = db.GetValue("SELECT UserInfo2 FROM t_System").ToString(); 
                }
                else
                {
                    ActivationStatusLabel.StringValue = "Not Activated";
                    FingerprintLabel.StringValue = m_AppLic.GetFingerprint(true);
                }

                // Handlers are attached here, not in a constructor, because the outlets are null
                // until the nib has loaded. Calling AwakeFromNib a second time would attach each
                // handler twice.
                ExitButton.Activated += delegate(object sender, EventArgs e) {
                    this.ExitButton_Click(sender, e);
                };
                UnlockHelpButton.Activated += delegate {
                    // Opens a nested modal session for the help window. Control returns here after
                    // that window stops its modal run, and then the help controller is closed and
                    // released.
                    UnlockHelpController unlockHelpController = new UnlockHelpController();
					NSApplication.SharedApplication.RunModalForWindow (unlockHelpController.Window);
					unlockHelpController.Close();
					unlockHelpController.Dispose ();
					unlockHelpController = null;
                };
                InternetUnlockButton.Activated += delegate(object sender, EventArgs e) {
                    this.InternetUnlockButton_Click(sender, e);
                };
                OfflineUnlockButton.Activated += delegate(object sender, EventArgs e) {
                    this.OfflineUnlockButton_Click(sender, e);
                };
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        #endregion

        #region Outlets

        /// <summary>
        /// Set by the nib loader when the window loads; each outlet is null before AwakeFromNib.
        /// </summary>
        [Outlet]
        private NSTextField ActivationCodeInputLabel { get; set; }

        [Outlet]
        private NSTextField ActivationCodeTextBox { get; set; }

        [Outlet]
        private NSTextField ActivationStatusLabel { get; set; }

        [Outlet]
        private NSTextField DaysLeftLabel { get; set; }

        [Outlet]
        private NSTextField EmailAddressInputLabel { get; set; }

        [Outlet]
        private NSTextField EmailAddressLabel { get; set; }

        [Outlet]
        private NSTextField EmailAddressTextBox { get; set; }

        [Outlet]
        private NSButton ExitButton { get; set; }

        [Outlet]
        private NSTextField ExtraOfflineInstructionLabel { get; set; }

        [Outlet]
        private NSTextField FingerprintLabel { get; set; }

        [Outlet]
        private NSTextField FirstUseDateLabel { get; set; }

        [Outlet]
        private NSTextField FirstUseLabel { get; set; }

        [Outlet]
        private NSButton InternetUnlockButton { get; set; }

        [Outlet]
        private NSTextField InternetUnlockInstructionsLabel { get; set; }

        [Outlet]
        private NSTextField LicenseKeyInputLabel { get; set; }

        [Outlet]
        private NSTextField LicenseKeyLabel { get; set; }

        [Outlet]
        private NSTextField LicenseKeyTextBox { get; set; }

        [Outlet]
        private NSButton OfflineUnlockButton { get; set; }

        [Outlet]
        private NSTextField OfflineUnlockInstructionsLabel { get; set; }

        [Outlet]
        private NSTextField PhoneNumberInputLabel { get; set; }

        [Outlet]
        private NSTextField PhoneNumberLabel { get; set; }

        [Outlet]
        private NSTextField PhoneNumberTextBox { get; set; }

        [Outlet]
        private NSButton UnlockHelpButton { get; set; }

        [Outlet]
        private NSTextField VersionNumberLabel { get; set; }

        /// <summary>
        /// Disposes the managed wrapper of each connected outlet and clears it, so later access
        /// sees null instead of a disposed object.
        /// </summary>
        void ReleaseDesignerOutlets ()
        {
            if (ActivationCodeInputLabel != null) {
                ActivationCodeInputLabel.Dispose ();
                ActivationCodeInputLabel = null;
            }

            if (ActivationCodeTextBox != null) {
                ActivationCodeTextBox.Dispose ();
                ActivationCodeTextBox = null;
            }

            if (ActivationStatusLabel != null) {
                ActivationStatusLabel.Dispose ();
                ActivationStatusLabel = null;
            }

            if (DaysLeftLabel != null) {
                DaysLeftLabel.Dispose ();
                DaysLeftLabel = null;
            }

            if (EmailAddressInputLabel != null) {
                EmailAddressInputLabel.Dispose ();
                EmailAddressInputLabel = null;
            }

            if (EmailAddressLabel != null) {
                EmailAddressLabel.Dispose ();
                EmailAddressLabel = null;
            }

            if (EmailAddressTextBox != null) {
                EmailAddressTextBox.Dispose ();
                EmailAddressTextBox = null;
            }

            if (ExitButton != null) {
                ExitButton.Dispose ();
                ExitButton = null;
            }

            if (ExtraOfflineInstructionLabel != null) {
                ExtraOfflineInstructionLabel.Dispose ();
                ExtraOfflineInstructionLabel = null;
            }

            if (FingerprintLabel != null) {
                FingerprintLabel.Dispose ();
                FingerprintLabel = null;
            }

            if (FirstUseDateLabel != null) {
                FirstUseDateLabel.Dispose ();
                FirstUseDateLabel = null;
            }

            if (FirstUseLabel != null) {
                FirstUseLabel.Dispose ();
                FirstUseLabel = null;
            }

            if (InternetUnlockButton != null) {
                InternetUnlockButton.Dispose ();
                InternetUnlockButton = null;
            }

            if (InternetUnlockInstructionsLabel != null) {
                InternetUnlockInstructionsLabel.Dispose ();
                InternetUnlockInstructionsLabel = null;
            }

            if (LicenseKeyInputLabel != null) {
                LicenseKeyInputLabel.Dispose ();
                LicenseKeyInputLabel = null;
            }

            if (LicenseKeyLabel != null) {
                LicenseKeyLabel.Dispose ();
                LicenseKeyLabel = null;
            }

            if (LicenseKeyTextBox != null) {
                LicenseKeyTextBox.Dispose ();
                LicenseKeyTextBox = null;
            }

            if (OfflineUnlockButton != null) {
                OfflineUnlockButton.Dispose ();
                OfflineUnlockButton = null;
            }

            if (OfflineUnlockInstructionsLabel != null) {
                OfflineUnlockInstructionsLabel.Dispose ();
                OfflineUnlockInstructionsLabel = null;
            }

            if (PhoneNumberInputLabel != null) {
                PhoneNumberInputLabel.Dispose ();
                PhoneNumberInputLabel = null;
            }

            if (PhoneNumberLabel != null) {
                PhoneNumberLabel.Dispose ();
                PhoneNumberLabel = null;
            }

            if (PhoneNumberTextBox != null) {
                PhoneNumberTextBox.Dispose ();
                PhoneNumberTextBox = null;
            }

            if (UnlockHelpButton != null) {
                UnlockHelpButton.Dispose ();
                UnlockHelpButton = null;
            }

            if (VersionNumberLabel != null) {
                VersionNumberLabel.Dispose ();
                VersionNumberLabel = null;
            }
        }

        #endregion
    }
}
