/*
 * Application delegate that drives the menu bar. It creates the main window controller, which
 * fills m_sTestType from the database and sets up the license object, then in AwakeFromNib wires
 * Activated handlers on the menu items and retitles or hides items by test type. There are two
 * menu modes: home mode, set at launch with the test-mode items hidden, and test mode, toggled by
 * SwitchMenus. EnableMenus also hides the home items until the license status is 1. Test-time menu
 * commands go to the TestWindowController made by the most recent Start Test. Options, Unlock,
 * About and report selection run as modal dialogs and are disposed once their modal session ends.
 */
using System;
using System.IO;
using System.Drawing;
using AppLicLibrary;

using MonoMac.Foundation;
using MonoMac.AppKit;

namespace TopScorePro
{
	[MonoMac.Foundation.Register("AppDelegate")]
	public class AppDelegate : MonoMac.AppKit.NSApplicationDelegate
	{
		/// <summary>
		/// Owns the main window; its constructor also resolves the test type and the license
		/// settings.
		/// </summary>
		MainWindowController mainWindowController;
		/// <summary>
		/// Passed to the main window controller and the unlock dialogs; menu visibility is decided
		/// from its GetLicenseStatus afterwards.
		/// </summary>
		CAppLicControl m_AppLic;
		/// <summary>
		/// Test type code; DAT, CDAT, OAT and PCAT are the values handled. The MainWindowController
		/// constructor writes it through its ref argument after reading it from the database.
		/// </summary>
		string m_sTestType;
		/// <summary>
		/// Controller for the current test session; null until Start Test runs, and replaced by
		/// each new test.
		/// </summary>
		TestWindowController testWindowController;

		/// <summary>
		/// Folder inside the app bundle that holds the study guides and the tutorial opened from
		/// the help menu.
		/// </summary>
		string m_sPathToHelpFiles;

		public AppDelegate()
		{
			m_AppLic = new CAppLicControl ();
			// AwakeFromNib reads m_sTestType, so it depends on this call. Passing the field by ref
			// lets the controller's database lookup assign it here.
			mainWindowController = new MainWindowController(ref m_AppLic, ref m_sTestType);
			m_sPathToHelpFiles = System.IO.Path.Combine(NSBundle.MainBundle.BundlePath, "Contents/Resources/TopScore Pro Study Stuff");
		}

		/// <summary>
		/// Switches between home mode (bTest false) and test mode (bTest true). The two groups are
		/// always set to opposite states, so exactly one group is visible.
		/// </summary>
		public void SwitchMenus(Boolean bTest)
		{
			TestSessionMenuItem.Hidden = bTest;
			ReportsMenuItem.Hidden = bTest;
			UnlockMenuItem.Hidden = bTest;
			HelpMenuItem.Hidden = bTest;

			TimerMenuItem.Hidden = !bTest;
			PaceSetterMenuItem.Hidden = !bTest;
			GoToQuestionMenuItem.Hidden = !bTest;
			PrintOptionsMenuItem.Hidden = !bTest;
			EndTestMenuOptions.Hidden = !bTest;
		}

		/// <summary>
		/// Shows or hides the home-mode items by license state. The tutorial item is shown only for
		/// DAT and CDAT. The carving guide is changed only for CDAT, so for other types it keeps
		/// whatever state it already had.
		/// </summary>
		public void EnableMenus(Boolean bEnabled)
		{
			TestSessionMenuItem.Hidden = !bEnabled;
			ReportsMenuItem.Hidden = !bEnabled;
			if(m_sTestType == "DAT" || m_sTestType == "CDAT")
				TopScoreProTutorialMenuItem.Hidden = !bEnabled;
			else
				TopScoreProTutorialMenuItem.Hidden = true;
			PreparingForTheDATMenuItem.Hidden = !bEnabled;
			ApplyingToDentalSchoolMenuItem.Hidden = !bEnabled;
			HowToStudyGuideMenuItem.Hidden = !bEnabled;
			if(m_sTestType == "CDAT")
				CarvingGuideMenuItem.Hidden = !bEnabled;
		}
		/// <summary>
		/// Thin setters that expose the private menu outlets, so other classes can change their
		/// visibility or enabled state.
		/// </summary>
		public void TimerMenuItemHidden(Boolean bHidden)
		{
			TimerMenuItem.Hidden = bHidden;
		}
		public void PacerMenuItemHidden(Boolean bHidden)
		{
			PaceSetterMenuItem.Hidden = bHidden;
		}
		
		public void PauseTimerMenuItemEnabled(Boolean bEnabled)
		{
			PauseTimerMenuItem.Enabled = bEnabled;
		}
		
		public void ResumeTimerMenuItemEnabled(Boolean bEnabled)
		{
			ResumeTimerMenuItem.Enabled = bEnabled;
		}
		
		public void DisablePaceSetterMenuItemEnabled(Boolean bEnabled)
		{
			DisablePaceSetterMenuItem.Enabled = bEnabled;
		}
		
		public void EnablePaceSetterMenuItemEnabled(Boolean bEnabled)
		{
			EnablePaceSetterMenuItem.Enabled = bEnabled;
		}
		/// <summary>
		/// Shows the main window once launch completes; its controller was already built in the
		/// constructor.
		/// </summary>
		public override void FinishedLaunching (NSObject notification)
		{
			mainWindowController.Window.MakeKeyAndOrderFront (this);
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
			//create reference to c# launching of window
			if(OptionsMenuItemClick != null) {
				// Modal pattern used by the dialogs here: RunModalForWindow blocks until the
				// dialog ends the modal session, then the window is closed and the controller
				// disposed.
				OptionsMenuItemClick.Activated += (sender, e) =>
				{
					OptionsController options = new OptionsController();
					NSApplication.SharedApplication.RunModalForWindow (options.Window);
					options.Close();
					options.Dispose();
				};
			}
			if(StartTestMenuItemClick != null) {
				StartTestMenuItemClick.Activated += (sender, e) =>
				{
					// CheckLicense may show the unlock dialog itself. Only a valid license leads
					// to the confirmation prompt, and Cancel (false) starts nothing.
					if(mainWindowController.CheckLicense() == true) {
						if(MessageBox.Show("You are about to start a TopScore Pro test.\n\nPrepare your test materials (pencil & paper only).\nClick OK to begin your test session.\n\nGood luck!", "TopScore Pro", "OkCancel")) {
							testWindowController = new TestWindowController(m_sTestType);
							// Places the test window at the main window's origin. In
							// System.Drawing's RectangleF, Top is the Y value, which in Cocoa's
							// bottom-left coordinates is the frame origin.
							testWindowController.Window.SetFrameOrigin(new PointF(mainWindowController.Window.Frame.Left, mainWindowController.Window.Frame.Top));
							// StartTest runs before the window is brought to the front.
							testWindowController.StartTest();
							testWindowController.Window.MakeKeyAndOrderFront(this);
						}
					}
				};
			}
			if(UnlockMenuItemClick != null) {
				UnlockMenuItemClick.Activated += (sender, e) =>
				{
					UnlockController unlockController = new UnlockController(ref m_AppLic, m_sTestType);
					NSApplication.SharedApplication.RunModalForWindow (unlockController.Window);
					unlockController.Close();
					unlockController.Dispose();
					// After the unlock dialog closes, a status of 1 means licensed and shows the
					// home menus; any other value hides them.
					EnableMenus(m_AppLic.GetLicenseStatus() == 1);
				};
			}
			if(PrintMenuItem != null) {
				PrintMenuItem.Activated += (sender, e) =>
				{
					// Prints the window of the most recently started test.
					testWindowController.Window.Print(this);
				};
			}
			if(AboutMenuItem != null) {
				AboutMenuItem.Activated += (sender, e) =>
				{
					AboutDialogController aboutDialogController = new AboutDialogController();
					NSApplication.SharedApplication.RunModalForWindow (aboutDialogController.Window);
					aboutDialogController.Close();
					aboutDialogController.Dispose();
				};
			}
			if(DisablePaceSetterMenuItem != null) {
				DisablePaceSetterMenuItem.Activated += (sender, e) =>
				{
					// These pace setter, timer and end-session handlers forward menu commands to
					// the test session that was started last.
					testWindowController.DisablePaceSetterToolStrip_Click(sender, e);
				};
			}
			if(EnablePaceSetterMenuItem != null) {
				EnablePaceSetterMenuItem.Activated += (sender, e) =>
				{
					testWindowController.EnablePaceSetterToolStrip_Click(sender, e);
				};
			}
			if(PauseTimerMenuItem != null) {
				PauseTimerMenuItem.Activated += (sender, e) =>
				{
					testWindowController.PauseTimerToolStrip_Click(sender, e);
				};
			}
			if(ResumeTimerMenuItem != null) {
				ResumeTimerMenuItem.Activated += (sender, e) =>
				{
					testWindowController.ResumeTimerToolStripMenuItem_Click(sender, e);
				};
			}
			if(StopTestMenuItem != null) {
				StopTestMenuItem.Activated += (sender, e) =>
				{
					testWindowController.EndSessionToolStripMenuItem_Click(sender, e);
				};
			}
			if(ReportTestDetailsMenuItem != null) {
				ReportTestDetailsMenuItem.Activated += (sender, e) =>
				{
					SelectReportDialogController selectReportDialogController = new SelectReportDialogController();
					NSApplication.SharedApplication.RunModalForWindow (selectReportDialogController.Window);
					selectReportDialogController.Close();
					selectReportDialogController.Dispose();
				};
			}
			if(ReportScoreSummaryMenuItem != null) {
				ReportScoreSummaryMenuItem.Activated += (sender, e) =>
				{
					ReportDialogController reportDialogController = new ReportDialogController();
					// Unlike the other dialogs, the score summary opens as an ordinary window,
					// with no modal loop and no reference kept.
					reportDialogController.Window.MakeKeyAndOrderFront(this);
				};
			}

			//switch for test types
			if(m_sTestType == "OAT")
			{
				// DAT and CDAT keep the menu titles from the nib; OAT and PCAT retitle the same
				// two items for their own schools.
				PreparingForTheDATMenuItem.Title = "Preparing for the OAT";
				ApplyingToDentalSchoolMenuItem.Title = "Getting into Optometry School";
			}
			else if(m_sTestType == "PCAT")
			{
				PreparingForTheDATMenuItem.Title = "Preparing for the PCAT";
				ApplyingToDentalSchoolMenuItem.Title = "Getting into Pharmacy School";
			}
			else if(m_sTestType == "CDAT")
			{
				// CDAT shows the carving guide here; the EnableMenus call at the end of this
				// method hides it again when unlicensed.
				CarvingGuideMenuItem.Hidden = false;
			}
			if(TimerMenuItem != null) {
				// Test-mode items start hidden so the app opens in home mode; SwitchMenus(true)
				// reveals them.
				TimerMenuItem.Hidden = true;
			}
			if(PaceSetterMenuItem != null) {
				PaceSetterMenuItem.Hidden = true;
			}
			if(GoToQuestionMenuItem != null) {
				GoToQuestionMenuItem.Hidden = true;
			}
			if(PrintOptionsMenuItem != null) {
				PrintOptionsMenuItem.Hidden = true;
			}
			if(EndTestMenuOptions != null) {
				EndTestMenuOptions.Hidden = true;
			}
			//help menu options
			if(TopScoreProTutorialMenuItem != null) {
				TopScoreProTutorialMenuItem.Activated += (sender, e) =>
				{
					// Help files resolve under m_sPathToHelpFiles, and the full path is passed to
					// Process.Start.
					System.Diagnostics.Process.Start (System.IO.Path.Combine(m_sPathToHelpFiles, "TSPTutorial.pdf"));
				};
			}
			if(PreparingForTheDATMenuItem != null) {
				PreparingForTheDATMenuItem.Activated += (sender, e) =>
				{
					// DAT and CDAT guides are PDFs and OAT and PCAT guides are RTF; any other test
					// type opens nothing.
					if(m_sTestType == "DAT" || m_sTestType == "CDAT") {
						System.Diagnostics.Process.Start (System.IO.Path.Combine(m_sPathToHelpFiles, "Prepare4dat.pdf"));
					}
					else if (m_sTestType == "OAT"){
						System.Diagnostics.Process.Start (System.IO.Path.Combine(m_sPathToHelpFiles, "prepareoat.rtf"));
					}
					else if (m_sTestType == "PCAT"){
						System.Diagnostics.Process.Start (System.IO.Path.Combine(m_sPathToHelpFiles, "preparepcat.rtf"));
					}
				};
			}
			if(ApplyingToDentalSchoolMenuItem != null) {
				ApplyingToDentalSchoolMenuItem.Activated += (sender, e) =>
				{
					if(m_sTestType == "DAT" || m_sTestType == "CDAT") {
						System.Diagnostics.Process.Start (System.IO.Path.Combine(m_sPathToHelpFiles, "Gettingin2ds.pdf"));
					}
					else if (m_sTestType == "OAT")
					{
						System.Diagnostics.Process.Start (System.IO.Path.Combine(m_sPathToHelpFiles, "gettingin2os.rtf"));
					}
					else if (m_sTestType == "PCAT")
					{
						System.Diagnostics.Process.Start (System.IO.Path.Combine(m_sPathToHelpFiles, "gettingin2ps.rtf"));
					}
				};
			}
			if(HowToStudyGuideMenuItem != null) {
				HowToStudyGuideMenuItem.Activated += (sender, e) =>
				{
					if(m_sTestType == "DAT" || m_sTestType == "CDAT") {
						System.Diagnostics.Process.Start (System.IO.Path.Combine(m_sPathToHelpFiles, "Study4dat.pdf"));
					}
					else if (m_sTestType == "OAT"){
						System.Diagnostics.Process.Start (System.IO.Path.Combine(m_sPathToHelpFiles, "studyoat.rtf"));
					}
					else if (m_sTestType == "PCAT"){
						System.Diagnostics.Process.Start (System.IO.Path.Combine(m_sPathToHelpFiles, "studypcat.rtf"));
					}
				};
			}
			if(QuestionNumberMenuItem != null) {
				QuestionNumberMenuItem.Activated += (sender, e) =>
				{
					testWindowController.GoToQuestionLaunchDialog();
				};
			}
			if(CarvingGuideMenuItem != null) {
				CarvingGuideMenuItem.Activated += (sender, e) =>
				{
					// Same folder as m_sPathToHelpFiles, but the path is built from the bundle
					// path directly.
					System.Diagnostics.Process.Start (System.IO.Path.Combine(NSBundle.MainBundle.BundlePath, "Contents/Resources/TopScore Pro Study Stuff/carve/carving.html"));
				};
			}
			
			// Final visibility of the home items follows the license; a status of 1 counts as
			// licensed.
			EnableMenus(m_AppLic.GetLicenseStatus() == 1);
		}
		public override Boolean ApplicationShouldTerminateAfterLastWindowClosed (NSApplication sender)
		{
			// Returning true quits the app when its last window closes, including the main window.
			return true;
		}

		#region Outlets

		[Outlet]
		NSMenuItem AboutMenuItem { get; set; }

		[Outlet]
		NSMenuItem ApplyingToDentalSchoolMenuItem { get; set; }

		[Outlet]
		NSMenuItem CarvingGuideMenuItem { get; set; }

		[Outlet]
		NSMenuItem ComprehensiveStudyGuideMenuItem { get; set; }

		[Outlet]
		NSMenuItem DisablePaceSetterMenuItem { get; set; }

		[Outlet]
		NSMenuItem EnablePaceSetterMenuItem { get; set; }

		[Outlet]
		NSMenuItem EndTestMenuOptions { get; set; }

		[Outlet]
		NSMenuItem GoToQuestionMenuItem { get; set; }

		[Outlet]
		NSMenuItem HelpMenuItem { get; set; }

		[Outlet]
		NSMenuItem HowToStudyGuideMenuItem { get; set; }

		[Outlet]
		NSMenuItem OptionsMenuItemClick { get; set; }

		[Outlet]
		NSMenuItem PaceSetterMenuItem { get; set; }

		[Outlet]
		NSMenuItem PageSetupMenuItem { get; set; }

		[Outlet]
		NSMenuItem PauseTimerMenuItem { get; set; }

		[Outlet]
		NSMenuItem PreparingForTheDATMenuItem { get; set; }

		[Outlet]
		NSMenuItem PrintMenuItem { get; set; }

		[Outlet]
		NSMenuItem PrintOptionsMenuItem { get; set; }

		[Outlet]
		NSMenuItem QuestionNumberMenuItem { get; set; }

		[Outlet]
		NSMenuItem ReportScoreSummaryMenuItem { get; set; }

		[Outlet]
		NSMenuItem ReportsMenuItem { get; set; }

		[Outlet]
		NSMenuItem ReportTestDetailsMenuItem { get; set; }

		[Outlet]
		NSMenuItem ResumeTimerMenuItem { get; set; }

		[Outlet]
		NSMenuItem StartTestMenuItemClick { get; set; }

		[Outlet]
		NSMenuItem StopTestMenuItem { get; set; }

		[Outlet]
		NSMenuItem TestSessionMenuItem { get; set; }

		[Outlet]
		NSMenuItem TimerMenuItem { get; set; }

		[Outlet]
		NSMenuItem TopScoreProTutorialMenuItem { get; set; }

		[Outlet]
		NSMenuItem UnlockMenuItem { get; set; }

		[Outlet]
		NSMenuItem UnlockMenuItemClick { get; set; }
		#endregion

		/// <summary>
		/// Disposes each outlet and sets it to null, so a repeated call skips the outlets already
		/// released.
		/// </summary>
		void ReleaseDesignerOutlets ()
		{
			if (CarvingGuideMenuItem != null) {
				CarvingGuideMenuItem.Dispose ();
				CarvingGuideMenuItem = null;
			}

			if (AboutMenuItem != null) {
				AboutMenuItem.Dispose ();
				AboutMenuItem = null;
			}

			if (ApplyingToDentalSchoolMenuItem != null) {
				ApplyingToDentalSchoolMenuItem.Dispose ();
				ApplyingToDentalSchoolMenuItem = null;
			}

			if (ComprehensiveStudyGuideMenuItem != null) {
				ComprehensiveStudyGuideMenuItem.Dispose ();
				ComprehensiveStudyGuideMenuItem = null;
			}

			if (DisablePaceSetterMenuItem != null) {
				DisablePaceSetterMenuItem.Dispose ();
				DisablePaceSetterMenuItem = null;
			}

			if (EnablePaceSetterMenuItem != null) {
				EnablePaceSetterMenuItem.Dispose ();
				EnablePaceSetterMenuItem = null;
			}

			if (EndTestMenuOptions != null) {
				EndTestMenuOptions.Dispose ();
				EndTestMenuOptions = null;
			}

			if (GoToQuestionMenuItem != null) {
				GoToQuestionMenuItem.Dispose ();
				GoToQuestionMenuItem = null;
			}

			if (HelpMenuItem != null) {
				HelpMenuItem.Dispose ();
				HelpMenuItem = null;
			}

			if (HowToStudyGuideMenuItem != null) {
				HowToStudyGuideMenuItem.Dispose ();
				HowToStudyGuideMenuItem = null;
			}

			if (OptionsMenuItemClick != null) {
				OptionsMenuItemClick.Dispose ();
				OptionsMenuItemClick = null;
			}

			if (PaceSetterMenuItem != null) {
				PaceSetterMenuItem.Dispose ();
				PaceSetterMenuItem = null;
			}

			if (PageSetupMenuItem != null) {
				PageSetupMenuItem.Dispose ();
				PageSetupMenuItem = null;
			}

			if (PauseTimerMenuItem != null) {
				PauseTimerMenuItem.Dispose ();
				PauseTimerMenuItem = null;
			}

			if (PreparingForTheDATMenuItem != null) {
				PreparingForTheDATMenuItem.Dispose ();
				PreparingForTheDATMenuItem = null;
			}

			if (PrintMenuItem != null) {
				PrintMenuItem.Dispose ();
				PrintMenuItem = null;
			}

			if (PrintOptionsMenuItem != null) {
				PrintOptionsMenuItem.Dispose ();
				PrintOptionsMenuItem = null;
			}

			if (QuestionNumberMenuItem != null) {
				QuestionNumberMenuItem.Dispose ();
				QuestionNumberMenuItem = null;
			}

			if (ReportScoreSummaryMenuItem != null) {
				ReportScoreSummaryMenuItem.Dispose ();
				ReportScoreSummaryMenuItem = null;
			}

			if (ReportsMenuItem != null) {
				ReportsMenuItem.Dispose ();
				ReportsMenuItem = null;
			}

			if (ReportTestDetailsMenuItem != null) {
				ReportTestDetailsMenuItem.Dispose ();
				ReportTestDetailsMenuItem = null;
			}

			if (ResumeTimerMenuItem != null) {
				ResumeTimerMenuItem.Dispose ();
				ResumeTimerMenuItem = null;
			}

			if (StartTestMenuItemClick != null) {
				StartTestMenuItemClick.Dispose ();
				StartTestMenuItemClick = null;
			}

			if (StopTestMenuItem != null) {
				StopTestMenuItem.Dispose ();
				StopTestMenuItem = null;
			}

			if (TestSessionMenuItem != null) {
				TestSessionMenuItem.Dispose ();
				TestSessionMenuItem = null;
			}

			if (TimerMenuItem != null) {
				TimerMenuItem.Dispose ();
				TimerMenuItem = null;
			}

			if (TopScoreProTutorialMenuItem != null) {
				TopScoreProTutorialMenuItem.Dispose ();
				TopScoreProTutorialMenuItem = null;
			}

			if (UnlockMenuItem != null) {
				UnlockMenuItem.Dispose ();
				UnlockMenuItem = null;
			}

			if (UnlockMenuItemClick != null) {
				UnlockMenuItemClick.Dispose ();
				UnlockMenuItemClick = null;
			}
		}
	}
}
