using TopScorePro;
using System;
using Mono.Data.Sqlite;
using MonoMac.Foundation;
using MonoMac.AppKit;
using MonoMac.ObjCRuntime;

namespace TopScorePro
{
	/// <summary>
	/// Controller for the periodic table window, loaded from the "PeriodicTable" nib; it adds no
	/// behaviour beyond the typed Window accessor.
	/// </summary>
	[Register("PeriodicTableController")]
	public class PeriodicTableController : NSWindowController
	{
		#region Constructors
		// Called when created from unmanaged code
		public PeriodicTableController (IntPtr handle) : base (handle)
		{
			Initialize ();
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public PeriodicTableController (NSCoder coder) : base (coder)
		{
			Initialize ();
		}
		
		// Call to load from the XIB/NIB file
		public PeriodicTableController () : base ("PeriodicTable")
		{
			Initialize ();
		}
		
		// Shared initialization code
		void Initialize ()
		{

		}
		#endregion
		//strongly typed window accessor
		public new PeriodicTable Window {
			get {
				// The cast assumes the nib's window is a PeriodicTable; any other window class
				// throws InvalidCastException here.
				return (PeriodicTable)base.Window;
			}
		}
	}
}
