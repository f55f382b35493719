using UnityEngine;

public class CalendarControlUi : MonoBehaviour
{
	public GameObject[] m_calendarPages;
	public GameObject m_nextButton;
	public GameObject m_prevButton;

	private float m_offscreenPos = 1200.0f;
	private float m_moveTime = 1.5f;
	private	int	pageNum;

	void OnEnable()
	{
		pageNum = 0;
		//start on the first page: next button on, prev button off
		m_nextButton.SetActive(true);
		m_prevButton.SetActive(false);
		//show the first page on load
		for (int i = 0; i <= m_calendarPages.Length - 1; i++) {
			
			Transform calPos = m_calendarPages[i].gameObject.transform;
			
			// Page 0 sits at x = 0 and every other page waits to the right at m_offscreenPos,
			// ready to slide in.
			if (i == 0) {
				calPos.localPosition = new Vector3(0, calPos.localPosition.y, calPos.localPosition.z);
				
			} else {
				
				calPos.localPosition = new Vector3(m_offscreenPos, calPos.localPosition.y, calPos.localPosition.z);
			}
		}

		//check total days run during the last session and set the current page to the corresponding month
		int totalDays = PlayerStats.GetTotalStat(PlayerStats.TotalStat.MAX_DAY_COMPLETED);
		// A last session that ran past day 29 opens the menu on the second page, using the same
		// slide and month selection as pressing next.
		if (totalDays > 29) NextButtonPressed();
	}

	public void NextButtonPressed(){
		pageNum += 1;
		// With 3 pages, moving from page 1 to page 2 makes pageNum 2, which is at least 3 - 1, so
		// the next arrow hides.
		if (pageNum >= m_calendarPages.Length - 1) {
			
			//hide the next button if the current panel will be the last page
			m_nextButton.SetActive (false);
		}
		
		//show the prev button since the pageNum will be greater than zero
		m_prevButton.SetActive (true);
		
		for (int i = 0; i <= m_calendarPages.Length - 1; i++) {
			
			Transform calPos = m_calendarPages[i].gameObject.transform;
			
			// Only the page being left and the page being entered are tweened; the rest keep their
			// positions.
			if (i == pageNum-1) {
				//move the prev page panel off screen to the left
				iTween.MoveTo(m_calendarPages[i].gameObject, iTween.Hash("position", new Vector3(-m_offscreenPos,calPos.localPosition.y,calPos.localPosition.z), "time", m_moveTime, "isLocal", true, "ignoretimescale", true));
				
			} else if(i == pageNum){
				//move the current page on screen
				iTween.MoveTo(m_calendarPages[i].gameObject, iTween.Hash("position", new Vector3(0,calPos.localPosition.y,calPos.localPosition.z), "time", m_moveTime, "isLocal", true, "ignoretimescale", true));
			}
		}
		
		// SelectItem takes a fixed index, so whatever page the slide lands on, the selected month
		// is always item 1 and its first day is selected.
		MonoSingleton<MainMenuViewModel>.Instance.Context.CalendarMonths.SelectItem(1);
		MonoSingleton<MainMenuViewModel>.Instance.Context.CalendarMonths.SelectedItem.CalendarDays.SelectItem(0);
	}
	
	public void PrevButtonPressed(){
		pageNum -= 1;
		if (pageNum <= 0) {
			
			//hide the prev button if the current panel will be the first page
			m_prevButton.SetActive (false);
		}
		
		//show the next button since there will be a page after the current one
		m_nextButton.SetActive (true);
		
		for (int i = 0; i <= m_calendarPages.Length - 1; i++) {
			
			Transform calPos = m_calendarPages[i].gameObject.transform;
			
			if (i == pageNum+1) {
				//move the next page panel off screen to the right
				iTween.MoveTo(m_calendarPages[i].gameObject, iTween.Hash("position", new Vector3(m_offscreenPos,calPos.localPosition.y,calPos.localPosition.z), "time", m_moveTime, "isLocal", true, "ignoretimescale", true));
				
			} else if(i == pageNum){
				//move the current page on screen
				iTween.MoveTo(m_calendarPages[i].gameObject, iTween.Hash("position", new Vector3(0,calPos.localPosition.y,calPos.localPosition.z), "time", m_moveTime, "isLocal", true, "ignoretimescale", true));
			}
		}
		// Mirrors the fixed index in NextButtonPressed: any step back always selects month item 0,
		// not the month for pageNum.
		MonoSingleton<MainMenuViewModel>.Instance.Context.CalendarMonths.SelectItem(0);
		MonoSingleton<MainMenuViewModel>.Instance.Context.CalendarMonths.SelectedItem.CalendarDays.SelectItem(0);
	}
}
