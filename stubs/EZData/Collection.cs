// Stand-in for EZData (NData)'s Collection<T>: a list of item view-models with one selected item.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace EZData
{
	/// <summary>What bindings and item contexts see of any collection.</summary>
	public abstract class Collection
	{
		/// <summary>Raised when the selected index changes.</summary>
		public event NotifyPropertyChanged OnSelectionChange;

		/// <summary>Stand-in: raised when items are added or cleared, for the items-source binding.</summary>
		internal event NotifyPropertyChanged OnItemsChange;

		public abstract int Count { get; }
		public abstract int SelectedIndex { get; }
		/// <summary>Setting false clears the selection; true selects the first item if none is.</summary>
		public bool HasSelection
		{
			get { return SelectedIndex >= 0; }
			set { if (!value) SelectItem(-1); else if (SelectedIndex < 0) SelectItem(0); }
		}
		public abstract void SelectItem(int index);
		internal abstract Context ItemAt(int index);

		protected void RaiseSelectionChange() { if (OnSelectionChange != null) OnSelectionChange(); }
		protected void RaiseItemsChange() { if (OnItemsChange != null) OnItemsChange(); }
	}

	public class Collection<T> : Collection where T : Context
	{
		readonly List<T> m_items = new List<T>();
		readonly bool m_autoSelect;
		int m_selected = -1;

		// Paths such as "List.Count" or "List.SelectedItem.Name" reach these (see Context.Resolve).
		readonly Property<int> CountProperty = new Property<int>();
		readonly Property<int> SelectedIndexProperty = new Property<int>();
		readonly Property<bool> HasSelectionProperty = new Property<bool>();
		readonly Property<T> SelectedItemProperty = new Property<T>();

		/// <summary>With autoSelect, the first item is selected whenever items exist and none is.</summary>
		public Collection(bool autoSelect)
		{
			m_autoSelect = autoSelect;
			SelectedIndexProperty.SetValue(-1);
		}

		public override int Count { get { return m_items.Count; } }
		public ReadOnlyCollection<T> Items { get { return m_items.AsReadOnly(); } }
		public override int SelectedIndex { get { return m_selected; } }
		/// <summary>Setting an item selects it; null or an item not in the list clears the selection.</summary>
		public T SelectedItem
		{
			get { return m_selected >= 0 ? m_items[m_selected] : null; }
			set { SelectItem(value == null ? -1 : m_items.IndexOf(value)); }
		}

		/// <summary>The item at index, or null when there is none.</summary>
		public T GetItem(int index) { return index >= 0 && index < m_items.Count ? m_items[index] : null; }

		public void Add(T item)
		{
			m_items.Add(item);
			CountProperty.SetValue(m_items.Count);
			RaiseItemsChange();
			if (m_autoSelect && m_selected < 0) SelectItem(0);
		}

		public void Clear()
		{
			m_items.Clear();
			CountProperty.SetValue(0);
			SelectItem(-1);
			RaiseItemsChange();
		}

		/// <summary>Selects the item at index; an index out of range clears the selection.</summary>
		public override void SelectItem(int index)
		{
			if (index < 0 || index >= m_items.Count) index = -1;
			if (index == m_selected) return;
			m_selected = index;
			SelectedIndexProperty.SetValue(index);
			HasSelectionProperty.SetValue(index >= 0);
			SelectedItemProperty.SetValue(SelectedItem);
			RaiseSelectionChange();
		}

		internal override Context ItemAt(int index) { return GetItem(index); }
	}
}
