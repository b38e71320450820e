/*
 * Shows a tech-support and credits window whose message depends on the test name given to its
 * controller, and whose label shows the test type read from the t_System table. Only the string
 * constructor sets that name; the other constructors leave it null, so the message text from the
 * XIB is kept. The OK button and the window delegate both call StopModal, so either way the modal
 * loop running the window returns, after which the About dialog closes and disposes it.
 */
using System;
using System.Linq;
using MonoMac.Foundation;
using MonoMac.AppKit;
using MonoMac.ObjCRuntime;

namespace TopScorePro
{
	[Register("TechSupport")]
	public partial class TechSupport : NSWindow
	{
		#region Constructors
		// Called when created from unmanaged code
		public TechSupport (IntPtr handle) : base (handle)
		{
			Initialize ();
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public TechSupport (NSCoder coder) : base (coder)
		{
			Initialize ();
		}
		
		// Shared initialization code
		void Initialize ()
		{
		}
		#endregion
	}
	
	class TechSupportDelegate : NSWindowDelegate
	{		
		public TechSupportDelegate ()
		{
		}
		
		/// <summary>
		/// Closing with the title bar ends the modal session just as OK does, so the caller's
		/// RunModalForWindow returns.
		/// </summary>
		public override void WillClose (NSNotification notification)
		{
			NSApplication.SharedApplication.StopModal ();
		}
	}
	
	[Register("TechSupportController")]
	public partial class TechSupportController : NSWindowController
	{
		/// <summary>
		/// Test name chosen by the caller; AwakeFromNib compares it against exact, case-sensitive
		/// values.
		/// </summary>
		private string m_sTest;
		
		#region Constructors
		// Called when created from unmanaged code
		public TechSupportController (IntPtr handle) : base (handle)
		{
			Initialize ();
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public TechSupportController (NSCoder coder) : base (coder)
		{
			Initialize ();
		}
		
		// Call to load from the XIB/NIB file
		public TechSupportController (string sTest) : base ("TechSupport")
		{
			// Set in the constructor body, before anything reads Window and loads the nib, so
			// AwakeFromNib sees it.
			m_sTest = sTest;			
			Initialize ();
		}
		
		// Shared initialization code
		void Initialize ()
		{
		}
		#endregion
		//strongly typed window accessor
		public new TechSupport Window {
			get {
				return (TechSupport)base.Window;
			}
		}
		
		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
			OkButton.Activated += ((object sender, EventArgs e) => {
				NSApplication.SharedApplication.StopModal ();
			});
			
			CDatabase db = new CDatabase ();
			// The label comes from the database, not from m_sTest, so the two can differ if a
			// caller passes another name.
			TestLabel.StringValue = db.GetValue ("SELECT TestType FROM t_System").ToString ();
			
			// Only "OAT" and "PCAT" match; any other value, including null or "oat", leaves the
			// XIB text unchanged. In both messages "\r" breaks a line and "\r\r" starts a new
			// paragraph.
			if (m_sTest == "OAT") {
				MessageText.StringValue = "Special thanks to all the current optometry students, doctors, professors, editors, optometry " +
			    "schools, and professional optometry organizations for the information each contributed to make this product possible. We " +
			    "couldn't have done it without you!\r\r" +
			    "TopScore Pro® for the OAT is specifically designed to provide the prospective optometry student with an authentic and accurate " +
			    "experience of taking the computerized OAT BEFORE sitting for the actual exam.\r\r" +
			    "All of us at VelveRex wish you the very best of luck as you prepare to take the OAT and pursue the exciting career of optometry.\r\r" +
			    "For technical support, answers to frequently asked questions, or to contact us, please visit us on the World \r" +
			    "Wide Web at www.velverex.com.\r\r" +
			    "Thank you for purchasing TopScore Pro® for the OAT.\r\r" +
			    "Please report software piracy to:\r" +
			    "piracy@velverex.com.";
			} else if (m_sTest == "PCAT") {
				MessageText.StringValue = "Special thanks to all the current pharmacology students, doctors, professors, editors, pharmacology " +
			    "schools, and professional pharmacology organizations for the information each contributed to make this product possible. We " +
			    "couldn't have done it without you!\r\r" +
			    "TopScore Pro® for the PCAT is specifically designed to provide the prospective pharmacology student with an authentic and accurate " +
			    "experience of taking the computerized PCAT BEFORE sitting for the actual exam.\r\r" +
			    "All of us at VelveRex wish you the very best of luck as you prepare to take the PCAT and pursue the exciting career of pharmacology.\r\r" +
			    "For technical support, answers to frequently asked questions, or to contact us, please visit us on the World \r" +
			    "Wide Web at www.velverex.com.\r\r" +
			    "Thank you for purchasing TopScore Pro® for the PCAT.\r\r" +
			    "Please report software piracy to:\r" +
			    "piracy@velverex.com.";
			}
			
			Window.Delegate = new TechSupportDelegate ();
		}
	}
}
