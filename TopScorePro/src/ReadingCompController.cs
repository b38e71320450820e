using System;
using System.Linq;
using MonoMac.Foundation;
using MonoMac.AppKit;

namespace TopScorePro
{
	[Register ("ReadingCompController")]
	public partial class ReadingCompController : NSWindowController
	{
		#region Constructors
		
		// Called when created from unmanaged code
		public ReadingCompController (IntPtr handle) : base (handle)
		{
			Initialize ();
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public ReadingCompController (NSCoder coder) : base (coder)
		{
			Initialize ();
		}
		
		// Call to load from the XIB/NIB file
		public ReadingCompController () : base ("ReadingComp") 
		{
			Initialize ();	
		}
		
		// Shared initialization code
		void Initialize ()
		{
		}
		
		#endregion
		
		
		#region MyMethods
		//strongly typed window accessor
		public new ReadingComp Window {
			get {
				return (ReadingComp)base.Window;
			}
		}
		
		/// <summary>
		/// Holds the passage so it can be loaded in AwakeFromNib when SetPassage runs before the
		/// nib has connected the WebView.
		/// </summary>
		private string m_sHtml;
		public void SetPassage(string sHTML)
		{
			m_sHtml = sHTML;

			//if the WebView is not null
			if(ReadingCompBrowser != null)
				ReadingCompBrowser.MainFrame.LoadHtmlString(m_sHtml, null);
		}
		#endregion
		
		#region Override methods
		/// <summary>
		/// Loads whatever SetPassage stored; if it was never called, m_sHtml is null and the view
		/// gets no passage.
		/// </summary>
		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
			
			//load the content
			ReadingCompBrowser.MainFrame.LoadHtmlString(m_sHtml, null);
		}
		#endregion
		
		#region Outlets for Views
		//simple WebView from Xcode
		[Outlet]
		MonoMac.WebKit.WebView ReadingCompBrowser { get; set; }
		#endregion
		
		/// <summary>
		/// Disposes the WebView and nulls the outlet so a second call does nothing.
		/// </summary>
		private void ReleaseDesignerOutlets ()
		{
			//WebView
			if(ReadingCompBrowser != null)
			{
				ReadingCompBrowser.Dispose();
				ReadingCompBrowser = null;
			}
		}
	}
}
