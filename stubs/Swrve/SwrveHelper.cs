// Stand-in for the Swrve SDK's SwrveHelper: only its log switch.
namespace Swrve.Helpers
{
	public static class SwrveHelper
	{
		public static bool Verbose;
	}
}
