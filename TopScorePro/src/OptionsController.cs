/*
 * Lets the user view and change the quiz options kept in t_Options, using a window loaded from the
 * Options nib. AwakeFromNib fills both pop-ups from lookup tables, copies the saved row into the
 * controls, then wires the handlers. OK writes the control values back and ends the modal session,
 * and Cancel ends it without saving. The checkbox handlers keep the pace setter from staying on
 * while the timer is off, and choosing a test reloads its allotted time.
 */
using System;
using MonoMac.Foundation;
using Foundation = MonoMac.Foundation;
using AppKit = MonoMac.AppKit;

namespace TopScorePro
{
	[Foundation.Register("OptionsController")]
	public class OptionsController : AppKit.NSWindowController
	{
		#region Constructors

		// Called when created from unmanaged code
		public OptionsController(nint handle) : base(handle) 
		{
			Initialize();
		}
		
		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public OptionsController(Foundation.NSCoder coder) : base(coder)
		{
			Initialize();
		}
		
		// Call to load from the XIB/NIB file
		public OptionsController() : base("Options") 
		{
			Initialize();
		}
		
		// Shared initialization code
		void Initialize()
		{
		}
		
		#endregion

		//strongly typed window accessor
		public new Options Window {
			get {
				// Casts the base window to Options; the cast throws if the nib's window is another
				// NSWindow class.
				return (Options)base.Window;
			}
		}

		private void GetTimeAllottedFormatRight(string sTimeAllotted)
		{
			// Shows hours without a leading zero, so "1899-12-30 01:30:00" becomes "1:30"; text
			// DateTime.Parse cannot read throws FormatException.
			TimeTextBox.StringValue = DateTime.Parse(sTimeAllotted).ToString("H:mm");
		}

		private void TestSelectedCombo_SelectedIndexChanged(object sender, EventArgs e)
		{
			CDatabase objCDatabase = new CDatabase();
			string sSQL;
			// Single quotes are doubled so the title stays inside the quoted SQL literal; with
			// nothing selected the title becomes an empty string.
			sSQL = "Select TimeAllotted From lt_Tests Where TestSection='" + (TestSelectedCombo.TitleOfSelectedItem ?? "").Replace("'", "''") + "';";
			GetTimeAllottedFormatRight(objCDatabase.GetValue(sSQL).ToString());
			objCDatabase = null;
		}

		private void PaceSetterCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			// Turning the pace setter on forces the timer on.
			if (PaceSetterCheckBox.State == AppKit.NSCellStateValue.On) {
				TimerCheckBox.State = AppKit.NSCellStateValue.On;
			}
		}

		private void TimerCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			// Turning the timer off forces the pace setter off, the mirror of the rule above.
			if (TimerCheckBox.State == AppKit.NSCellStateValue.Off) {
				PaceSetterCheckBox.State = AppKit.NSCellStateValue.Off;
			}
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			// A failure while loading shows its message, but the handlers below are still
			// attached.
			try {
				CDatabase objCDatabase = new CDatabase();
				string sSQL = "Select * FROM lt_TestNumbers";
				var rs = objCDatabase.GetReader(sSQL);
				//fill test number combo
				TestNumberCombo.RemoveAllItems();
				while (rs.Read()) {
					TestNumberCombo.AddItem(rs["TestNumber"].ToString());
				}
				rs.Close();
				//fill test selected combo
				sSQL = "Select * FROM lt_Tests";
				rs = objCDatabase.GetReader(sSQL);
				TestSelectedCombo.RemoveAllItems();
				while (rs.Read()) {
					TestSelectedCombo.AddItem(rs["TestSection"].ToString());
				}
				rs.Close();

				//load existing setup data
				sSQL = "Select * FROM t_Options LIMIT 1";
				rs = objCDatabase.GetReader(sSQL);
				// With no row in t_Options the controls keep their nib defaults.
				if (rs.Read()) {
					System.Console.Write(rs["EnableTimer"].ToString());
					if (Convert.ToBoolean(rs["EnableTimer"])) {
						TimerCheckBox.State = AppKit.NSCellStateValue.On;
					} else {
						TimerCheckBox.State = AppKit.NSCellStateValue.Off;
					}
					if (Convert.ToBoolean(rs["EnablePaceSetter"])) {
						PaceSetterCheckBox.State = AppKit.NSCellStateValue.On;
					} else {
						PaceSetterCheckBox.State = AppKit.NSCellStateValue.Off;
					}

					// Selects the pop-up entries whose titles match the saved values.
					TestSelectedCombo.SetTitle(rs["TestSelected"].ToString());
					TestNumberCombo.SetTitle(rs["TestNumber"].ToString());
					GetTimeAllottedFormatRight(rs["TimeAllotted"].ToString());
				}
				rs.Close();
				objCDatabase = null;
			} catch (Exception ex) {
				MessageBox.Show(ex.Message, "Error!");
			}
			OKButton.Activated += (sender, e) => {
				try {
				CDatabase objCDatabase = new CDatabase();
				// The update has no WHERE clause, so it writes every row of t_Options, while the
				// load reads only the first.
				string sSQL = "Update t_Options Set EnableTimer=";
				if (TimerCheckBox.State == AppKit.NSCellStateValue.On)
					sSQL += "1";
				else
					sSQL += "0";
				// Time is stored as the date 1899-12-30 plus hours and minutes taken at fixed
				// positions: "1:30" gives Substring(0,1) "1" and Substring(2,2) "30", so TimeOfDay
				// is 01:30:00.
				DateTime dtTimeAllotted = new DateTime(1899, 12, 30);
					dtTimeAllotted = dtTimeAllotted.AddHours(Convert.ToDouble(TimeTextBox.StringValue.Substring(0,1)));
					dtTimeAllotted = dtTimeAllotted.AddMinutes(Convert.ToDouble(TimeTextBox.StringValue.Substring(2,2)));
				sSQL += ", TestSelected='" + (TestSelectedCombo.TitleOfSelectedItem ?? "").Replace("'", "''") + "', TimeAllotted='" + dtTimeAllotted.TimeOfDay + "', TestNumber='" + (TestNumberCombo.TitleOfSelectedItem ?? "").Replace("'", "''") + "', EnablePaceSetter=";
				if (PaceSetterCheckBox.State == AppKit.NSCellStateValue.On)
					sSQL += "1";
				else
					sSQL += "0";
				objCDatabase.ExecuteSQL(sSQL);
				objCDatabase = null;
			} catch (Exception ex) {
				MessageBox.Show(ex.Message, "OK_Click");
			}
				// This runs outside the try, so the modal session ends even when saving fails.
				AppKit.NSApplication.SharedApplication.StopModal();
			};
			CancelButton.Activated += (sender, e) => {
				AppKit.NSApplication.SharedApplication.StopModal();
			};
		    	ClearScoresButton.Activated += (sender, e) => {
				// Removes every score and resets each question's mark, answer, result and time,
				// then disables the button.
				CDatabase objCDatabase = new CDatabase();
				objCDatabase.ExecuteSQL("Delete FROM t_Scores");
				objCDatabase.ExecuteSQL("Update t_Questions Set Marked=0, Answer='', CorrectlyAnswered=0, TimeToAnswer='1899-12-30 00:00:00'");
		    	ClearScoresButton.Enabled = false;
			};
			// These handlers run on user clicks only; the State assignments made in code above do
			// not raise Activated.
			PaceSetterCheckBox.Activated += (sender, e) => {
				PaceSetterCheckBox_CheckedChanged(sender, e);
			};
			TimerCheckBox.Activated += (sender, e) => {
				TimerCheckBox_CheckedChanged(sender, e);
			};
			TestSelectedCombo.Activated += (sender, e) => {
				TestSelectedCombo_SelectedIndexChanged(sender, e);
			};
		}

		[Outlet]
		AppKit.NSButton TimerCheckBox { get; set; }

		[Outlet]
		AppKit.NSButton PaceSetterCheckBox { get; set; }

		[Outlet]
		AppKit.NSButton ClearScoresButton { get; set; }

		[Outlet]
		AppKit.NSPopUpButton TestNumberCombo { get; set; }

		[Outlet]
		AppKit.NSPopUpButton TestSelectedCombo { get; set; }

		[Outlet]
		AppKit.NSTextField TimeTextBox { get; set; }

		[Outlet]
		AppKit.NSButton CancelButton { get; set; }

		[Outlet]
		AppKit.NSButton OKButton { get; set; }

		void ReleaseDesignerOutlets()
		{
			// Each outlet that is set is disposed and cleared, so a second call does nothing.
			if (TimerCheckBox != null) {
				TimerCheckBox.Dispose();
				TimerCheckBox = null;
			}
			if (PaceSetterCheckBox != null) {
				PaceSetterCheckBox.Dispose();
				PaceSetterCheckBox = null;
			}
			if (ClearScoresButton != null) {
				ClearScoresButton.Dispose();
				ClearScoresButton = null;
			}
			if (TestNumberCombo != null) {
				TestNumberCombo.Dispose();
				TestNumberCombo = null;
			}
			if (TestSelectedCombo != null) {
				TestSelectedCombo.Dispose();
				TestSelectedCombo = null;
			}
			if (TimeTextBox != null) {
				TimeTextBox.Dispose();
				TimeTextBox = null;
			}
			if (CancelButton != null) {
				CancelButton.Dispose();
				CancelButton = null;
			}
			if (OKButton != null) {
				OKButton.Dispose();
				OKButton = null;
			}
		}
	}

}
