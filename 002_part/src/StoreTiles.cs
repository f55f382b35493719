/*
 * A checkbox tile that reads its group path in Awake and expands or collapses by playing every
 * UIButtonTween on its GameObject forward or in reverse.
 */
using UnityEngine;

public class StoreTiles : UICheckbox {
	public bool isExpanded = false;
	public string groupSet;
	// Use this for initialization
	void Start () {
	
	}

	void Awake(){
		NguiItemsSourceBinding groupSetTag = radioButtonRoot.GetComponent<NguiItemsSourceBinding>();
		// The group path comes from the NguiItemsSourceBinding on the radio button root.
		groupSet  = groupSetTag.Path;
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void ExpandTile(){
		UIButtonTween[] tweenButtons = this.GetComponents<UIButtonTween>();
		foreach(UIButtonTween tw in tweenButtons){
			tw.Play (true);
		}
		// isExpanded records the last call only; it is set at once, not when the tweens finish.
		isExpanded = true;
	}

	public void CloseTile(){
		UIButtonTween[] tweenButtons = this.GetComponents<UIButtonTween>();
		foreach(UIButtonTween tw in tweenButtons){
			tw.Play (false);
		}
		isExpanded = false;
	}
}
