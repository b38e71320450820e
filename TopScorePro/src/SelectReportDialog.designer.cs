using MonoMac.Foundation;

namespace TopScorePro
{
	partial class SelectReportDialog
	{
		void ReleaseDesignerOutlets ()
		{
		}
	}

	partial class SelectReportDialogController
	{
		[Outlet]
		MonoMac.AppKit.NSButton CancelButton { get; set; }

		[Outlet]
		MonoMac.AppKit.NSButton RunReportButton { get; set; }

		[Outlet]
		MonoMac.AppKit.NSPopUpButton TestNumberCombo { get; set; }

		[Outlet]
		MonoMac.AppKit.NSPopUpButton TestSectionCombo { get; set; }
		
		void ReleaseDesignerOutlets ()
		{
			if (TestSectionCombo != null) {
				TestSectionCombo.Dispose ();
				TestSectionCombo = null;
			}

			if (TestNumberCombo != null) {
				TestNumberCombo.Dispose ();
				TestNumberCombo = null;
			}

			if (RunReportButton != null) {
				RunReportButton.Dispose ();
				RunReportButton = null;
			}

			if (CancelButton != null) {
				CancelButton.Dispose ();
				CancelButton = null;
			}
		}
	}
}
