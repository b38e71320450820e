using MonoMac.Foundation;

namespace TopScorePro
{
	partial class TestWindow
	{
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
