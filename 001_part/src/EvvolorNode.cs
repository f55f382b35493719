/*
 * A tree node whose Value is a string, a string-keyed dictionary of child nodes, a list of nodes,
 * or null. The typed readers never throw on a type mismatch; they fall back to an empty string, 0,
 * false, null or a new empty collection. The SetValue overloads and SetNull call Mark, which sets
 * both this node's Dirty flag and the static flag shared by every node, so callers can tell that
 * something changed. CreateFromGenericDictionary and AsGenericDictionary convert between a node
 * tree and nested Dictionary<string, object> values whose leaves are strings.
 */
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Holds a string, a Dictionary&lt;string, EvvolorNode&gt;, a List&lt;EvvolorNode&gt; or null;
/// Parent is never set here.
/// </summary>
public class EvvolorNode
{
   /// <summary>
   /// Outside this class Value can only be changed through SetValue or SetNull;
   /// CreateFromGenericDictionary also assigns it directly.
   /// </summary>
   public object Value { get; private set; }
   public EvvolorNode Parent;
   /// <summary>
   /// Set to true by Mark; nothing in this class sets it back to false.
   /// </summary>
   public bool Dirty;

   public EvvolorNode() { Parent = null; Value = null; }
   /// <summary>
   /// These constructors go through SetValue while Value is still null, so the new node is already
   /// Dirty and also sets bIsEvvolorDirty.
   /// </summary>
   public EvvolorNode(string s) { Parent = null; Value = null; SetValue(s); }
   public EvvolorNode(int i) { Parent = null; Value = null; SetValue(i); }
   public EvvolorNode(float f) { Parent = null; Value = null; SetValue(f); }

   /// <summary>
   /// Shared by every node and set by any node's Mark; nothing in this class clears it.
   /// </summary>
   public static bool bIsEvvolorDirty = false;


   /// <summary>
   /// On a dictionary node, reading a missing key inserts a new null-valued child and returns it,
   /// without calling Mark; on any other node it returns null. Use TryGetValue or ContainsKey to
   /// test for a key without adding it.
   /// </summary>
   public EvvolorNode this[string index]
   {
      get
      {
         EvvolorNode ret = null;
         if (Value is Dictionary<string, EvvolorNode>)
         {
            Dictionary<string, EvvolorNode> d = Value as Dictionary<string, EvvolorNode>;
            if (d.ContainsKey(index))
            {
               ret = d[index];
            }
            else
            {
               ret = new EvvolorNode();
               d[index] = ret;
            }
         }
         return ret;
      }
   }

   public bool TryGetValue(string index, out EvvolorNode ret)
   {
      if (Value is Dictionary<string, EvvolorNode>)
      {
         Dictionary<string, EvvolorNode> d = Value as Dictionary<string, EvvolorNode>;
         if (d.TryGetValue(index, out ret)) return true;
      }
      ret = null;
      return false;
   }

   public bool ContainsKey(string index)
   {
      if (Value is Dictionary<string, EvvolorNode>)
      {
         Dictionary<string, EvvolorNode> d = Value as Dictionary<string, EvvolorNode>;
         return d.ContainsKey(index);
      }
      return false;
   }

   /// <summary>
   /// Removes the key without calling Mark, so neither dirty flag is set.
   /// </summary>
   public void DeleteKey(string key)
   {
      if (Value is Dictionary<string, EvvolorNode>)
      {
         Dictionary<string, EvvolorNode> d = Value as Dictionary<string, EvvolorNode>;
         d.Remove(key);
      }
   }

   public bool AsBool()
   {
      bool ret = false;
      if (Value is string)
      {
         string s = Value as string;
         // Only "0", "false" in any letter case, and "" give false; any other string, such as
         // "no", gives true.
         ret = ("0" != s && "false" != s.ToLower() && "" != s);
      }
      return ret;
   }

   /// <summary>
   /// For a dictionary node this returns the live dictionary, so edits change the node; otherwise
   /// the new empty dictionary is detached, and adding to it has no effect on the node.
   /// </summary>
   public Dictionary<string, EvvolorNode> AsDictionary()
   {
      Dictionary<string, EvvolorNode> ret;
      if (Value is Dictionary<string, EvvolorNode>)
      {
         ret = Value as Dictionary<string, EvvolorNode>;
      }
      else
      {
         ret = new Dictionary<string, EvvolorNode>();
      }

      return ret;
   }

   /// <summary>
   /// Returns null for a non-dictionary node, and the recursion uses that null to detect leaves.
   /// Lists and null children therefore become "", so {a:"1", b:{c:"2"}} becomes {"a":"1",
   /// "b":{"c":"2"}}.
   /// </summary>
   public Dictionary<string, object> AsGenericDictionary()
   {
      Dictionary<string, object> ret = null;
      if (Value is Dictionary<string, EvvolorNode>)
      {
         ret = new Dictionary<string, object>();
         Dictionary<string, EvvolorNode> dict = AsDictionary();
         foreach (KeyValuePair<string, EvvolorNode> kvp in dict)
         {
            Dictionary<string, object> d = kvp.Value.AsGenericDictionary();

            if (d != null)
            {
               ret[kvp.Key] = d;
            }
            else
            {
               ret[kvp.Key] = kvp.Value.AsString();
            }
         }
      }
      return ret;
   }

   /// <summary>
   /// A Dictionary&lt;string, string&gt; value is first copied into a Dictionary&lt;string,
   /// object&gt; and then recursed into. Any other value is cast to string, so a non-string value
   /// throws. Values are assigned without Mark, so the tree it builds is not dirty.
   /// </summary>
   public static EvvolorNode CreateFromGenericDictionary(Dictionary<string, object> inDict)
   {
      EvvolorNode node = new EvvolorNode();
      Dictionary<string, EvvolorNode> dict = new Dictionary<string, EvvolorNode>();
      foreach (KeyValuePair<string, object> kvp in inDict)
      {
         if (kvp.Value is Dictionary<string, object> || (
            kvp.Value is Dictionary<string, string>))
         {
            Dictionary<string, object> sub = kvp.Value as Dictionary<string, object>;
            if (sub == null)
            {
               sub = new Dictionary<string, object>();
               foreach (KeyValuePair<string, string> s in (Dictionary<string, string>)kvp.Value) sub[s.Key] = s.Value;
            }
            dict[kvp.Key] = EvvolorNode.CreateFromGenericDictionary(sub);
         }
         else 
         {
            EvvolorNode n = new EvvolorNode();
            n.Value = (string)kvp.Value;
            dict[kvp.Key] = n;
         }
      }
      node.Value = dict;
      return node;
   }

   public float AsFloat()
   {
      float f = 0.0f;
      if (Value is string)
      {
         // Uses the invariant culture, which matches SetValue(float), so "1.5" reads back the same
         // in any locale; text that fails to parse gives 0.
         float.TryParse(Value as string, NumberStyles.Float, CultureInfo.InvariantCulture, out f);
      }
      return f;
   }

   public int AsInt()
   {
      int i = 0;
      if (Value is string)
      {
         // Parses with the current culture; text such as "1.5", or a value out of range, gives 0.
         int.TryParse(Value as string, out i);
      }
      return i;
   }

   public long AsLong()
   {
      long l = 0;
      if (Value is string)
      {
         long.TryParse(Value as string, out l);
      }
      return l;
   }

   /// <summary>
   /// Like AsDictionary, this returns the live list for a list node and a detached empty list
   /// otherwise.
   /// </summary>
   public List<EvvolorNode> AsList()
   {
      List<EvvolorNode> ret = new List<EvvolorNode>();
      if (Value is List<EvvolorNode>)
      {
         ret = Value as List<EvvolorNode>;
      }
      return ret;
   }

   public string AsString()
   {
      string ret = string.Empty;
      if (Value is string)
      {
         ret = Value as string;
      }
      return ret;
   }

   public void SetValue(string val)
   {
      if (Value is string) 
      {
         // Setting an equal string leaves both dirty flags alone; any change of type, including
         // from null, always marks.
         if ((Value as string).CompareTo(val) != 0)
         {
            Mark();
         }
      }
      else
      {
         Mark();
      }

      Value = val;
   }

   public void SetValue(int val)
   {
      SetValue(val.ToString());
   }

   public void SetValue(long val)
   {
      SetValue(val.ToString());
   }

   public void SetValue(float val)
   {
      SetValue(val.ToString(CultureInfo.InvariantCulture));
   }

   public void SetValue(Dictionary<string, EvvolorNode> val)
   {
      Value = val;
      Mark();
   }

   public void SetValue(List<EvvolorNode> val)
   {
      Value = val;
      Mark();
   }

   public void SetValue(EvvolorNode val)
   {
      // Only the Value reference is copied, so a dictionary or list value ends up shared by both
      // nodes.
      Value = val.Value;
      Mark();
   }

   public void SetNull()
   {
      Value = null;
      Mark();
   }

   public override string ToString()
   {
      return AsString();
   }

   void Mark()
   {
      Dirty = true;
      bIsEvvolorDirty = true;
   }
}
