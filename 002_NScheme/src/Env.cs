using System;

namespace NScheme;

public sealed class Env
{
    // Few bindings get a small array; past this a frame is promoted to a
    // Dictionary so frames holding many bindings keep O(1) lookup instead
    // of an O(n) array scan per variable reference.
    internal const int PromoteAt = 8;

    string[]? _names;
    Value[]? _values;
    int _count;
    Dictionary<string, Value>? _dict; // non-null once promoted

    readonly Env? _parent;

    public Env(Env? parent = null) => _parent = parent;

    internal Env(Env? parent, string[] names, Value[] values)
    {
        _parent = parent;
        _names = names;
        _values = values;
        _count = names.Length;
    }

    /// <summary>
    /// A name appears at most once per frame, so lookup finds either the array slot or the
    /// dictionary entry, never both.
    /// </summary>
    public void Define(string name, Value value)
    {
        if (_dict is not null) { _dict[name] = value; return; }
        // Re-defining an existing name updates in place.
        for (var i = 0; i < _count; i++)
            if (_names![i] == name) { _values![i] = value; return; }
        // Promotion happens when the ninth distinct name arrives; after it the arrays are released
        // and every access goes through the dictionary.
        if (_count == PromoteAt) { Promote(); _dict![name] = value; return; }
        if (_names is null) { _names = new string[4]; _values = new Value[4]; }
        else if (_count == _names.Length)
        {
            // The internal constructor may hand in a zero-length array, so a zero capacity grows
            // to 4 instead of staying 0 when doubled.
            var cap = _names.Length == 0 ? 4 : _names.Length * 2;
            Array.Resize(ref _names, cap);
            Array.Resize(ref _values, cap);
        }
        _names[_count] = name;
        _values![_count] = value;
        _count++;
    }

    void Promote()
    {
        // Capacity of twice the count leaves room for further definitions before the dictionary
        // resizes.
        _dict = new Dictionary<string, Value>(_count * 2);
        for (var i = 0; i < _count; i++)
            _dict[_names![i]] = _values![i];
        _names = null;
        _values = null;
        _count = 0;
    }

    // Hygiene: renamed identifiers (containing the separator) are compared
    // by base name, so frames holding macro template variables still serve
    // ordinary lookup. Non-renamed names are unaffected: the strip-back
    // lookup only runs after the literal search fails.
    public bool TryLookup(string name, out Value value)
    {
        // The exact renamed name is searched through every scope before the base name is tried, so
        // a renamed binding anywhere up the chain wins over an unrenamed one.
        if (Find(name, out value)) return true;
        var b = Hygiene.Base(name);
        return b != name && Find(b, out value);
    }

    bool Find(string name, out Value value)
    {
        for (var scope = this; scope is not null; scope = scope._parent)
            if (scope.FindLocal(name, out value)) return true;
        value = Unspecified.Instance;
        return false;
    }

    bool FindLocal(string name, out Value value)
    {
        if (_dict is not null) return _dict.TryGetValue(name, out value!);
        for (var i = 0; i < _count; i++)
            if (_names![i] == name) { value = _values![i]; return true; }
        value = Unspecified.Instance;
        return false;
    }

    public Value Lookup(string name) =>
        TryLookup(name, out var value) ? value
        : throw new SchemeException("unbound variable: " + Hygiene.Base(name));

    public bool IsBound(string name) => TryLookup(name, out _);

    /// <summary>
    /// Only updates an existing binding and never creates one; the same renamed-then-base fallback
    /// as lookup applies, and false means no scope binds either name.
    /// </summary>
    public bool SetExisting(string name, Value value)
    {
        if (TrySet(name, value)) return true;
        var b = Hygiene.Base(name);
        return b != name && TrySet(b, value);
    }

    bool TrySet(string name, Value value)
    {
        for (var scope = this; scope is not null; scope = scope._parent)
            if (scope.SetLocal(name, value)) return true;
        return false;
    }

    bool SetLocal(string name, Value value)
    {
        if (_dict is not null)
        {
            if (!_dict.ContainsKey(name)) return false;
            _dict[name] = value;
            return true;
        }
        for (var i = 0; i < _count; i++)
            if (_names![i] == name) { _values![i] = value; return true; }
        return false;
    }
}
