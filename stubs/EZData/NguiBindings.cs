// Stand-in for EZData (NData)'s NGUI bindings: NguiBaseBinding, NguiBinding (one path; on its own
// it shows the value as the text of a UILabel on its object), NguiMultiBinding (several paths) and
// NguiItemsSourceBinding (one child per item of a collection).
using System.Collections.Generic;
using EZData;
using UnityEngine;

/// <summary>Finds its context up the transform tree and binds on Start; a subclass's UpdateBinding
/// reads the paths and follows their OnChange.</summary>
public abstract class NguiBaseBinding : MonoBehaviour
{
	internal bool m_bound;
	readonly List<Property> m_dependencies = new List<Property>();

	public virtual void Awake() { }

	public virtual void Start() { Rebind(); }

	public virtual void Unbind() { }

	public virtual void UpdateBinding() { }

	/// <summary>The nearest data context on this object or above it.</summary>
	public NguiDataContext GetContext(string path)
	{
		return NguiUtils.GetComponentInParents<NguiDataContext>(gameObject);
	}

	/// <summary>Stand-in: drops the watched properties on the way of the paths and binds again.</summary>
	internal void Rebind()
	{
		DropDependencies();
		m_bound = true;
		UpdateBinding();
	}

	internal void DependOn(Property p)
	{
		if (m_dependencies.Contains(p)) return;
		m_dependencies.Add(p);
		p.OnChange += Rebind;
	}

	void DropDependencies()
	{
		foreach (Property p in m_dependencies) p.OnChange -= Rebind;
		m_dependencies.Clear();
	}

	void OnDestroy()
	{
		Unbind();
		DropDependencies();
	}
}

public class NguiBinding : NguiBaseBinding
{
	public string Path;

	Property m_property;

	public override void Unbind()
	{
		if (m_property != null) m_property.OnChange -= ShowValue;
		m_property = null;
	}

	public override void UpdateBinding()
	{
		Unbind();
		NguiDataContext context = GetContext(Path);
		m_property = context == null ? null : context.Find(Path, this) as Property;
		if (m_property != null) m_property.OnChange += ShowValue;
		ShowValue();
	}

	void ShowValue()
	{
		UILabel label = GetComponent<UILabel>();
		if (label == null || m_property == null) return;
		object value = m_property.BoxedValue;
		label.text = value == null ? string.Empty : value.ToString();
	}
}

public class NguiMultiBinding : NguiBaseBinding
{
	public List<string> Paths = new List<string>();
}

/// <summary>Shows the collection at Path as one copy of Template per item under this object (named
/// by index, "000", "001"...), each with an NguiItemDataContext, then lays out the grid or table.</summary>
public class NguiItemsSourceBinding : NguiBinding
{
	/// <summary>Stand-in: the item object to copy (NData keeps it on a template component).</summary>
	public GameObject Template;

	Collection m_collection;
	readonly List<GameObject> m_items = new List<GameObject>();

	public override void Unbind()
	{
		if (m_collection != null) m_collection.OnItemsChange -= Rebuild;
		m_collection = null;
	}

	public override void UpdateBinding()
	{
		Unbind();
		NguiDataContext context = GetContext(Path);
		m_collection = context == null ? null : context.Find(Path, this) as Collection;
		if (m_collection != null) m_collection.OnItemsChange += Rebuild;
		Rebuild();
	}

	void Rebuild()
	{
		foreach (GameObject old in m_items)
		{
			if (old == null) continue;
			old.transform.parent = null;
			Destroy(old);
		}
		m_items.Clear();
		if (m_collection == null || Template == null) return;
		for (int i = 0; i < m_collection.Count; i++)
		{
			GameObject go = (GameObject)Instantiate(Template);
			go.name = i.ToString("D3");
			go.SetActive(false);
			go.transform.parent = transform;
			go.transform.localPosition = Vector3.zero;
			go.transform.localScale = Template.transform.localScale;
			NguiItemDataContext item = go.GetComponent<NguiItemDataContext>();
			if (item == null) item = go.AddComponent<NguiItemDataContext>();
			item.SetItem(m_collection, i);
			go.SetActive(true);
			m_items.Add(go);
		}
		UIGrid grid = GetComponent<UIGrid>();
		if (grid != null) grid.repositionNow = true;
		UITable table = GetComponent<UITable>();
		if (table != null) table.Reposition();
	}
}
