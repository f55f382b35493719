using System.Collections.Generic;

/// <summary>
/// Reads "key=value" text, one pair a line, into two lists that line up by position. Blank lines
/// without '=' are skipped; the value is everything after the first '=' (so it may hold a URL with
/// a query).
/// </summary>
public class SimpleLineKVPParser
{
	public static void ParseKVPKeysValues( string text, out string[] keys, out string[] values )
	{
		List<string> keyList = new List<string>();
		List<string> valueList = new List<string>();

		foreach ( string line in text.Split( '\n' ) )
		{
			int sep = line.IndexOf( '=' );
			if ( sep < 0 )
			{
				continue;
			}
			keyList.Add( line.Substring( 0, sep ).Trim() );
			valueList.Add( line.Substring( sep + 1 ).Trim() );
		}

		keys = keyList.ToArray();
		values = valueList.ToArray();
	}
}
