/*
 * Implements syntax-rules macros. FromSyntaxRules turns a spec form into a Macro holding literal
 * names and ordered (pattern, template) rules. Expand tries the rules in order, matching each
 * pattern against the form and building bindings, then instantiates the first matching rule's
 * template. A binding is a Value, or a List<object> with one entry per repetition when the
 * variable sits under an ellipsis, nested once per ellipsis level. Each expansion takes a fresh
 * Hygiene id, and template symbols that are not pattern variables are renamed with it.
 */
namespace NScheme;

public static class Macros
{
    const string Ellipsis = "...";

    public static Macro FromSyntaxRules(Value spec)
    {
        Value[] items = SExpr.ToArray(spec);
        if (items == null || items.Length < 2 || !Hygiene.NameIs(items[0], "syntax-rules"))
            throw new SchemeException("define-syntax: only syntax-rules transformers are supported");
        string[] literals = SExpr.Iterate(items[1]).Select(v => ((Symbol)v).Name).ToArray();
        (Value Pattern, Value Template)[] rules = items[2..].Select(r => { var p = SExpr.ToArray(r); return (p[0], p[1]); }).ToArray();
        return new Macro(literals, rules);
    }

    public static Value Expand(Macro macro, Pair form)
    {
        var lits = macro.Literals.ToHashSet();
        foreach (var (pattern, template) in macro.Rules)
        {
            var binds = new Dictionary<string, object>();
            // The pattern's head and the form's head are both skipped, so the macro keyword is
            // never compared. A fresh dictionary per rule keeps a partly matched rule from leaking
            // bindings into the next one.
            if (!Match(SExpr.Cdr(pattern), form.Cdr, lits, binds)) continue;
            return Instantiate(template, binds, Hygiene.NextId());
        }
        throw new SchemeException("no matching syntax rule for " + Printer.Print(form));
    }

    /// <summary>
    /// "_" matches without binding. A literal matches only an input with the same base name. Any
    /// other symbol binds, vectors match element-wise as lists, and remaining atoms use
    /// Builtins.Equal.
    /// </summary>
    static bool Match(Value pat, Value input, HashSet<string> lits, Dictionary<string, object> binds) => pat switch
    {
        Symbol { Name: "_" } => true,
        Symbol s when lits.Contains(s.Name) => Hygiene.NameIs(input, Hygiene.Base(s.Name)),
        Symbol s => Bind(binds, s.Name, input),
        Pair => MatchList(pat, input, lits, binds),
        Nil => input is Nil,
        Vector pv => input is Vector iv && MatchList(SExpr.FromArray(pv.Items), SExpr.FromArray(iv.Items), lits, binds),
        _ => Builtins.Equal(pat, input),
    };

    static bool Bind(Dictionary<string, object> binds, string name, Value v) { binds[name] = v; return true; }

    static bool MatchList(Value pat, Value input, HashSet<string> lits, Dictionary<string, object> binds)
    {
        if (IsEllipsis(pat, out Value sub, out Value rest))
        {
            var items = new System.Collections.Generic.List<Value>();
            Value tail = SplitList(input, items);
            // The repeated sub-pattern takes every input item except as many as the patterns after
            // the ellipsis need. For pattern (b ... c) against (2 3 4), three items minus one rest
            // pattern gives 2, so b gets [2, 3] and c gets 4.
            int fixedCount = items.Count - SExpr.Iterate(rest).Count();
            if (fixedCount < 0) return false;
            var vars = PatternVars(sub, lits);
            // Every variable gets a list even when zero items repeat, so a template then expands
            // it to nothing rather than failing.
            var collected = vars.ToDictionary(v => v, _ => new System.Collections.Generic.List<object>());
            for (int i = 0; i < fixedCount; i++)
            {
                // A separate dictionary per item keeps each repetition's bindings apart, so a
                // nested ellipsis yields a list of lists.
                var local = new Dictionary<string, object>();
                if (!Match(sub, items[i], lits, local)) return false;
                foreach (string v in vars) collected[v].Add(local[v]);
            }
            foreach (var (name, list) in collected) binds[name] = list;
            // The leftover items are rebuilt with the original tail, so a dotted input tail still
            // reaches the rest pattern.
            Value restInput = SExpr.FromArray(items.Skip(fixedCount).ToList(), tail);
            return Match(rest, restInput, lits, binds);
        }
        if (pat is Pair pp)
            return input is Pair ip && Match(pp.Car, ip.Car, lits, binds) && Match(pp.Cdr, ip.Cdr, lits, binds);
        return Match(pat, input, lits, binds);
    }

    static HashSet<string> PatternVars(Value pat, HashSet<string> lits)
    {
        var set = new HashSet<string>();
        void Walk(Value p)
        {
            switch (p)
            {
                case Symbol s when s.Name != "_" && s.Name != Ellipsis && !lits.Contains(s.Name): set.Add(s.Name); break;
                case Pair pr: Walk(pr.Car); Walk(pr.Cdr); break;
                case Vector v: Array.ForEach(v.Items, Walk); break;
            }
        }
        Walk(pat);
        return set;
    }

    /// <summary>
    /// A variable still bound to a list is not a Value, which is how a variable used under too few
    /// ellipses is detected.
    /// </summary>
    static Value Instantiate(Value tmpl, Dictionary<string, object> binds, int id) => tmpl switch
    {
        Symbol s => binds.TryGetValue(s.Name, out var b)
            ? b as Value ?? throw new SchemeException("pattern variable '" + s.Name + "' used at the wrong ellipsis depth")
            : new Symbol(Hygiene.Rename(s.Name, id)),
        Pair => InstantiateList(tmpl, binds, id),
        Vector v => new Vector(SExpr.ToArray(InstantiateList(SExpr.FromArray(v.Items), binds, id))),
        _ => tmpl,
    };

    static Value InstantiateList(Value tmpl, Dictionary<string, object> binds, int id)
    {
        if (IsEllipsis(tmpl, out Value sub, out Value rest))
        {
            var vars = EllipsisVars(sub, binds);
            if (vars.Count == 0) throw new SchemeException("template ellipsis with no matching pattern variable");
            // The repetition count is the shortest list. For x bound to [1, 2, 3] and y to [a, b],
            // the template repeats twice.
            int count = vars.Min(v => ((System.Collections.Generic.List<object>)binds[v]).Count);
            var items = new System.Collections.Generic.List<Value>();
            for (int i = 0; i < count; i++)
            {
                // Copying keeps the outer bindings visible while each ellipsis variable drops one
                // level to its i-th element.
                var local = new Dictionary<string, object>(binds);
                foreach (string v in vars) local[v] = ((System.Collections.Generic.List<object>)binds[v])[i];
                items.Add(Instantiate(sub, local, id));
            }
            return SExpr.FromArray(items, InstantiateList(rest, binds, id));
        }
        return tmpl is Pair tp
            ? new Pair(Instantiate(tp.Car, binds, id), InstantiateList(tp.Cdr, binds, id))
            : Instantiate(tmpl, binds, id);
    }

    /// <summary>
    /// Collects template names bound to lists, in first-seen order and without duplicates. Names
    /// bound to single Values are left out and repeat unchanged in every copy.
    /// </summary>
    static System.Collections.Generic.List<string> EllipsisVars(Value tmpl, Dictionary<string, object> binds)
    {
        var vars = new System.Collections.Generic.List<string>();
        void Walk(Value t)
        {
            switch (t)
            {
                case Symbol s when binds.TryGetValue(s.Name, out var b) && b is System.Collections.Generic.List<object> && !vars.Contains(s.Name): vars.Add(s.Name); break;
                case Pair p: Walk(p.Car); Walk(p.Cdr); break;
                case Vector v: Array.ForEach(v.Items, Walk); break;
            }
        }
        Walk(tmpl);
        return vars;
    }

    /// <summary>
    /// Recognises a list that starts with (sub ... . rest), returning the repeated element and
    /// everything after the ellipsis.
    /// </summary>
    static bool IsEllipsis(Value form, out Value sub, out Value rest)
    {
        if (form is Pair p && p.Cdr is Pair cdr && cdr.Car is Symbol e && e.Name == Ellipsis)
        {
            sub = p.Car;
            rest = cdr.Cdr;
            return true;
        }
        sub = rest = Nil.Instance;
        return false;
    }

    /// <summary>
    /// Returns the non-pair tail that ends the list, which is Nil for a proper list.
    /// </summary>
    static Value SplitList(Value list, System.Collections.Generic.List<Value> items)
    {
        while (list is Pair p) { items.Add(p.Car); list = p.Cdr; }
        return list;
    }
}
