using System;

/// <summary>
/// Marks a static LocalizedString field as text to localise, like the LocalizedString fields of
/// the scene objects.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class LocalizableCustom : System.Attribute
{
}
