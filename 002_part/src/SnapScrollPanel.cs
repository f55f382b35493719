/*
 * Turns an NGUI draggable panel into a paged scroller. The panel's first child that carries a
 * UIGrid supplies the cell size and the item count, and each page is positioned so its cells are
 * centred. Start finds the camera and grid, hooks drag release to a spring onto the nearest page,
 * computes items per page and jumps to page 0. It then reads the dot sizes and page geometry that
 * Update uses to grow and shrink page-indicator dots as the panel moves. InitItemsPerPage must run
 * before SnapPage, which divides by its result.
 */
using UnityEngine;
using System.Collections.Generic;

public class SnapScrollPanel : MonoBehaviour
{
    public UIGrid m_PageDotGrid;
	
	/// <summary>
	/// Start and OnDestroy both read this flag to decide whether to subscribe to the device
	/// orientation event and unsubscribe from it.
	/// </summary>
	public bool m_resetOnReorient = false;
	
    private int m_itemsPerPage;
    private UIGrid m_grid;
    private UIDraggablePanel m_dragPanel;
    private int m_currentPage;
    private Camera mCam;
    private List<Transform> m_pageDotTrans;
    private Transform m_myTrans;
    private float m_pageSize;
    private float m_firstPageAdjust;
    /// <summary>
    /// Fallback sizes for the current-page dot and the other dots. Start replaces them with the x
    /// scale of the first and second dots when those exist, taking the first dot's initial size as
    /// the large one.
    /// </summary>
    private float m_largeDotScale = 38.2f;
    private float m_smallDotScale = 23.0f;
	
    void Start()
    {
        int layer = gameObject.layer;
        UICamera uiCam = UICamera.FindCameraForLayer(layer);
        // Prefers the UICamera registered for this object's layer and otherwise takes any camera
        // NGUI finds for the layer. If mCam is still null, InitItemsPerPage uses the full screen
        // size.
        mCam = (uiCam != null) ? uiCam.cachedCamera : NGUITools.FindCameraForLayer(layer);
		
		Transform myTrans = transform;
		{
			Transform childTrans;
			UIGrid grid;
			// Only direct children are searched, and the first child with a UIGrid is taken.
			for (int ii = 0; ii < myTrans.childCount; ii++) {
				childTrans = myTrans.GetChild(ii);
				grid = childTrans.GetComponent<UIGrid>();
				if (grid != null) {
					m_grid = grid;
					break;
				}
			}
		}
		
        m_dragPanel = GetComponent<UIDraggablePanel>();
        if (m_dragPanel != null)
        {
            m_dragPanel.onDragFinished += OnDragFinished;
        }
        // Items per page must exist before the snap, because SnapPage divides the item count by
        // it. This call also resets the current page to 0, so the snap lands on the first page.
        InitItemsPerPage();
        SnapCurrentPage(true);
		
		if(m_PageDotGrid!=null)
		{
			// Update treats dot i as page i when choosing which dots to enlarge.
			m_pageDotTrans = m_PageDotGrid.GetGridObjects();
			if(m_pageDotTrans.Count>0)
			{
				m_largeDotScale = m_pageDotTrans[0].localScale.x;
			}
			if(m_pageDotTrans.Count>1)
			{
				m_smallDotScale = m_pageDotTrans[1].localScale.x;
			}
			// Runs after InitItemsPerPage because the page size it stores is the cell size times
			// items per page.
			InitDots();
		}
		
		if(m_resetOnReorient)
			AutoCreatedSingleton<MobileDeviceUtil>.Instance.m_SwitchOrientationEvent += OnOrientationChange;
    }
	
	void OnDestroy() {
		if(m_resetOnReorient)
			AutoCreatedSingleton<MobileDeviceUtil>.Instance.m_SwitchOrientationEvent -= OnOrientationChange;
	}
	
	/// <summary>
	/// A new orientation changes the visible width. Items per page is recomputed, which resets to
	/// page 0, the panel jumps there without animation, and the dot geometry is rebuilt for the new
	/// page size.
	/// </summary>
	void OnOrientationChange(bool bPortrait) {
		InitItemsPerPage();
        SnapCurrentPage(true);
		if(m_PageDotGrid!=null)
		{
			InitDots();		
		}
	}
	
    void InitItemsPerPage()
    {
        if (m_grid == null)
            return;
        
        // We check which direction the grid is being laid out in (vertical or horizontal) and keep the 
        // visible size as the page size
        UIRoot root = NGUITools.FindInParents<UIRoot>(gameObject);
        float pageSize;
        float itemSize;
        if (m_grid.arrangement == UIGrid.Arrangement.Horizontal)
        {
            float screenHeight = (mCam == null) ? Screen.height : (float)mCam.pixelHeight;
            float screenWidth = (mCam == null) ? Screen.width : (float)mCam.pixelWidth;
            // The horizontal page width is the visible width in the root's virtual units: the
            // active height scaled by the screen aspect. For example, 640 / 720 * 1280 gives about
            // 1137.8 units on a 1280x720 camera.
            pageSize = (float)root.activeHeight / screenHeight * screenWidth;
            itemSize = m_grid.cellWidth * transform.localScale.x*m_grid.transform.localScale.x;
        }
        else
        {
            pageSize = (float)root.activeHeight;
            itemSize = m_grid.cellHeight * transform.localScale.y*m_grid.transform.localScale.y;
        }
        // Flooring counts only whole cells. A 1137.8 page with 200-unit cells gives 5 items per
        // page.
        m_itemsPerPage = Mathf.FloorToInt(pageSize / itemSize);
        m_currentPage = 0;
    }
	
    void SnapCurrentPage(bool instant)
    {
        SnapPage(m_currentPage, instant);
    }
	
    void SnapPage(int pageNum, bool instant)
    {
        
        // With maxPerLine 0 every child of the grid counts. Otherwise maxPerLine is taken as the
        // number of items along the scrolling line.
        int count = m_grid.maxPerLine == 0 ? m_grid.transform.childCount : m_grid.maxPerLine;
        // Integer division gives the last page index. 12 items at 5 per page yield (12 - 1) / 5 =
        // 2, so pages 0 to 2 exist.
        int maxPage = (count - 1) / m_itemsPerPage;
        Vector3 targetPosition;
        if (maxPage > 0)
        {
            pageNum = Mathf.Clamp(pageNum, 0, maxPage);
            // This positions the panel at the cell label by adding half of the total items per page to the index
            // This target position is in the panels local coordinate space, which is why it also accounts for items
            // per page being odd.
			float cellSize;
            // Index of the page's centre cell, which can fall half-way between two cells. Page 1
            // at 5 per page gives 5 * 1 + 2 = 7; at 4 per page it gives 4 + 1.5 = 5.5.
            float itemNum = m_itemsPerPage * pageNum + ((m_itemsPerPage - 1) / 2.0f);
            float targetOffset;
            if (m_grid.arrangement == UIGrid.Arrangement.Horizontal)
            {
                cellSize = m_grid.cellWidth * transform.localScale.x * m_grid.transform.localScale.x;
                targetOffset = cellSize * itemNum;
                // The panel moves opposite to its content, so the offset is negated. With 200-unit
                // cells, page 1 at 5 per page sits at x = -1400.
                targetPosition = new Vector3(-targetOffset, 0.0f, 0.0f);
            }
            else
            {
                cellSize = m_grid.cellHeight * transform.localScale.y * m_grid.transform.localScale.y;
                targetOffset = cellSize * itemNum;
                targetPosition = new Vector3(0.0f, -targetOffset, 0.0f);
            }
        }
        else
        {
            // With a single page the panel returns to the origin, and pageNum is stored without
            // clamping.
            targetPosition = new Vector3(0.0f, 0.0f, 0.0f);
        }
		
        if (instant)
        {
            transform.localPosition = targetPosition;
        }
        else
        {
            SpringPanel.Begin(gameObject, targetPosition, 6);
        }
        // Stores the clamped page, so SnapCurrentPage returns to the same page later.
        m_currentPage = pageNum;
    }
	
    void SnapClosestPage(bool instant)
    {
        // This page calculation is done in the panels local space, which only works if the panel is not scaled (this is the typical 
        // case)
        float cellSize;
        float dragAmount;
        if (m_grid.arrangement == UIGrid.Arrangement.Horizontal)
        {
            cellSize = m_grid.cellWidth * transform.localScale.x * m_grid.transform.localScale.x;
            dragAmount = -transform.localPosition.x / cellSize;
        }
        else
        {
            cellSize = m_grid.cellHeight * transform.localScale.y * m_grid.transform.localScale.y;
            dragAmount = -transform.localPosition.y / cellSize;
        }
        // Inverts SnapPage's centre formula and rounds. At x = -1500 with 200-unit cells and 5 per
        // page, dragAmount is 7.5 and (7.5 - 2) / 5 = 1.1 rounds to page 1. SnapPage clamps
        // results that fall outside the page range.
        int pageNum = Mathf.RoundToInt((dragAmount - ((m_itemsPerPage - 1) / 2.0f)) / m_itemsPerPage);
        SnapPage(pageNum, false);
    }
	
    void OnDragFinished()
    {
        SnapClosestPage(false);
    }
	
    void Update()
    {
        // With no dots there is nothing to animate. This check also skips the work until InitDots
        // has set m_myTrans and the page geometry.
        if (m_pageDotTrans == null || m_pageDotTrans.Count == 0)
            return;
		
        Vector3 pos = m_myTrans.localPosition;
        float dist;
        if (m_grid.arrangement == UIGrid.Arrangement.Horizontal)
        {
            // Converts the position into pages scrolled past page 0's snapped spot. With 200-unit
            // cells and 5 per page, the page size is -1000 and the adjust is -400, so x = -1400
            // gives 1.0 and x = -1900 gives 1.5.
            dist = ((pos.x) - m_firstPageAdjust)/m_pageSize;
        }
        else
        {
            dist = ((pos.y) - m_firstPageAdjust)/m_pageSize;
        }
        int index =Mathf.FloorToInt(dist);
		
        // Beyond the last dot's page, the last dot is large and every other dot is small.
        if(index >= (m_pageDotTrans.Count-1))
        {
            for(int i=0; i<m_pageDotTrans.Count-1; i++)
            {
                m_pageDotTrans[i].localScale = new Vector3(m_smallDotScale,m_smallDotScale,0);
            }
			
            m_pageDotTrans[(m_pageDotTrans.Count-1)].localScale = new Vector3(m_largeDotScale,m_largeDotScale,0);
        }
        else if(index<0){
            m_pageDotTrans[0].localScale = new Vector3(m_largeDotScale,m_largeDotScale,0);
            for(int i=1; i<m_pageDotTrans.Count-1; i++)
            {
                m_pageDotTrans[i].localScale = new Vector3(m_smallDotScale,m_smallDotScale,0);
            }
        }else{
            // Keeps only the fraction between page index and index + 1. At dist 1.5, dots 1 and 2
            // both sit half-way between the large and small sizes, and the rest stay small.
            dist-=index;
            for(int i=0; i<m_pageDotTrans.Count; i++)
            {
				
                if(i == index)
                {
                    float scale = Mathf.Lerp(m_largeDotScale, m_smallDotScale,dist);
                    m_pageDotTrans[i].localScale = new Vector3(scale,scale,0);
                }
                else if(i == (index+1))
                {
                    float scale = Mathf.Lerp(m_smallDotScale, m_largeDotScale,dist);
                    m_pageDotTrans[i].localScale = new Vector3(scale,scale,0);
                }else{
                    m_pageDotTrans[i].localScale = new Vector3(m_smallDotScale,m_smallDotScale,0);
                }
            }
        }
    }
	
    void InitDots()
    {
        m_myTrans = transform;
        float cellSize;
        if (m_grid.arrangement == UIGrid.Arrangement.Horizontal)
        {
            cellSize = m_grid.cellWidth * transform.localScale.x * m_grid.transform.localScale.x;
        }
        else
        {
            cellSize = m_grid.cellHeight * transform.localScale.y * m_grid.transform.localScale.y;
        }
		
        // Negative because scrolling forward moves the panel towards negative coordinates, which
        // makes Update's dist grow by one per page.
        m_pageSize = -cellSize * m_itemsPerPage;
        // Panel position at which page 0 is centred, matching SnapPage's offset for page 0. Update
        // uses it as the zero point: -400 for 200-unit cells at 5 per page.
        m_firstPageAdjust = -cellSize*((m_itemsPerPage-1)) / 2.0f;
    }
}
