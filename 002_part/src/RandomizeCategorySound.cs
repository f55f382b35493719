/*
 * Splits m_SoundSelection into named, contiguous index ranges and plays a random clip from the
 * chosen range. Awake turns the parallel inspector lists into a dictionary, then drops the lists.
 * Play(cat, loop) records CurrentCategory and uses the base class subscription for looping sounds.
 * When the SFX setting changes, the parameterless override replays the current category as a loop.
 */
using UnityEngine;
using System.Collections.Generic;

public class RandomizeCategorySound : RandomizeSound
{
    /// <summary>
    /// The range is half-open: minIndex is included and maxIndex is excluded, matching Random.Range
    /// for ints.
    /// </summary>
    private struct Category
    {
        public Category(int min, int max)
        {
            minIndex = min;
            maxIndex = max;
        }

        public int minIndex, maxIndex;
    }

    // CategorySettings
    [HideInInspector]
    public List<string> m_categories;
    [HideInInspector]
    public List<int> m_minIndex;
    private Dictionary<string, Category> m_catDict;

    public string CurrentCategory
    {
        get;
        private set;
    }

    void Awake()
    {
        // it can be slow going from a radder to actual dictionaries, so just convert here
        m_catDict = new Dictionary<string, Category>();
        for (int i = 0; i < m_categories.Count; ++i)
        {
            int min = m_minIndex[i];
            // Each category ends where the next one starts, and the last ends at the array length.
            // For example, m_minIndex {0,3,7} with 10 clips gives [0,3), [3,7) and [7,10). This
            // assumes ascending start indices and one start per name.
            int max = i < m_categories.Count - 1 ? m_minIndex[i + 1] : m_SoundSelection.Length;
            // Dictionary.Add throws if two categories share a name.
            m_catDict.Add(m_categories[i], new Category(min, max));
        }

        // cleanup for savings
        m_categories = null;
        m_minIndex = null;

        CurrentCategory = "";
    }

    public AudioClip GetRandomClip(string catStr)
    {
        Category cat;
        if (m_catDict.TryGetValue(catStr, out cat))
        {
            return m_SoundSelection[Random.Range(cat.minIndex, cat.maxIndex)];
        }

        Debug.LogWarning("Category doesn't exist");
        return null;
    }

    public override void Play()
    {
        Play(CurrentCategory, true);
    }

    public void Play(string catStr, bool loop)
    {
        // A looping play subscribes Play to the SFX setting event; a non-looping one unsubscribes.
        SetSettingsChanged = loop;
        Category cat;
        // For an unknown name, CurrentCategory keeps its old value, and the ContainsKey check
        // below skips playback.
        if (m_catDict.TryGetValue(catStr, out cat))
            CurrentCategory = catStr;
        else
            Debug.LogWarning("Category doesn't exist");

        if (!OptionsHandler.IsSFXOn)
        {
            audio.Stop();
            return;
        }

        if(m_catDict.ContainsKey(catStr))
        {
            audio.loop = loop;
            audio.clip = m_SoundSelection[Random.Range(cat.minIndex, cat.maxIndex)];
            audio.Play();
        }
    }
}
