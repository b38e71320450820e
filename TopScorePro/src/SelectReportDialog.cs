/*
 * Offers a choice of test number and test section, both loaded from the database when the window
 * loads, and opens a report window for the chosen pair. Both buttons end the modal loop; Run
 * Report first shows the report window without a modal loop, so it stays open after this dialog
 * returns.
 */
using System;
using System.Linq;
using MonoMac.Foundation;
using MonoMac.AppKit;
using MonoMac.ObjCRuntime;
using Mono.Data.Sqlite;

namespace TopScorePro
{
	[Register("SelectReportDialog")]
	public partial class SelectReportDialog : NSWindow
	{
		#region Constructors
		// Called when created from unmanaged code
		public SelectReportDialog (IntPtr handle) : base (handle)
		{
			Initialize ();
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public SelectReportDialog (NSCoder coder) : base (coder)
		{
			Initialize ();
		}
		
		// Shared initialization code
		void Initialize ()
		{

		}
		#endregion
	}
	
	[Register("SelectReportDialogController")]
	public partial class SelectReportDialogController : NSWindowController
	{
		#region Constructors
		// Called when created from unmanaged code
		public SelectReportDialogController (IntPtr handle) : base (handle)
		{
			Initialize ();
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public SelectReportDialogController (NSCoder coder) : base (coder)
		{
			Initialize ();
		}
		
		// Call to load from the XIB/NIB file
		public SelectReportDialogController () : base ("SelectReportDialog")
		{
			Initialize ();
		}
		
		// Shared initialization code
		void Initialize ()
		{
		}
		#endregion
		//strongly typed window accessor
		public new SelectReportDialog Window {
			get {
				return (SelectReportDialog)base.Window;
			}
		}
		
		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
			
			CDatabase db = new CDatabase ();
			string sql = "Select * FROM lt_TestNumbers";
			SqliteDataReader datareader = db.GetReader (sql);
			// Clearing first drops any items placed in the XIB, so the list holds exactly one
			// entry per row of lt_TestNumbers.
			TestNumberCombo.RemoveAllItems ();
			
			while (datareader.Read ()) {
				TestNumberCombo.AddItem (datareader["TestNumber"].ToString ());
			}
			
			// The first reader is closed before the variable is reused for the second query.
			datareader.Close ();
			sql = "Select * FROM lt_Tests";
			datareader = db.GetReader (sql);	
			TestSectionCombo.RemoveAllItems ();
			
			while (datareader.Read ()) {
				TestSectionCombo.AddItem (datareader["TestSection"].ToString ());
			}
			
			datareader.Close ();			
			CancelButton.Activated += ((object sender, EventArgs e) => {
				NSApplication.SharedApplication.StopModal ();
			});
			
			RunReportButton.Activated += ((object sender, EventArgs e) => {
				// The selected title is parsed to a short, e.g. "3" becomes 3; with no selection
				// the title is null and Convert gives 0, while a non-numeric title throws
				// FormatException.
				ReportDialogController reportDialogController = new ReportDialogController (Convert.ToInt16 (TestNumberCombo.TitleOfSelectedItem), TestSectionCombo.TitleOfSelectedItem);
				reportDialogController.Window.MakeKeyAndOrderFront (this);
				// Stops only this dialog's modal loop; the report window was already ordered front
				// and stays open.
				NSApplication.SharedApplication.StopModal ();
			});
		}
	}
}
