using System;
using System.Linq;
using MonoMac.Foundation;
using MonoMac.AppKit;
using MonoMac.ObjCRuntime;

namespace TopScorePro
{
	[Register("UnlockHelp")]
	public partial class UnlockHelp : NSWindow
	{
		#region Constructors
		// Called when created from unmanaged code
		public UnlockHelp (IntPtr handle) : base (handle)
		{
			Initialize ();
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public UnlockHelp (NSCoder coder) : base (coder)
		{
			Initialize ();
		}
		
		// Shared initialization code
		void Initialize ()
		{

		}
		#endregion
	}
	
	[Register("UnlockHelpController")]
	public partial class UnlockHelpController : NSWindowController
	{
		#region Constructors
		// Called when created from unmanaged code
		public UnlockHelpController (IntPtr handle) : base (handle)
		{
			Initialize ();
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public UnlockHelpController (NSCoder coder) : base (coder)
		{
			Initialize ();
		}
		
		// Call to load from the XIB/NIB file
		public UnlockHelpController () : base ("UnlockHelp")
		{
			Initialize ();
		}
		
		// Shared initialization code
		void Initialize ()
		{
		}
		#endregion
		//strongly typed window accessor
		public new UnlockHelp Window {
			get {
				return (UnlockHelp)base.Window;
			}
		}
		
		public override void AwakeFromNib()
		{
			base.AwakeFromNib ();
			// The OK button only ends the modal loop; the caller is expected to close the window
			// afterwards.
			OkButton.Activated += ((object sender, EventArgs e) => {
				NSApplication.SharedApplication.StopModal ();
			});
		}
	}
}
