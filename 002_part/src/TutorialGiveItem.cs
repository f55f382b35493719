/*
 * Store give-items entry whose sprite name comes from m_overrideSpriteName.
 */
using UnityEngine;

public class TutorialGiveItem : StoreItem_GiveItems 
{
	public string m_overrideSpriteName;
	
	protected override string ItemSprite { get { return m_overrideSpriteName; } }
}
