using System;
using MonoMac.AppKit;
using MonoMac.Foundation;
using Mono.Data.Sqlite;
using MonoMac.ObjCRuntime;

namespace TopScorePro
{
    /// <summary>
    /// The registered name must match the window class named in the XIB for it to be created as
    /// this type.
    /// </summary>
    [Register ("PeriodicTable")]	
	public class PeriodicTable : NSWindow {

        #region constructor
        // Called when created from unmanaged code
        public PeriodicTable (IntPtr handle) : base (handle)
        {

            // Both constructors share one setup path, so a window gets the same setup whether it
            // is built from native code or from the XIB.
            Initialize ();
        }
        
        // Called when created directly from a XIB file
        [Export ("initWithCoder:")]
        public PeriodicTable (NSCoder coder) : base (coder)
        {
            Initialize ();
        }
        
        // Shared initialization code
        void Initialize ()
        {

        }

        #endregion
    }
}
