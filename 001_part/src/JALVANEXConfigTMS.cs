using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class JALVANEXConfigTMS : JALVANEXConfig
{
    void Awake()
    {
        RRGXBoxLiveBridge.OnSigninSuccess += OnSignedIn;
    }
	
	void OnDestroy()
	{
        RRGXBoxLiveBridge.OnSigninSuccess -= OnSignedIn;
    }
	
    private void OnSignedIn(string x, string y)
    {
        StartCoroutine(DownloadCfg_impl());
    }

	public override void DownloadCfg( string fn )
	{
		m_cfgURL = fn;
	}
	
	protected override IEnumerator DownloadCfg_impl()
	{
        AutoCreatedSingleton<RRGXBoxLiveBridge>.Instance.CloudReadFileDictionary(m_cfgURL, true, delegate( object dict )
        {
             m_data = dict as System.Collections.Generic.Dictionary<string, object>;
#if JALVANEX_LOGGING_SPEW
            Debug.Log( "Finished download "+m_cfgURL );
#endif
             ProcessCfg( null );
        }
		);
		yield break;
	}

    protected override void ApplyABTests()
    {
    }
}
