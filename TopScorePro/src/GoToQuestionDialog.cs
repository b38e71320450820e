using TopScorePro;
using System;
using Mono.Data.Sqlite;
using MonoMac.Foundation;
using MonoMac.AppKit;
using MonoMac.ObjCRuntime;

namespace TopScorePro
{
	[Register("GoToQuestionDialog")]
	public partial class GoToQuestionDialog : NSWindow
	{
		#region Constructors
		// Called when created from unmanaged code
		public GoToQuestionDialog (IntPtr handle) : base (handle)
		{
			Initialize ();
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public GoToQuestionDialog (NSCoder coder) : base (coder)
		{
			Initialize ();
		}
		
		// Shared initialization code
		void Initialize ()
		{
		}
		#endregion
	}

	public class GoToDialogDelegate : NSWindowDelegate
	{
		public GoToDialogDelegate ()
		{
		}
		
		/// <summary>
		/// Closing the window ends the modal loop; m_QuestionNumber then holds whatever the last Go
		/// click parsed, or 0 if none.
		/// </summary>
		public override void WillClose (NSNotification notification)
		{
			NSApplication.SharedApplication.StopModal ();
		}
	}
	
	[Register("GoToQuestionDialogController")]
	public partial class GoToQuestionDialogController : NSWindowController
	{
		private int m_QuestionNumber;

		#region Constructors
		// Called when created from unmanaged code
		public GoToQuestionDialogController (IntPtr handle) : base (handle)
		{
			Initialize ();
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public GoToQuestionDialogController (NSCoder coder) : base (coder)
		{
			Initialize ();
		}
		
		// Call to load from the XIB/NIB file
		public GoToQuestionDialogController () : base ("GoToQuestionDialog")
		{
			Initialize ();
		}
		
		// Shared initialization code
		void Initialize ()
		{
		}
		#endregion
		//strongly typed window accessor
		public new GoToQuestionDialog Window {
			get {
				return (GoToQuestionDialog)base.Window;
			}
		}
		
		/// <summary>
		/// Read this after the modal loop returns; 0 means no valid number was entered.
		/// </summary>
		public int GetQuestionNumber ()
		{
			return m_QuestionNumber;
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
			GoButton.Activated += ((object sender, EventArgs e) => {
				m_QuestionNumber = 0;
				
				// On a failed parse the modal loop stays open so the user can correct the entry;
				// any whole number, including negatives, is accepted.
				if (!int.TryParse (QuestionNumberTextBox.StringValue, out m_QuestionNumber)) {
					MessageBox.Show ("Not a number!", "Error!");
				} else {
					NSApplication.SharedApplication.StopModal ();
				}
			});
			
			Window.Delegate = new GoToDialogDelegate ();
		}
	}
}
