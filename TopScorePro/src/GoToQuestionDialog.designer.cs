using MonoMac.Foundation;

namespace TopScorePro
{
	partial class GoToQuestionDialog
	{
		void ReleaseDesignerOutlets ()
		{
		}
	}

	partial class GoToQuestionDialogController
	{
		[Outlet]
		MonoMac.AppKit.NSButton GoButton { get; set; }

		[Outlet]
		MonoMac.AppKit.NSTextField QuestionNumberTextBox { get; set; }
		
		void ReleaseDesignerOutlets ()
		{
			if (QuestionNumberTextBox != null) {
				QuestionNumberTextBox.Dispose ();
				QuestionNumberTextBox = null;
			}

			if (GoButton != null) {
				GoButton.Dispose ();
				GoButton = null;
			}
		}
	}
}
