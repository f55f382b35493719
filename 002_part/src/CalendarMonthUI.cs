/*
 * Holds the bindable state for one calendar month: the selected day, three flags about the current
 * selection, and the list of day entries. Each value lives in an EZData Property<T> or
 * Collection<T>. The plain C# properties only forward to GetValue and SetValue, so code that
 * writes a value and a view bound to the Property object share one stored value.
 */
using EZData;

public class CalendarMonthUI : Context
{
    readonly Property<int> _privateCalendarDaySelectedProperty = new Property<int>();
    readonly Property<bool> _privateCalendarDaySelectedIsCompletedProperty = new Property<bool>();
    readonly Property<bool> _privateCalendarDaySelectedIsLockedProperty = new Property<bool>();
    readonly Property<bool> _privateCalendarDayIsHeroDayProperty = new Property<bool>();
    /// <summary>
    /// The CalendarDays getter returns this same instance and has no setter. Callers fill and clear
    /// it in place, and each entry is a UICalendarDay Context with its own bindable fields.
    /// </summary>
    readonly Collection<UICalendarDay> _privateCalendarDays = new Collection<UICalendarDay>(false);

    public Property<int> CalendarDaySelectedProperty { get { return _privateCalendarDaySelectedProperty; } }
    /// <summary>
    /// CalendarDaySelected is a bare int and is not looked up in CalendarDays. The IsCompleted,
    /// IsLocked and IsHeroDay flags below are separate stored values, so whoever changes the
    /// selection must also set those three to match the chosen day.
    /// </summary>
    public int CalendarDaySelected { get { return CalendarDaySelectedProperty.GetValue(); } set { CalendarDaySelectedProperty.SetValue(value); } }

    public Property<bool> CalendarDaySelectedIsCompletedProperty { get { return _privateCalendarDaySelectedIsCompletedProperty; } }
    public bool CalendarDaySelectedIsCompleted { get { return CalendarDaySelectedIsCompletedProperty.GetValue(); } set { CalendarDaySelectedIsCompletedProperty.SetValue(value); } }

    public Property<bool> CalendarDaySelectedIsLockedProperty { get { return _privateCalendarDaySelectedIsLockedProperty; } }
    public bool CalendarDaySelectedIsLocked { get { return CalendarDaySelectedIsLockedProperty.GetValue(); } set { CalendarDaySelectedIsLockedProperty.SetValue(value); } }

    public Property<bool> CalendarDayIsHeroDayProperty { get { return _privateCalendarDayIsHeroDayProperty; } }
    public bool CalendarDayIsHeroDay { get { return CalendarDayIsHeroDayProperty.GetValue(); } set { CalendarDayIsHeroDayProperty.SetValue(value); } }

    public Collection<UICalendarDay> CalendarDays { get { return _privateCalendarDays; } }
}
