// Stand-in for EZData (NData)'s NGUI data contexts: NguiDataContext (what bindings find up the
// transform tree), NguiRootContext (holds the view-model) and NguiItemDataContext (one item of a
// collection shown by NguiItemsSourceBinding).
using EZData;
using UnityEngine;

public abstract class NguiDataContext : MonoBehaviour
{
	internal abstract Context DataContext { get; }

	/// <summary>The Property<T> at path, or null if there is none of that type. A path whose first
	/// part this context does not have is looked up in the next context up the tree. The binding
	/// is bound again when a Property on the way changes.</summary>
	public Property<T> FindProperty<T>(string path, NguiBaseBinding binding)
	{
		return Find(path, binding) as Property<T>;
	}

	internal object Find(string path, NguiBaseBinding binding)
	{
		bool firstFound;
		object found = Context.Resolve(DataContext, path, binding == null ? null : (System.Action<Property>)binding.DependOn, out firstFound);
		if (firstFound || transform.parent == null) return found;
		NguiDataContext outer = NguiUtils.GetComponentInParents<NguiDataContext>(transform.parent.gameObject);
		return outer == null ? null : outer.Find(path, binding);
	}
}

public class NguiRootContext : NguiDataContext
{
	Context m_context;

	internal override Context DataContext { get { return m_context; } }

	/// <summary>Sets the view-model; bindings below that have started bind to it again (the others
	/// bind when they start).</summary>
	public void SetContext(Context c)
	{
		m_context = c;
		foreach (NguiBaseBinding b in GetComponentsInChildren<NguiBaseBinding>(true))
			if (b.m_bound) b.Rebind();
	}
}

public class NguiItemDataContext : NguiDataContext
{
	/// <summary>Raised when this item becomes selected or stops being selected.</summary>
	public event NotifyPropertyChanged OnSelectedChange;

	Collection m_collection;
	int m_index = -1;
	bool m_selected;

	internal override Context DataContext { get { return m_collection == null ? null : m_collection.ItemAt(m_index); } }

	public bool Selected { get { return m_selected; } }

	internal void SetItem(Collection collection, int index)
	{
		if (m_collection != null) m_collection.OnSelectionChange -= SelectionChanged;
		m_collection = collection;
		m_index = index;
		if (m_collection != null) m_collection.OnSelectionChange += SelectionChanged;
		SelectionChanged();
	}

	void SelectionChanged()
	{
		bool selected = m_collection != null && m_collection.SelectedIndex == m_index;
		if (selected == m_selected) return;
		m_selected = selected;
		if (OnSelectedChange != null) OnSelectedChange();
	}

	/// <summary>A tap on the item selects it in its collection.</summary>
	void OnClick() { if (m_collection != null) m_collection.SelectItem(m_index); }

	void OnDestroy() { if (m_collection != null) m_collection.OnSelectionChange -= SelectionChanged; }
}
