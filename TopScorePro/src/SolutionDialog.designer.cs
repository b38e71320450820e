using MonoMac.Foundation;

namespace TopScorePro
{
	partial class SolutionDialog
	{
		void ReleaseDesignerOutlets ()
		{
		}
	}

	partial class SolutionDialogController
	{
		[Outlet]
		MonoMac.AppKit.NSTextField CorrectAnswerLabel { get; set; }

		[Outlet]
		MonoMac.AppKit.NSTextField CorrectOrNotLabel { get; set; }

		[Outlet]
		MonoMac.AppKit.NSButton PrintButton { get; set; }

		[Outlet]
		MonoMac.AppKit.NSTextField QuestionNumberLabel { get; set; }

		[Outlet]
		MonoMac.AppKit.NSTextField SectionLabel { get; set; }

		[Outlet]
		MonoMac.WebKit.WebView SolutionBrowser { get; set; }

		[Outlet]
		MonoMac.AppKit.NSTextField SubtopicLabel { get; set; }

		[Outlet]
		MonoMac.AppKit.NSTextField TestNumberLabel { get; set; }

		[Outlet]
		MonoMac.AppKit.NSTextField TimeSpentLabel { get; set; }

		[Outlet]
		MonoMac.AppKit.NSTextField TopicLabel { get; set; }
		
		void ReleaseDesignerOutlets ()
		{
			if (PrintButton != null) {
				PrintButton.Dispose ();
				PrintButton = null;
			}

			if (CorrectAnswerLabel != null) {
				CorrectAnswerLabel.Dispose ();
				CorrectAnswerLabel = null;
			}

			if (CorrectOrNotLabel != null) {
				CorrectOrNotLabel.Dispose ();
				CorrectOrNotLabel = null;
			}

			if (QuestionNumberLabel != null) {
				QuestionNumberLabel.Dispose ();
				QuestionNumberLabel = null;
			}

			if (SectionLabel != null) {
				SectionLabel.Dispose ();
				SectionLabel = null;
			}

			if (SolutionBrowser != null) {
				SolutionBrowser.Dispose ();
				SolutionBrowser = null;
			}

			if (SubtopicLabel != null) {
				SubtopicLabel.Dispose ();
				SubtopicLabel = null;
			}

			if (TestNumberLabel != null) {
				TestNumberLabel.Dispose ();
				TestNumberLabel = null;
			}

			if (TimeSpentLabel != null) {
				TimeSpentLabel.Dispose ();
				TimeSpentLabel = null;
			}

			if (TopicLabel != null) {
				TopicLabel.Dispose ();
				TopicLabel = null;
			}
		}
	}
}
