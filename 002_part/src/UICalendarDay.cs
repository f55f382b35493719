/*
 * Holds the bindable state for one day cell in a calendar month: two day numbers and four flags.
 * Each is kept in a readonly EZData Property and reached through a forwarding C# property.
 * CalendarMonthUI keeps a list of these in its CalendarDays collection.
 */
using EZData;

public class UICalendarDay : Context
{
    readonly Property<int> _privateDayNumProperty = new Property<int>();
    /// <summary>
    /// DayNum and RealDayNum are two independent ints and nothing here relates them. A caller that
    /// renumbers days must set both.
    /// </summary>
    readonly Property<int> _privateRealDayNumProperty = new Property<int>();
    /// <summary>
    /// The four flags are stored independently and may all be true at once. Nothing here makes
    /// DayIsLocked exclude DayIsComplete, for example, so any such rule lives in the code that
    /// fills the day.
    /// </summary>
    readonly Property<bool> _privateDayIsCompleteProperty = new Property<bool>();
    readonly Property<bool> _privateDayIsCurrentProperty = new Property<bool>();
    readonly Property<bool> _privateDayIsLockedProperty = new Property<bool>();
    readonly Property<bool> _privateDayHasUnlockProperty = new Property<bool>();

    public Property<int> DayNumProperty { get { return _privateDayNumProperty; } }
    public int DayNum { get { return DayNumProperty.GetValue(); } set { DayNumProperty.SetValue(value); } }

    public Property<int> RealDayNumProperty { get { return _privateRealDayNumProperty; } }
    public int RealDayNum { get { return RealDayNumProperty.GetValue(); } set { RealDayNumProperty.SetValue(value); } }

    public Property<bool> DayIsCompleteProperty { get { return _privateDayIsCompleteProperty; } }
    public bool DayIsComplete { get { return DayIsCompleteProperty.GetValue(); } set { DayIsCompleteProperty.SetValue(value); } }

    public Property<bool> DayIsCurrentProperty { get { return _privateDayIsCurrentProperty; } }
    public bool DayIsCurrent { get { return DayIsCurrentProperty.GetValue(); } set { DayIsCurrentProperty.SetValue(value); } }

    public Property<bool> DayIsLockedProperty { get { return _privateDayIsLockedProperty; } }
    public bool DayIsLocked { get { return DayIsLockedProperty.GetValue(); } set { DayIsLockedProperty.SetValue(value); } }

    public Property<bool> DayHasUnlockProperty { get { return _privateDayHasUnlockProperty; } }
    public bool DayHasUnlock { get { return DayHasUnlockProperty.GetValue(); } set { DayHasUnlockProperty.SetValue(value); } }
}
