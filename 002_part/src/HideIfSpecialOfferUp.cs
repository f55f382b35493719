/*
 * Every frame, shows this object only while both managers exist, an offer is active and the offer
 * popup is not up.
 */
using UnityEngine;
public class HideIfSpecialOfferUp : MonoBehaviour {
	public HideIfSpecialOfferUp() {
	}
	private void Start()
	{
	}
	private void Update()
	{
		NguiUtils.SetVisible(base.gameObject, MonoSingleton<PopupManager>.Exists() && MonoSingleton<SpecialOfferManager>.Exists() && MonoSingleton<SpecialOfferManager>.Instance.HasActiveOffer && !MonoSingleton<PopupManager>.Instance.IsOfferShowing());
	}
}
