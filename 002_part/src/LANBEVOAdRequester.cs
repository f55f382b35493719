using UnityEngine;

/// <summary>
/// Zombie dash version of ad requester.
/// </summary>
public class LANBEVOAdRequester : JALVANEXAdRequester {

	public enum eAdLocations {
		Banner,
		Interstital,
		Offerwall,
		AppExit,
		VideoOffer,
	}

	public eAdLocations m_lanbevoAdLocation;
	
	/// <summary>
	/// Init this instance.
	/// </summary>
	void Awake() 
	{
		// The enum name is used as the placement string, so renaming a member changes the location
		// sent to the base requester.
		m_adLocation = m_lanbevoAdLocation.ToString();
	}
	
}
