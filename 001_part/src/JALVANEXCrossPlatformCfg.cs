using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The per-build values (e.g. "disttag", the distribution tag), read from the "key=value" lines of
/// the resource JALVANEXCrossPlatformCfg that each build ships with its own values.
/// </summary>
public static class JALVANEXCrossPlatformCfg
{
	private const string kResourceName = "JALVANEXCrossPlatformCfg";

	private static Dictionary<string, string> s_values;

	public static void StaticInitialize()
	{
		s_values = new Dictionary<string, string>();

		TextAsset cfg = Resources.Load( kResourceName, typeof( TextAsset ) ) as TextAsset;
		if ( cfg == null )
		{
			Debug.LogWarning( "No " + kResourceName + " resource", "Platform" );
			return;
		}

		string[] keys;
		string[] values;
		SimpleLineKVPParser.ParseKVPKeysValues( cfg.text, out keys, out values );
		for ( int i = 0; i < keys.Length; ++i )
		{
			s_values[ keys[ i ] ] = values[ i ];
		}
	}

	/// <summary>
	/// The value of key for this build, or "" when the build sets none.
	/// </summary>
	public static string GetValue( string key )
	{
		if ( s_values == null )
		{
			StaticInitialize();
		}

		string value;
		return s_values.TryGetValue( key, out value ) ? value : string.Empty;
	}
}
