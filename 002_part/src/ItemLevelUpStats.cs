/*
 * Wraps one bindable string so that level-up stat lines can be listed as a Collection of Contexts.
 */
using System;
using EZData;

public class ItemLevelUpStats : Context
{
    /// <summary>
    /// Chains to the string constructor, so an entry built with no argument starts with an empty
    /// Value.
    /// </summary>
    public ItemLevelUpStats()
        : this(string.Empty)
    {
    }

    readonly Property<string> _privateValueProperty = new Property<string>();
    /// <summary>
    /// The chained call runs the field initializers before this body, so the Property object exists
    /// when Value is assigned.
    /// </summary>
    public ItemLevelUpStats(String s)
    {
        Value = s;
    }

    public Property<string> ValueProperty { get { return _privateValueProperty; } }
    public string Value { get { return ValueProperty.GetValue(); } set { ValueProperty.SetValue(value); } }
}
