// Stand-in for the PlayHaven SDK's PlayHavenContentRequester: only the project's flag that blocks
// content requests (the stand-in shows no content either way).
namespace PlayHaven
{
	public class PlayHavenContentRequester
	{
		public static bool s_blockRequests;
	}
}
