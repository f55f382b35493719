/*
 * Creates the main menu's data context and fills it from currency, player tier and login state.
 * Callbacks subscribed in Start and removed in OnDestroy keep it current. Static coroutines
 * animate a bound number toward a target over a set time, with optional counter sounds and skip on
 * input, or fade a panel's alpha.
 */
using System.Collections;
using EZData;
using UnityEngine;

public class MainMenuViewModel : MonoSingleton<MainMenuViewModel>
{
	public NguiRootContext View;
	public MainMenuUi Context;
	public LocalizedString m_DefaultName = new LocalizedString("Pizza Guy");
	
	protected override void Awake()
	{
		base.Awake();
		
		// The context must exist and be handed to the view here, before Start writes any values
		// into it.
		Context = new MainMenuUi();
		
		View.SetContext(Context);
	}

	private void Start()
	{
		Singleton<JALVANEXCurrency>.Instance.AddChangeDelegate(0, DollarsChangedDelegate);
		Singleton<JALVANEXCurrency>.Instance.AddChangeDelegate(1, GoldChangedDelegate);
		
		AutoCreatedSingleton<JALVANEXPlayer>.Instance.OnPlayerChanged += PlayerChanged;
		JALVANEXFacebook.m_onChangedLoginEvent += OnFBChanged;
		// Called once directly so the context is filled at start, not only after the first change
		// event.
		PlayerChanged();
		
		Context.PlayerName = m_DefaultName;
		Context.StaminaCost = 1;
		
		if(JALVANEXMiscTools.IsQABuild())
		{
			Context.UIDString = JALVANEXMiscTools.GetUniqueID();
		}
	}
	
	private void OnDestroy()
	{	
		// Each unsubscribe first checks that its singleton still exists, because it may be
		// destroyed before this object.
		if(AutoCreatedSingleton<JALVANEXPlayer>.Exists())
			AutoCreatedSingleton<JALVANEXPlayer>.Instance.OnPlayerChanged -= PlayerChanged;
		
		JALVANEXFacebook.m_onChangedLoginEvent -= OnFBChanged;
		
		if(Singleton<JALVANEXCurrency>.Exists())
		{
			Singleton<JALVANEXCurrency>.Instance.RemoveChangeDelegate(0, DollarsChangedDelegate);
			Singleton<JALVANEXCurrency>.Instance.RemoveChangeDelegate(1, GoldChangedDelegate);
		}
	}
	
	void OnFBChanged()
	{
		Context.FBLoggedIn = AutoCreatedSingleton<JALVANEXFacebook>.Instance.IsLoggedIn();
	}

	void PlayerChanged()
	{
		Context.PlayerCoins = Singleton<JALVANEXCurrency>.Instance.GetCurrencyAmount(JALVANEXCurrency.SOFT);
		Context.PlayerHC = Singleton<JALVANEXCurrency>.Instance.GetCurrencyAmount(JALVANEXCurrency.HARD);
		Context.PlayerTierValue = PlayerTier.CurrentTier.ToString();
		Context.FBLoggedIn = AutoCreatedSingleton<JALVANEXFacebook>.Instance.IsLoggedIn();
	}

	void DollarsChangedDelegate(int oldValue, int newValue)
	{
		Context.PlayerCoins = newValue;
		MonoSingleton<MainMenuControl>.Instance.UpdateCanPurchaseItemNotification();
	}

	void GoldChangedDelegate(int oldValue, int newValue)
	{
		Context.PlayerHC = newValue;
		MonoSingleton<MainMenuControl>.Instance.UpdateCanPurchaseItemNotification();
	}
	
	
	/// <summary>
	/// Interpolates from startingScore toward targetScore as the remaining time t runs out, then
	/// always writes targetScore exactly. Example: counting 0 to 100 over 2 s, after 0.5 s the
	/// ratio t/totalTime is 0.75 and Lerp(100, 0, 0.75) gives 25, which the int cast truncates. A
	/// totalTime of zero or less skips the loop.
	/// </summary>
	public static IEnumerator CountUpNum(Property<int> scoreProperty, int startingScore, int targetScore, float totalTime, bool playSound = false, bool allowClickThrough = false)
	{
		float t = totalTime;
		int score = startingScore;
		float iT = 0.0f;
		UISounds sounds = SingletonResource<UISounds>.Instance;
		bool clickedThrough = false;
		// Input is checked only after a yield, so at least one frame is shown; a press ends the
		// loop only when allowClickThrough is set.
		while (t > 0 && (!allowClickThrough || !clickedThrough))
		{
			if(iT <= 0.0f && playSound)
			{
				// Pitch rises from 1 to 3 when counting up and falls from 3 to 1 when counting
				// down. iT spaces the sounds about 0.2 s apart, and because it starts at zero a
				// sound plays on the first frame.
				int startPitch = targetScore > startingScore ? 1 : 3;
				int endPitch = targetScore > startingScore ? 3 : 1;
				iT += 0.2f;
				sounds.PlayCounterSound(Mathf.Lerp(endPitch, startPitch, Mathf.Clamp01(t / totalTime)));
			}
			
			score = (int)Mathf.Lerp(targetScore, startingScore, Mathf.Clamp01(t / totalTime));
			scoreProperty.SetValue(score);
			
			yield return 0;

			t -= Time.deltaTime;
			iT -= Time.deltaTime;

			if (Input.touchCount > 0 || Input.anyKeyDown)
			{
				clickedThrough = true;
			}
		}
		scoreProperty.SetValue(targetScore);

		yield break;
	}

		
	public static IEnumerator CountUpNum(Property<float> scoreProperty, float startingScore, float targetScore, float totalTime, bool playSound = false, bool allowClickThrough = false)
	{
		float t = totalTime;
		float score = startingScore;
		float iT = 0.0f;
		UISounds sounds = SingletonResource<UISounds>.Instance;
		bool clickedThrough = false;
		while (t > 0 && (!allowClickThrough || !clickedThrough))
		{		
			if(iT <= 0.0f && playSound)
			{
				int startPitch = targetScore > startingScore ? 1 : 3;
				int endPitch = targetScore > startingScore ? 3 : 1;
				iT += 0.2f;
				sounds.PlayCounterSound(Mathf.Lerp(endPitch, startPitch, Mathf.Clamp01(t / totalTime)));
			}
			
			score = Mathf.Lerp(targetScore, startingScore, Mathf.Clamp01(t / totalTime));
			scoreProperty.SetValue(score);

			yield return 0;

			t -= Time.deltaTime;
			iT -= Time.deltaTime;

			if (Input.touchCount > 0 || Input.anyKeyDown)
			{
				clickedThrough = true;
			}
		}
		scoreProperty.SetValue(targetScore);

		yield break;
	}
	
	
	/// <summary>
	/// Uses the same timing as the int version, but rounds the value with RoundToInt instead of
	/// truncating it before writing it as text.
	/// </summary>
	public static IEnumerator CountUpNum(Property<string> scoreProperty, int startingScore, int targetScore, float totalTime, bool playSound = false, bool allowClickThrough = false)
	{
		float t = totalTime;
		float score = startingScore;
		float iT = 0.0f;
		UISounds sounds = SingletonResource<UISounds>.Instance;
		bool clickedThrough = false;
		while (t > 0 && (!allowClickThrough || !clickedThrough))
		{		
			if(iT <= 0.0f && playSound)
			{
				int startPitch = targetScore > startingScore ? 1 : 3;
				int endPitch = targetScore > startingScore ? 3 : 1;
				iT += 0.2f;
				sounds.PlayCounterSound(Mathf.Lerp(endPitch, startPitch, Mathf.Clamp01(t / totalTime)));
			}
			
			score = Mathf.Lerp(targetScore, startingScore, Mathf.Clamp01(t / totalTime));
			scoreProperty.SetValue(Mathf.RoundToInt(score).ToString());

			yield return 0;

			t -= Time.deltaTime;
			iT -= Time.deltaTime;

			if (Input.touchCount > 0 || Input.anyKeyDown)
			{
				clickedThrough = true;
			}
		}
		scoreProperty.SetValue(targetScore.ToString());

		yield break;
	}
	
	
	/// <summary>
	/// Ends at once when the object has no UIPanel; otherwise sets alpha to the start value, eases
	/// it toward the end value each frame, then sets the end value exactly.
	/// </summary>
	public static IEnumerator FadePanel(GameObject menuPanel, bool fadeIn, float totalTime)
	{
		UIPanel panel = menuPanel.GetComponent<UIPanel>();
		if (panel != null)
		{
			float t = totalTime;
			float start = 0.0f;
			float end = 1.0f;

			if (!fadeIn)
			{
				start = 1.0f;
				end = 0.0f;
			}

			panel.alpha = start;

			while (t > 0)
			{
				panel.alpha = Mathf.Lerp(end, start, Mathf.Clamp01(t / totalTime));

				yield return 0;

				t -= Time.deltaTime;
			}
			panel.alpha = end;
		}
		yield break;
	}
}
