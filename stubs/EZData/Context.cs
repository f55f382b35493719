// Stand-in for EZData (NData)'s Context, the base of the view-models, and its path lookup.
using System;
using System.Reflection;

namespace EZData
{
	/// <summary>A view-model. Bindings reach its values by dotted paths of member names.</summary>
	public class Context
	{
		const BindingFlags kMembers = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		/// <summary>Follows a dotted path from owner. Each part names a member (field or property, at
		/// any access level): "NameProperty" if there is one, else "Name". Where a part is a
		/// Property, its value is followed and dependOn is told of it, so the caller can bind again
		/// when it changes. Returns the last member's value (a Property, a Collection...) or null;
		/// firstFound tells whether owner had the first part at all.</summary>
		internal static object Resolve(object owner, string path, Action<Property> dependOn, out bool firstFound)
		{
			firstFound = false;
			if (owner == null || string.IsNullOrEmpty(path)) return null;
			string[] parts = path.Split('.');
			object cur = owner;
			for (int i = 0; i < parts.Length; i++)
			{
				bool found;
				object member = Member(cur, parts[i], out found);
				if (i == 0) firstFound = found;
				if (!found || i == parts.Length - 1) return member;
				Property p = member as Property;
				if (p != null)
				{
					if (dependOn != null) dependOn(p);
					member = p.BoxedValue;
				}
				if (member == null) return null;
				cur = member;
			}
			return null;
		}

		static object Member(object owner, string name, out bool found)
		{
			foreach (string n in new[] { name + "Property", name })
			{
				for (Type t = owner.GetType(); t != null; t = t.BaseType)
				{
					PropertyInfo pi = t.GetProperty(n, kMembers);
					if (pi != null && pi.GetIndexParameters().Length == 0) { found = true; return pi.GetValue(owner, null); }
					FieldInfo fi = t.GetField(n, kMembers);
					if (fi != null) { found = true; return fi.GetValue(owner); }
				}
			}
			found = false;
			return null;
		}
	}
}
