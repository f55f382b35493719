// Stand-in for Prime31's Facebook graph client (Facebook plug-in): only the tokens it holds.
public class Facebook
{
	public static readonly Facebook instance = new Facebook();

	public string accessToken;
	public string appAccessToken;
}
