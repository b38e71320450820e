using MonoMac.Foundation;

namespace TopScorePro
{
	partial class UnlockHelp
	{
		void ReleaseDesignerOutlets ()
		{
		}
	}

	partial class UnlockHelpController
	{
		[Outlet]
		MonoMac.AppKit.NSButton OkButton { get; set; }
		
		void ReleaseDesignerOutlets ()
		{
			if (OkButton != null) {
				OkButton.Dispose ();
				OkButton = null;
			}
		}
	}
}
