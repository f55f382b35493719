// Stand-in for the Swrve SDK's SwrveConfig (settings passed to SwrveSDK.Init).
namespace Swrve
{
	public class SwrveConfig
	{
		public string AppVersion;
		public string Language;
		public string AppStore;
	}
}
