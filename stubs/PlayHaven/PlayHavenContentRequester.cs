// Stand-in for the PlayHaven SDK's PlayHavenContentRequester: only the project's flag that blocks
// content requests (read by the PlayHavenManager stand-in).
namespace PlayHaven
{
	public class PlayHavenContentRequester
	{
		public static bool s_blockRequests;
	}
}
