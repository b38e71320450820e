using System;
using MonoMac.Foundation;
using Foundation = MonoMac.Foundation;
using AppKit = MonoMac.AppKit;

namespace TopScorePro
{
	/// <summary>
	/// Window class created from the XIB under the Objective-C name "Unlock". It declares no
	/// outlets, so there is nothing to release.
	/// </summary>
	[Foundation.Register("Unlock")]
	public class Unlock : AppKit.NSWindow
	{
		#region Constructors

		// Called when created from unmanaged code
		public Unlock(nint handle) : base(handle)
		{
			Initialize();
		}
		
		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public Unlock(Foundation.NSCoder coder) : base(coder)
		{
			Initialize();
		}
		
		// Shared initialization code
		void Initialize()
		{
		}
		
		#endregion

		void ReleaseDesignerOutlets()
		{
		}
	}
}
