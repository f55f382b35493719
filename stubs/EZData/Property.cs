// Stand-in for EZData (NData)'s view-model values: Property and Property<T>, which raise OnChange
// when SetValue changes the value.
using System.Collections.Generic;

namespace EZData
{
	public delegate void NotifyPropertyChanged();

	public abstract class Property
	{
		public event NotifyPropertyChanged OnChange;

		protected void RaiseOnChange() { if (OnChange != null) OnChange(); }

		/// <summary>Stand-in: the value boxed, for paths that go through it and for label text.</summary>
		internal abstract object BoxedValue { get; }
	}

	public class Property<T> : Property
	{
		T m_value;

		public T GetValue() { return m_value; }

		public void SetValue(T value)
		{
			if (EqualityComparer<T>.Default.Equals(m_value, value)) return;
			m_value = value;
			RaiseOnChange();
		}

		internal override object BoxedValue { get { return m_value; } }
	}
}
