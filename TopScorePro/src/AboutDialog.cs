/*
 * Shows an About window whose controller fills a version label from the main bundle and a
 * test-type label from the t_System table, and opens the tech-support window on request. The OK
 * button and the window delegate both call StopModal, so pressing OK or closing the window both
 * return control to whoever ran this window modally.
 */
using System;
using System.Linq;
using MonoMac.Foundation;
using MonoMac.AppKit;
using MonoMac.ObjCRuntime;

namespace TopScorePro
{
	[Register("AboutDialog")]
	public partial class AboutDialog : NSWindow
	{
		#region Constructors
		// Called when created from unmanaged code
		public AboutDialog (IntPtr handle) : base (handle)
		{
			Initialize ();
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public AboutDialog (NSCoder coder) : base (coder)
		{
			Initialize ();
		}
		
		// Shared initialization code
		void Initialize ()
		{

		}
		#endregion
	}
	
	class AboutDialogDelegate : NSWindowDelegate
	{		
		public AboutDialogDelegate ()
		{
		}
		
		/// <summary>
		/// Closing through the title bar also ends the modal session, so a RunModalForWindow caller
		/// is not left waiting.
		/// </summary>
		public override void WillClose (NSNotification notification)
		{
			NSApplication.SharedApplication.StopModal ();
		}
	}
	
	[Register("AboutDialogController")]
	public partial class AboutDialogController : NSWindowController
	{
		#region Constructors
		// Called when created from unmanaged code
		public AboutDialogController (IntPtr handle) : base (handle)
		{
			Initialize ();
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public AboutDialogController (NSCoder coder) : base (coder)
		{
			Initialize ();
		}
		
		// Call to load from the XIB/NIB file
		public AboutDialogController () : base ("AboutDialog")
		{
			Initialize ();
		}
		
		// Shared initialization code
		void Initialize ()
		{
		}
		#endregion
		//strongly typed window accessor
		public new AboutDialog Window {
			get {
				return (AboutDialog)base.Window;
			}
		}
		
		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
			OkButton.Activated += ((object sender, EventArgs e) => {
				NSApplication.SharedApplication.StopModal ();
			});
			
			NSBundle myBundle = NSBundle.MainBundle;
			// Joins the short version and the build number with a dot, e.g. "2.1" and "45" give
			// "2.1.45".
			VersionNumber.StringValue  = myBundle.ObjectForInfoDictionary("CFBundleShortVersionString").ToString () + "." + myBundle.ObjectForInfoDictionary("CFBundleVersion").ToString ();
			
			CDatabase db = new CDatabase ();
			TestType.StringValue = db.GetValue ("SELECT TestType FROM t_System").ToString ();
			TechSupportButton.Activated += ((object sender, EventArgs e) => {
				// The label text is handed on so the support window can pick its message; the
				// nested modal call blocks until that window stops its loop, and only then is it
				// closed and disposed.
				TechSupportController techSupportController = new TechSupportController (TestType.StringValue);
				NSApplication.SharedApplication.RunModalForWindow (techSupportController.Window);
				techSupportController.Close ();
				techSupportController.Dispose ();
			});
			
			Window.Delegate = new AboutDialogDelegate ();
		}
	}
}
