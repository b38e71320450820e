using System;

using MonoMac.Foundation;
using MonoMac.AppKit;

namespace TopScorePro
{
	/// <summary>
	/// The registered name lets the XIB instantiate this managed class.
	/// </summary>
	[MonoMac.Foundation.Register("Options")]
	public class Options : MonoMac.AppKit.NSWindow
	{
		#region Constructors

		// Called when created from unmanaged code
		public Options (IntPtr handle) : base (handle)
		{
			Initialize ();
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public Options (NSCoder coder) : base (coder)
		{
			Initialize ();
		}
		
		// Shared initialization code
		void Initialize ()
		{
		}

		#endregion

		/// <summary>
		/// No outlets are declared, so there is nothing to release.
		/// </summary>
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
