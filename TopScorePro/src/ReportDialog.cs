using System;
using System.Linq;
using MonoMac.Foundation;
using MonoMac.AppKit;

namespace TopScorePro
{
	[Register ("ReportDialog")]
	public partial class ReportDialog : NSWindow
	{
		#region Constructors

		// Called when created from unmanaged code
		public ReportDialog (IntPtr handle) : base (handle)
		{
			// Both constructors run the same empty Initialize.
			Initialize ();
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public ReportDialog (NSCoder coder) : base (coder)
		{
			Initialize ();
		}

		// Shared initialization code
		void Initialize ()
		{
		}
		#endregion
		

		/// <summary>
		/// No outlets live on this window; ReportDialogController owns the WebView and print
		/// button.
		/// </summary>
		private void ReleaseDesignerOutlets ()
		{
		}
	}
}
