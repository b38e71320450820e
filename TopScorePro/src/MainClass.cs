/*
 * Initializes AppKit, then runs the Cocoa application main loop.
 */
using MonoMac.AppKit;

namespace TopScorePro
{
	class MainClass
	{
		static void Main (string[] args)
		{
			NSApplication.Init ();
			NSApplication.Main (args);
		}
	}
}
