using System.Collections.Generic;

/// <summary>
/// A dictionary that keeps its entries in the order they were added, so they can also be read by
/// position (GetPairAtIndex, Values). Setting an existing key keeps its position.
/// </summary>
public class IndexedDictionary<K, V>
{
	private Dictionary<K, int> m_indices;
	private List<KeyValuePair<K, V>> m_pairs;

	public IndexedDictionary() : this(0, null)
	{
	}

	public IndexedDictionary(IEqualityComparer<K> comparer) : this(0, comparer)
	{
	}

	public IndexedDictionary(int capacity) : this(capacity, null)
	{
	}

	public IndexedDictionary(int capacity, IEqualityComparer<K> comparer)
	{
		m_indices = new Dictionary<K, int>(capacity, comparer);
		m_pairs = new List<KeyValuePair<K, V>>(capacity);
	}

	public int Count
	{
		get { return m_pairs.Count; }
	}

	/// <summary>
	/// Reading a missing key throws, as Dictionary does; setting one adds it at the end.
	/// </summary>
	public V this[K key]
	{
		get { return m_pairs[m_indices[key]].Value; }
		set
		{
			int index;
			if (m_indices.TryGetValue(key, out index))
			{
				m_pairs[index] = new KeyValuePair<K, V>(m_pairs[index].Key, value);
			}
			else
			{
				Add(key, value);
			}
		}
	}

	/// <summary>
	/// The values in insertion order.
	/// </summary>
	public List<V> Values
	{
		get { return m_pairs.ConvertAll(pair => pair.Value); }
	}

	/// <summary>
	/// Adds at the end; a key already present throws, as Dictionary.Add does.
	/// </summary>
	public void Add(K key, V value)
	{
		m_indices.Add(key, m_pairs.Count);
		m_pairs.Add(new KeyValuePair<K, V>(key, value));
	}

	public void Clear()
	{
		m_indices.Clear();
		m_pairs.Clear();
	}

	public bool ContainsKey(K key)
	{
		return m_indices.ContainsKey(key);
	}

	public bool TryGetValue(K key, out V value)
	{
		int index;
		if (m_indices.TryGetValue(key, out index))
		{
			value = m_pairs[index].Value;
			return true;
		}
		value = default(V);
		return false;
	}

	public KeyValuePair<K, V> GetPairAtIndex(int index)
	{
		return m_pairs[index];
	}
}
