/*
 * Builds the HUD data context from Model in Awake, binds it to View and gives it fresh item and
 * leaderboard sub-contexts; Update then feeds it a smoothed frame rate each frame.
 */
using EZData;
using UnityEngine;
public class HUDViewModel : MonoSingleton<HUDViewModel> {
	public NguiRootContext View;
	public HUDUi Context;
	public InGameHUDControl Model;
	public Transform m_thumbAreaLoc;
	private float m_avgDT;
	public HUDViewModel() {
	}
	protected override void Awake()
	{
		base.Awake();
		this.Context = new HUDUi(this.Model);
		this.View.SetContext(this.Context);
		this.Context.GainedItem = new UIItemGained();
		this.Context.InvItemPickedUpItem = new UIItemGained();
		this.Context.EOGPrevFriend = new LeaderboardItem();
		this.Context.EOGNextFriend = new LeaderboardItem();
	}
	public void UpdateSignInStatus()
	{
		this.Context.SignedInForLB = AutoCreatedSingleton<JALVANEXFacebook>.Instance.IsLoggedIn();
	}
	private void Update()
	{
		// Moving average where each frame weighs 1/30: an average of 0.02 and a frame of 0.05 give
		// 0.021, so FPS reads about 48.
		this.m_avgDT = (this.m_avgDT * 29f + Time.deltaTime) / 30f;
		this.Context.FPS = (1f / this.m_avgDT);
	}
}
