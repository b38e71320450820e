using TopScorePro;
using System;
using MonoMac.Foundation;
using MonoMac.AppKit;
using MonoMac.ObjCRuntime;

namespace TopScorePro
{
	[Register("TestWindow")]
	public partial class TestWindow : NSWindow
	{
		#region Constructors
		// Called when created from unmanaged code
		public TestWindow (IntPtr handle) : base (handle)
		{
			Initialize ();
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public TestWindow (NSCoder coder) : base (coder)
		{
			Initialize ();
		}
		
		// Shared initialization code
		void Initialize ()
		{
		}
		#endregion
	}
	
	/// <summary>
	/// Owns the database connection for the test window and closes it when that window closes.
	/// </summary>
	class TestWindowDelegate : NSWindowDelegate
	{
		private CDatabase m_Database;
		
		public TestWindowDelegate (ref CDatabase database)
		{
			m_Database = database;
		}
		
		public override void WillClose (NSNotification notification)
		{
			// Any later use of this CDatabase after close finds the connection closed.
			m_Database.Connection.Close ();
			m_Database = null;
		}
	}
}
