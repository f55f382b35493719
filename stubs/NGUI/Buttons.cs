// Stand-in for NGUI's buttons: UIButton, UICheckbox (with radio groups), UIButtonMessage and
// UIButtonTween. They react to the OnClick message that UICamera sends to the touched object.
using UnityEngine;

/// <summary>A button is enabled while its collider is, so a disabled one receives no touches.</summary>
public class UIButton : MonoBehaviour
{
	public bool isEnabled
	{
		get { Collider col = collider; return col != null && col.enabled; }
		set { Collider col = collider; if (col != null) col.enabled = value; }
	}
}

/// <summary>A toggle. With a radioButtonRoot, checking one box unchecks the others under the same
/// root, and a checked box cannot be unchecked by a click.</summary>
public class UICheckbox : MonoBehaviour
{
	public bool startsChecked = true;
	public Transform radioButtonRoot;
	public bool optionCanBeNone;

	bool mChecked = true;
	bool mStarted;

	public bool isChecked
	{
		get { return mChecked; }
		set { if (radioButtonRoot == null || value || optionCanBeNone || !mStarted) Set(value); }
	}

	void Awake() { mChecked = startsChecked; }

	void Start()
	{
		mChecked = !startsChecked;
		mStarted = true;
		Set(startsChecked);
	}

	void OnClick() { if (enabled) isChecked = !isChecked; }

	void Set(bool state)
	{
		if (!mStarted)
		{
			mChecked = state;
			startsChecked = state;
			return;
		}
		if (mChecked == state) return;
		if (radioButtonRoot != null && state)
		{
			foreach (UICheckbox cb in radioButtonRoot.GetComponentsInChildren<UICheckbox>(true))
				if (cb != this && cb.radioButtonRoot == radioButtonRoot) cb.Set(false);
		}
		mChecked = state;
	}
}

/// <summary>On a click, sends functionName to target (or this object) with this object as the
/// argument.</summary>
public class UIButtonMessage : MonoBehaviour
{
	public GameObject target;
	public string functionName;

	void OnClick()
	{
		if (!enabled || string.IsNullOrEmpty(functionName)) return;
		if (target == null) target = gameObject;
		target.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}

/// <summary>Plays the tweens of one group on tweenTarget (or this object) when clicked or told to.</summary>
public class UIButtonTween : MonoBehaviour
{
	public GameObject tweenTarget;
	public int tweenGroup;
	public bool includeChildren;

	void OnClick() { if (enabled) Play(true); }

	public void Play(bool forward)
	{
		GameObject go = tweenTarget == null ? gameObject : tweenTarget;
		if (!NGUITools.GetActive(go)) return;
		UITweener[] tweens = includeChildren ? go.GetComponentsInChildren<UITweener>() : go.GetComponents<UITweener>();
		foreach (UITweener tw in tweens)
			if (tw.tweenGroup == tweenGroup) tw.Play(forward);
	}
}
