/*
 * Shows the result for one test question: test, question and section, the correct answer, whether
 * the user got it right, time spent, topic and subtopic, plus HTML solution text in a web view.
 * Callers pass the data through SetSolution, which stores it in fields and pushes it to the
 * outlets; because the nib may not be loaded yet, UpdateDialog skips null outlets and AwakeFromNib
 * repeats it once they exist. The window delegate keeps a second controller that it passes to the
 * application when the window closes.
 */
using TopScorePro;
using System;
using Mono.Data.Sqlite;
using MonoMac.Foundation;
using MonoMac.AppKit;
using MonoMac.ObjCRuntime;

namespace TopScorePro
{
	[Register("SolutionDialog")]
	public partial class SolutionDialog : NSWindow
	{
		#region Constructors
		// Called when created from unmanaged code
		public SolutionDialog (IntPtr handle) : base (handle)
		{
			Initialize ();
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public SolutionDialog (NSCoder coder) : base (coder)
		{
			Initialize ();
		}
		
		// Shared initialization code
		void Initialize ()
		{
		}
		#endregion
	}
	
	class SolutionWindowDelegate : NSWindowDelegate
	{
		private NSWindowController m_NextWindow;
		
		public SolutionWindowDelegate (NSWindowController nextWindow)
		{
			m_NextWindow = nextWindow;
		}
		
		public override void WillClose (NSNotification notification)
		{			
			// The stored controller is passed as the sender of ArrangeInFront.
			NSApplication.SharedApplication.ArrangeInFront (m_NextWindow);
		}
	}
	
	[Register("SolutionDialogController")]
	public partial class SolutionDialogController : NSWindowController
	{
		// m_iCorrect => 0: Incorrect; 1: Correct; 2: Not Answered
		private string m_sTestNumber;
		private string m_sQuestionNumber;
		private string m_sSection;
		private string m_sAnswer;
		private string m_sTopic;
		private string m_sSubTopic;
		private string m_sSolutionText;
		private int m_iCorrect;
		/// <summary>
		/// Controller handed to the window delegate; it is read when the nib loads, so only a value
		/// set before then reaches the delegate.
		/// </summary>
		private NSWindowController m_NextWindow;
		private DateTime m_dtTimeSpent;
		
		#region Constructors
		// Called when created from unmanaged code
		public SolutionDialogController (IntPtr handle) : base (handle)
		{
			Initialize ();
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public SolutionDialogController (NSCoder coder) : base (coder)
		{
			Initialize ();
		}
		
		// Call to load from the XIB/NIB file
		public SolutionDialogController () : base ("SolutionDialog")
		{
			Initialize ();
		}
		
		// Shared initialization code
		void Initialize ()
		{
		}
		#endregion
		//strongly typed window accessor
		public new SolutionDialog Window {
			get {
				return (SolutionDialog)base.Window;
			}
		}

		public void SetSolution (NSWindowController nextWindow, string sTestNumber, string sQuestionNumber, string sSection, string sAnswer, int iCorrect, DateTime dtTimeSpent, string sTopic, string sSubTopic, string sSolutionText)
		{
			m_NextWindow = nextWindow;
			m_sTestNumber = sTestNumber;
			m_sQuestionNumber = sQuestionNumber;
			m_sSection = sSection;
			m_sAnswer = sAnswer;
			m_sTopic = sTopic;
			m_sSubTopic = sSubTopic;
			m_sSolutionText = sSolutionText;
			m_iCorrect = iCorrect;               // 0: Incorrect; 1: Correct; 2: Not Answered
			m_dtTimeSpent = dtTimeSpent;
			
			UpdateDialog ();
		}
		
		/// <summary>
		/// Ends the modal session before closing, so a caller blocked in RunModalForWindow returns
		/// when the window is closed from code.
		/// </summary>
		public override void Close ()
		{
			NSApplication.SharedApplication.StopModal ();
			base.Close ();
		}
		
		public override void AwakeFromNib ()
		{
	 		base.AwakeFromNib ();
			UpdateDialog ();
			
			Window.Delegate = new SolutionWindowDelegate (m_NextWindow);
			
			PrintButton.Activated += ((object sender, EventArgs e) => {
				Window.Print (Window);
			});
		}
		
		private void UpdateDialog ()
		{			
			if (TestNumberLabel != null) {
				TestNumberLabel.StringValue = m_sTestNumber;
			}
			
			if (QuestionNumberLabel != null) {
				QuestionNumberLabel.StringValue = m_sQuestionNumber;
			}
			
			if (SectionLabel != null) {
				SectionLabel.StringValue = m_sSection;
			}
			
			if (CorrectAnswerLabel != null) {
				CorrectAnswerLabel.StringValue = m_sAnswer;
			}
			
			if (CorrectOrNotLabel != null) {
				// Red for 0, green for 1; every other value, e.g. 2, lands in the last branch as
				// "Not answered" in orange.
				if (m_iCorrect == 0) {
					CorrectOrNotLabel.StringValue = "Incorrect";
					CorrectOrNotLabel.TextColor = NSColor.Red;
				} else if (m_iCorrect == 1) {
					CorrectOrNotLabel.StringValue = "Correct";
					CorrectOrNotLabel.TextColor = NSColor.Green;
				} else {
					CorrectOrNotLabel.StringValue = "Not answered";
					CorrectOrNotLabel.TextColor = NSColor.Orange;
				}
			}
			
			if (TimeSpentLabel != null) {
				// Only the time of day is shown, in 24-hour form: a value whose time part is
				// 00:01:05 displays as "00:01:05", and any date part is dropped.
				TimeSpentLabel.StringValue = m_dtTimeSpent.ToString("HH:mm:ss");
			}
			
			if (TopicLabel != null) {
				TopicLabel.StringValue = m_sTopic;
			}

			if (SubtopicLabel != null) {
				SubtopicLabel.StringValue = m_sSubTopic;
			}
			
			if (SolutionBrowser != null) {
				// Runs on every UpdateDialog call, so a later SetSolution replaces the page shown.
				SolutionBrowser.MainFrame.LoadHtmlString(m_sSolutionText, null);
			}
		}
	}
}
