using MonoMac.Foundation;

namespace TopScorePro
{
	partial class TechSupport
	{
		void ReleaseDesignerOutlets ()
		{
		}
	}

	partial class TechSupportController
	{
		[Outlet]
		MonoMac.AppKit.NSTextFieldCell MessageText { get; set; }

		[Outlet]
		MonoMac.AppKit.NSButton OkButton { get; set; }

		[Outlet]
		MonoMac.AppKit.NSTextField TestLabel { get; set; }
		
		void ReleaseDesignerOutlets ()
		{
			if (TestLabel != null) {
				TestLabel.Dispose ();
				TestLabel = null;
			}

			if (MessageText != null) {
				MessageText.Dispose ();
				MessageText = null;
			}

			if (OkButton != null) {
				OkButton.Dispose ();
				OkButton = null;
			}
		}
	}
}
