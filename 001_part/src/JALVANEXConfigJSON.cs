/*
 * Config variant that parses the config text as JSON into m_data, then runs the shared base
 * processing.
 */
using UnityEngine;
using System.Collections.Generic;

public class JALVANEXConfigJSON : JALVANEXConfig
{
	protected override void ProcessCfg( string text )
	{
        // The as cast leaves m_data null when the JSON root is not an object.
        m_data = JALVANEX_MiniJSON.Json.Deserialize(text) as System.Collections.Generic.Dictionary<string, object>;
		base.ProcessCfg(text);
	}

    protected override void ApplyABTests()
    {
    }
}
