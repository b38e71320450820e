using System;
using System.Linq;
using MonoMac.Foundation;
using MonoMac.AppKit;

namespace TopScorePro
{
	[Register ("ReadingComp")]
	public partial class ReadingComp : NSWindow
	{
		#region Constructors

		// Called when created from unmanaged code
		public ReadingComp (IntPtr handle) : base (handle)
		{
			// Initialize is shared by both constructors and does nothing yet.
			Initialize ();
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public ReadingComp (NSCoder coder) : base (coder)
		{
			Initialize ();
		}
		
		// Shared initialization code
		void Initialize ()
		{
		}
		
		#endregion
		

		/// <summary>
		/// Nothing to release here; the WebView outlet belongs to ReadingCompController.
		/// </summary>
		private void ReleaseDesignerOutlets ()
		{
		}
	}
}
