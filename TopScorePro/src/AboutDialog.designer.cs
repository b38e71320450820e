using MonoMac.Foundation;

namespace TopScorePro
{
	partial class AboutDialog
	{
		void ReleaseDesignerOutlets ()
		{
		}
	}

	partial class AboutDialogController
	{
		[Outlet]
		MonoMac.AppKit.NSButton OkButton { get; set; }

		[Outlet]
		MonoMac.AppKit.NSButton TechSupportButton { get; set; }

		[Outlet]
		MonoMac.AppKit.NSTextField TestType { get; set; }

		[Outlet]
		MonoMac.AppKit.NSTextField VersionNumber { get; set; }
		
		void ReleaseDesignerOutlets ()
		{
			if (VersionNumber != null) {
				VersionNumber.Dispose ();
				VersionNumber = null;
			}

			if (TestType != null) {
				TestType.Dispose ();
				TestType = null;
			}

			if (OkButton != null) {
				OkButton.Dispose ();
				OkButton = null;
			}

			if (TechSupportButton != null) {
				TechSupportButton.Dispose ();
				TechSupportButton = null;
			}
		}
	}
}
