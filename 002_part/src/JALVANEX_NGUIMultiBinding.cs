/*
 * Works out a boolean, or a three-way comparison code, from data-bound values and passes it to an
 * ApplyNewValue overload for a derived class to act on. Awake makes one dictionary per path,
 * holding a null slot for each numeric type, bool and string. UpdateBinding fills those slots from
 * each path's context, subscribes OnChange to every property it finds and runs OnChange once.
 * OnChange reads the first path, and the second path or Reference when it compares. For
 * IS_LIST_SELECTION, Update searches the parents for an item context and then follows its
 * selection changes.
 */
using System.Collections.Generic;
using EZData;
using UnityEngine;

[System.Serializable]
public class JALVANEX_NGUIMultiBinding : NguiMultiBinding
{
    //-------------------------
    public enum CHECK_TYPE
    {
        /// <summary>
        /// Reads the bool found on the first path.
        /// </summary>
        BOOLEAN,
        CHECK_AGAINST_REFERENCE, /*!< path vs ref or path vs path */
        /// <summary>
        /// True when the string on the first path is null or empty.
        /// </summary>
        EMPTY,
        /// <summary>
        /// Uses the Selected flag of the nearest NguiItemDataContext found in the parents.
        /// </summary>
        IS_LIST_SELECTION
    }

    //-------------------------
    public enum REFERENCE_TYPE
    {
        /// <summary>
        /// Compares the first path's number with the Reference field.
        /// </summary>
        INT,
        /// <summary>
        /// Compares the first path's number with the second path's number, so Paths needs at least
        /// two entries.
        /// </summary>
        PATH
    }

    //-------------------------
    private bool _ignoreChanges;

    public CHECK_TYPE CheckType; //!< compare with bool or check against other or for empty string
    public REFERENCE_TYPE ReferenceType; //!< for path vs ref or path vs path
    public double Reference; //!< for path vs ref
    /// <summary>
    /// Result used when the BOOLEAN, EMPTY or list-selection source is not found.
    /// </summary>
    public bool DefaultValue;
    private bool _ignoreValueChange; //!< do not check for value change
    public bool Invert; //!< inverts the value (invalids true becomes false)

    //-------------------------
    private NguiItemDataContext _listItem;

    //-------------------------
    private readonly List<Dictionary<System.Type, Property>> _propertyGroups = new List<Dictionary<System.Type, Property>>();

    //-------------------------
    public override void Awake()
    {
        // Groups are created for the entries in Paths at Awake time, and group i always belongs to
        // Paths[i].
        for (int i = 0; i < Paths.Count; ++i)
        {
            Dictionary<System.Type, Property> group = new Dictionary<System.Type, Property>();
            // The keys are fixed here, and the values stay null until UpdateBinding finds a
            // property of that type.
            group.Add(typeof(float), null);
            group.Add(typeof(double), null);
            group.Add(typeof(long), null);
            group.Add(typeof(ulong), null);
            group.Add(typeof(int), null);
            group.Add(typeof(uint), null);
            group.Add(typeof(short), null);
            group.Add(typeof(ushort), null);
            group.Add(typeof(sbyte), null);
            group.Add(typeof(byte), null);
            group.Add(typeof(bool), null);
            group.Add(typeof(string), null);
            _propertyGroups.Add(group);
        }
    }

    //-------------------------
    public override void Start()
    {
        base.Start();
    }

    //-------------------------
    private void Update()
    {
        // The parent search repeats every frame until an item context is found, and then stops.
        if (CheckType == CHECK_TYPE.IS_LIST_SELECTION && _listItem == null)
        {
            _listItem = NguiUtils.GetComponentInParents<NguiItemDataContext>(gameObject);

            if(_listItem != null)
            {
                // OnChange runs at once after subscribing, so the current selection state is
                // applied without waiting for a change.
                _listItem.OnSelectedChange += OnChange;
                OnChange();
            }
        }
    }

    //-------------------------
    public override void UpdateBinding()
    {
        Unbind();

        // Every numeric type, bool and string is looked up on the same path. A path whose context
        // is missing keeps null entries, and OnChange then falls back to DefaultValue or 0.
        for (int i = 0; i < _propertyGroups.Count && i < Paths.Count; ++i)
        {
            // If GetContext returns null, a warning is logged and this group keeps its earlier
            // entries.
            NguiDataContext ctx = GetContext(Paths[i]);

            if (ctx == null)
            {
                Debug.LogWarning("NGUIMultiJALVANEXBinding.UpdateBinding - context is null");
                continue;
            }

            // also works with property strings :)
            _propertyGroups[i][typeof(float)] = ctx.FindProperty<float>(Paths[i], this);
            _propertyGroups[i][typeof(double)] = ctx.FindProperty<double>(Paths[i], this);
            _propertyGroups[i][typeof(long)] = ctx.FindProperty<long>(Paths[i], this);
            _propertyGroups[i][typeof(ulong)] = ctx.FindProperty<ulong>(Paths[i], this);
            _propertyGroups[i][typeof(int)] = ctx.FindProperty<int>(Paths[i], this);
            _propertyGroups[i][typeof(uint)] = ctx.FindProperty<uint>(Paths[i], this);
            _propertyGroups[i][typeof(short)] = ctx.FindProperty<short>(Paths[i], this);
            _propertyGroups[i][typeof(ushort)] = ctx.FindProperty<ushort>(Paths[i], this);
            _propertyGroups[i][typeof(sbyte)] = ctx.FindProperty<sbyte>(Paths[i], this);
            _propertyGroups[i][typeof(byte)] = ctx.FindProperty<byte>(Paths[i], this);
            _propertyGroups[i][typeof(bool)] = ctx.FindProperty<bool>(Paths[i], this);
            _propertyGroups[i][typeof(string)] = ctx.FindProperty<string>(Paths[i], this);
        }

        // OnChange is subscribed once for every non-null entry in every group.
        foreach (var group in _propertyGroups)
        {
            foreach (var kvp in group)
            {
                if (kvp.Value != null)
                {
                    kvp.Value.OnChange += OnChange;
                }
            }
        }

        // Runs once so the freshly bound values are applied straight away.
        OnChange();
    }

    //-------------------------
    public override void Unbind()
    {
        foreach (var group in _propertyGroups)
        {
            foreach (var kvp in group)
            {
                if (kvp.Value != null)
                {
                    kvp.Value.OnChange -= OnChange;
                    group[kvp.Key] = null;
                    break;
                }
            }
        }
    }

    //-------------------------
    public void OnChange()
    {
        // The BOOLEAN, EMPTY and list-selection branches leave showTest at DefaultValue when their
        // source is missing, and showTestRef stays -1 unless a comparison runs.
        bool showTest = DefaultValue;
        int showTestRef = -1;

        if (CheckType == CHECK_TYPE.BOOLEAN)
        {
            // Only group 0, the first path, is read for the boolean case.
            if (_propertyGroups[0][typeof(bool)] != null)
            {
                showTest = ((Property<bool>)_propertyGroups[0][typeof(bool)]).GetValue();
            }
        }
        else if (CheckType == CHECK_TYPE.EMPTY)
        {
            if (_propertyGroups[0][typeof(string)] != null)
            {
                // For example, an empty or null string gives true, which Invert then turns into
                // false.
                showTest = string.IsNullOrEmpty(((Property<string>)_propertyGroups[0][typeof(string)]).GetValue());
            }
        }
        else if(CheckType == CHECK_TYPE.IS_LIST_SELECTION)
        {
            if(_listItem != null)
            {
                showTest = _listItem.Selected;
            }
        }
        else // check path vs ref or path
        {
            double path = 0d;

            // Starts from 0 when no numeric property is found. When several types match, the last
            // one checked wins: byte over short over long over double over float over int.
            if (_propertyGroups[0][typeof(int)] != null)
            {
                path = ((Property<int>)_propertyGroups[0][typeof(int)]).GetValue();
            }
            if (_propertyGroups[0][typeof(float)] != null)
            {
                path = ((Property<float>)_propertyGroups[0][typeof(float)]).GetValue();
            }
            if (_propertyGroups[0][typeof(double)] != null)
            {
                path = ((Property<double>)_propertyGroups[0][typeof(double)]).GetValue();
            }
            if (_propertyGroups[0][typeof(long)] != null)
            {
                path = ((Property<long>)_propertyGroups[0][typeof(long)]).GetValue();
            }
            if (_propertyGroups[0][typeof(short)] != null)
            {
                path = ((Property<short>)_propertyGroups[0][typeof(short)]).GetValue();
            }
            if (_propertyGroups[0][typeof(byte)] != null)
            {
                path = ((Property<byte>)_propertyGroups[0][typeof(byte)]).GetValue();
            }

            // Codes: 0 when greater, 1 when less, 2 when equal. For example, a path of 5 against
            // Reference 3 gives 0, and 3 gives 2. With NaN on either side no test holds and the
            // code stays -1.
            if (ReferenceType == REFERENCE_TYPE.INT)
            {
                if (path > Reference)
                {
                    showTestRef = 0;
                }
                else if (path < Reference)
                {
                    showTestRef = 1;
                }
                else if (path == Reference)
                {
                    showTestRef = 2;
                }
            }
            else
            {
                // The second path is read with the same type order and the same 0 default as the
                // first.
                double otherPath = 0d;

                if (_propertyGroups[1][typeof(int)] != null)
                {
                    otherPath = ((Property<int>)_propertyGroups[1][typeof(int)]).GetValue();
                }

                if (_propertyGroups[1][typeof(float)] != null)
                {
                    otherPath = ((Property<float>)_propertyGroups[1][typeof(float)]).GetValue();
                }

                if (_propertyGroups[1][typeof(double)] != null)
                {
                    otherPath = ((Property<double>)_propertyGroups[1][typeof(double)]).GetValue();
                }

                if (_propertyGroups[1][typeof(long)] != null)
                {
                    otherPath = ((Property<long>)_propertyGroups[1][typeof(long)]).GetValue();
                }

                if (_propertyGroups[1][typeof(short)] != null)
                {
                    otherPath = ((Property<short>)_propertyGroups[1][typeof(short)]).GetValue();
                }

                if (_propertyGroups[1][typeof(byte)] != null)
                {
                    otherPath = ((Property<byte>)_propertyGroups[1][typeof(byte)]).GetValue();
                }

                if (path > otherPath)
                {
                    showTestRef = 0;
                }
                else if (path < otherPath)
                {
                    showTestRef = 1;
                }
                else if (path == otherPath)
                {
                    showTestRef = 2;
                }
            }
        }

        // When _ignoreValueChange is true, the value is computed but nothing is applied.
        if (!_ignoreValueChange)
        {
            // Only CHECK_AGAINST_REFERENCE sends the int code, and Invert does not touch it. All
            // other check types send the bool, flipped when Invert is set.
            if (CheckType != CHECK_TYPE.CHECK_AGAINST_REFERENCE)
            {
                ApplyNewValue(Invert ? !showTest : showTest);
            }
            else
            {
                ApplyNewValue(showTestRef);
            }
        }
    }

    //-------------------------
    protected virtual void ApplyNewValue(bool newValue)
    {
    }

    //-------------------------
    protected virtual void ApplyNewValue(int newValueRef)
    {
    }
}
