using UnityEngine;

public abstract class TutorialBase : MonoBehaviour
{	
	/// <summary>
	/// Tutorial to enable upon competion
	/// </summary>
	public TutorialBase m_nextTutorial;
	
	/// <summary>
	/// Label to display title of tutorial
	/// </summary>
	public UILabel m_title = null;
	
	/// <summary>
	/// Label to display description of tutorial (optional)
	/// </summary>
	public UILabel m_label = null;
	
	public int m_SCawarded = 0;
	public int m_HCawarded = 0;
	
	/// <summary>
	/// Is this tutorial completed? If so, will unlock other tutorials.
	/// </summary>
	/// <returns>
	/// <c>true</c> if this instance is completed; otherwise, <c>false</c>.
	/// </returns>
	public abstract bool IsCompleted();
	
	/// <summary>
	/// Registry overrides replace the inspector values only when they are not -1. They are also
	/// pushed to the menu view model if a menu exists.
	/// </summary>
	protected virtual void Start()
	{
		var tutObj = SingletonResource<TutorialABRegistry>.Instance.GetItem(gameObject.name);
		if( tutObj != null ) {
			if( m_title != null && !string.IsNullOrEmpty(tutObj.m_displayName) ) {
				m_title.text = tutObj.m_displayName;
			}
			if( m_label != null && !string.IsNullOrEmpty(tutObj.m_desc) ) {
				m_label.text = tutObj.m_desc;
			}
			if( tutObj.m_SCawarded != -1 ) {
				m_SCawarded = tutObj.m_SCawarded;

				if( MonoSingleton<MainMenuControl>.Exists() ) {
					MonoSingleton<MainMenuControl>.Instance.m_menuViewModel.Context.TutorialSCAward = m_SCawarded;
				}
			}
			if( tutObj.m_HCawarded != -1 ) {
				m_HCawarded = tutObj.m_HCawarded;
				
				if( MonoSingleton<MainMenuControl>.Exists() ) {
					MonoSingleton<MainMenuControl>.Instance.m_menuViewModel.Context.TutorialHCAward = m_HCawarded;
				}
			}
		}
	}
	
	public virtual void Update()
	{
		// Polled every frame. Completion disables and deactivates this object, so the reward is
		// granted once.
		if( IsCompleted ()) {
			JALVANEXAnalytics.LogEvent("Tut_Complete_" + gameObject.name, false, false);
			JALVANEXAnalytics.LogGivenCurrency((int)PlayerStats.Resource.SCore,m_SCawarded);
			JALVANEXAnalytics.LogGivenCurrency((int)PlayerStats.Resource.HCore,m_HCawarded);
			
			JALVANEXAnalytics.PushEvents();

			
			// Currency is added after the analytics events are pushed.
			Singleton<JALVANEXCurrency>.Instance.AddCurrency((int)PlayerStats.Resource.SCore, m_SCawarded);
			Singleton<JALVANEXCurrency>.Instance.AddCurrency((int)PlayerStats.Resource.HCore, m_HCawarded);
			
			enabled = false;
			gameObject.SetActive(false);
			
			// The next tutorial is both activated and enabled, because either could have been
			// turned off.
			if (m_nextTutorial != null) {
				m_nextTutorial.gameObject.SetActive(true);
				m_nextTutorial.enabled = true;
			}
		}
	}
}
