using UnityEngine;
using System;

public class JALVANEXPlatformHandler : MonoBehaviour
{
	[Serializable]
	public class Filter
	 {
		public string m_key;
		public string m_value;
	 }
	 
   public bool m_iOS = true;
   public bool m_Android = true;
   public bool m_Amazon = true;
   public bool m_Desktop = true;
   public bool m_MetroX86 = true;
	public bool m_MetroARM = true;
   public bool m_WP8 = true;
   public bool m_browser = true;
   
   public bool m_Flash = true;
   
   public bool m_QABuildOnly = false;

   public Filter[] m_destroyFilters;
   public Filter[] m_keepFilters;

	/// <summary>
	/// "!^" matches any non-empty value for the key; any other value must match exactly.
	/// </summary>
	bool CheckCriteria(Filter f)
	 {
		if(f.m_value == "!^")
			return JALVANEXCrossPlatformCfg.GetValue(f.m_key) != string.Empty;
		else
			return JALVANEXCrossPlatformCfg.GetValue(f.m_key) == f.m_value;
	 }
	
	/// <summary>
	/// Checks run in this order: a destroy filter match, then keep filters (at least one must
	/// match), then the QA-only flag, then the iOS or Desktop flag on those platforms,
	/// otherwise the Amazon or Android flag.
	/// </summary>
	public void Awake() 
	 {
		if(m_destroyFilters != null)
		 {
			foreach(Filter f in m_destroyFilters)
			 {
				if( CheckCriteria(f) )
				{
					KillMe();
					return;
				}
			 }
		 }
		 if(m_keepFilters != null && m_keepFilters.Length > 0)
		  {
			bool bPass = false;
			foreach(Filter f in m_keepFilters)
			 {
			   if( CheckCriteria(f) )
			   {
				   bPass = true;
				   break;
			   }
			 }
			 if(!bPass)
			  {
				  KillMe();
				  return;
			  }
		  }
		  
		  // qa
		  
		  if(m_QABuildOnly && !JALVANEXMiscTools.IsQABuild() )
		    {
			   KillMe();
			   return;
		    }
		    
		  // if passed all the filters, check platform guards

		  RuntimePlatform platform = Application.platform;
		  if (platform == RuntimePlatform.IPhonePlayer)
		  {
			  if (!m_iOS)
				  KillMe();
			  return;
		  }
		  if (platform == RuntimePlatform.OSXPlayer || platform == RuntimePlatform.WindowsPlayer || platform == RuntimePlatform.LinuxPlayer)
		  {
			  if (!m_Desktop)
				  KillMe();
			  return;
		  }
		  
		  // distinguish amazon devices from other android devices

		  string mfg = JALVANEXMiscTools.GetManufacturer();

		  // Only the exact manufacturer "Amazon" counts. The editor reports "Editor", so there
		  // m_Android decides.
		  bool isAmazon = (mfg == "Amazon");

		  if (m_Amazon && isAmazon)
		  {
			  return;
		  }
		  if (m_Android && !isAmazon)
		  {
			  return;
		  }

		  // Reached when neither the Amazon flag nor the Android flag allows this device.
		  KillMe();
	 }
	 
	protected virtual void KillMe()
	 {
		 UnityEngine.Object.Destroy(this.gameObject);
	 }
}
