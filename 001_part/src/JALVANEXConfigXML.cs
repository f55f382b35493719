/*
 * Config variant whose processing step creates an XML parser, then passes the text to the base
 * class.
 */
using UnityEngine;

public class JALVANEXConfigXML : JALVANEXConfig
{
	protected override void ProcessCfg( string text )
	{
        XMLParser xml = new XMLParser();
		
		base.ProcessCfg(text);
	}

    protected override void ApplyABTests()
    {

    }
}
