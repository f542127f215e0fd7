/*
 * Evaluates Scheme forms in a loop that swaps in the next form and environment instead of
 * recursing, so closure calls and the tail parts of special forms run without growing the C#
 * stack. Eval sorts each form. Values evaluate to themselves. A head bound in the environment is
 * expanded as a macro or called as a procedure. An unbound head whose base name is a special form
 * goes to EvalSpecial, which returns a Step holding either a final result or the next form and
 * environment. Apply runs primitives, closures and escape continuations, and CallCC catches the
 * signal a continuation throws. Run evaluates a program form by form, and RunOnEvalStack gives
 * that work a large stack.
 */
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;

namespace NScheme;

public static class Interpreter
{
    // deep non-tail recursion happens easily in ordinary scripts; the CLR wants an
    // explicit big stack for that.
    public const int EvalStackSize = 256 * 1024 * 1024;

    /// <summary>
    /// Only forms in non-tail positions cost a nested Eval call: operands, tests, and all body
    /// forms but the last. Everything in tail position reassigns form and env and continues the
    /// loop.
    /// </summary>
    public static Value Eval(Value form, Env env)
    {
        // This runs once per Eval call, so each nested evaluation checks the remaining stack
        // before it goes deeper.
        EnsureStack();
        while (true)
        {
            switch (form)
            {
                case Symbol s:
                    return env.Lookup(s.Name);
                // These values come back unchanged, so an Unspecified returned by Sequence for an
                // empty body also evaluates to itself.
                case Number or Boolean or Character or Str or Vector or Nil or Closure
                    or Primitive or Macro or ProcMacro or Unspecified or Eof or InputPort
                    or OutputPort or Continuation or MultipleValues or EnvironmentValue:
                    return form;
                // The binding is looked up before the special-form table is checked. A local
                // variable or macro named like a special form therefore takes precedence.
                case Pair { Car: Symbol h } pair when env.TryLookup(h.Name, out Value? binding):
                    switch (binding)
                    {
                        // user-defined syntactic keyword: expand and loop, no Eval recursion
                        case Macro m:
                            // The expansion is dispatched again in the same environment, so a
                            // macro that expands into another macro call keeps expanding inside
                            // this loop.
                            form = Macros.Expand(m, pair);
                            continue;
                        case ProcMacro pm:
                            // The transformer gets the operand forms unevaluated, as an array. Its
                            // result replaces the form and is evaluated in turn.
                            form = Apply(pm.Transformer, SExpr.ToArray(pair.Cdr));
                            continue;
                        default:
                            // Operands are evaluated left to right before the call is made.
                            Value[] callArgs = EvalArgs(pair.Cdr, env);
                            // A closure call becomes a loop step: the body's last form and the new
                            // frame become the current form and environment.
                            if (binding is Closure cl)
                            {
                                (form, env) = EnterClosure(cl, callArgs);
                                continue;
                            }
                            // Primitives and continuations go to Apply, which also reports values
                            // that cannot be called.
                            return Apply(binding, callArgs);
                    }
                case Pair { Car: Symbol } pair:
                    string headName = ((Symbol)pair.Car).Name;
                    string baseName = Hygiene.Base(headName);
                    // special forms dispatch on the base name, so that expanded macro
                    // output using gensym'd binders still works; bindings are consulted
                    // before this, so a user definition shadows the special form
                    if (SpecialForms.Contains(baseName))
                    {
                        Step step = EvalSpecial(baseName, pair, env);
                        if (!step.IsTail)
                        {
                            return step.Result;
                        }

                        (form, env) = (step.Form, step.Env);
                        continue;
                    }
                    // The head symbol is neither bound nor a special form, so the result is
                    // whatever Lookup gives for it.
                    return env.Lookup(headName);
                case Pair pair:
                    {
                        // A non-symbol head, as in ((lambda (x) x) 1), is evaluated first, then
                        // its operands.
                        Value fn = Eval(pair.Car, env);
                        Value[] callArgs = EvalArgs(pair.Cdr, env);
                        if (fn is Closure closure)
                        {
                            (form, env) = EnterClosure(closure, callArgs);
                            continue;
                        }
                        return Apply(fn, callArgs);
                    }
                default:
                    throw new SchemeException("cannot evaluate: " + Printer.Print(form));
            }
        }
    }

    /// <summary>
    /// All forms share env, so definitions made by one form are visible to later ones. The last
    /// form's value is returned, and a source with no forms gives Unspecified.
    /// </summary>
    public static Value Run(string source, Env env)
    {
        Value result = Unspecified.Instance;
        foreach (Value form in Parse.ProgramForms(source))
        {
            result = Eval(form, env);
        }
        return result;
    }

    // runs on a thread of its own with the big stack; an exception thrown there is
    // rethrown on the caller with its original stack trace
    public static Value RunOnEvalStack(Func<Value> work)
    {
        // result and failure are captured by the thread lambda. Join completes before either is
        // read, so the values written on the worker thread are the ones returned or rethrown.
        Value result = Unspecified.Instance;
        ExceptionDispatchInfo? failure = null;
        var thread = new Thread(() =>
        {
            try
            {
                result = work();
            }
            catch (Exception e)
            {
                failure = ExceptionDispatchInfo.Capture(e);
            }
        }, EvalStackSize);
        thread.Start();
        thread.Join();
        failure?.Throw();
        return result;
    }

    /// <summary>
    /// Running out of stack in .NET kills the process. This check throws a catchable Scheme error
    /// while some stack is still left.
    /// </summary>
    private static void EnsureStack()
    {
        try
        {
            RuntimeHelpers.EnsureSufficientExecutionStack();
        }
        catch (InsufficientExecutionStackException)
        {
            throw new SchemeException("aborting!: maximum recursion depth exceeded");
        }
    }

    /// <summary>
    /// Every name here has a matching case in EvalSpecial. An entry added here without a case would
    /// reach its unknown-form error.
    /// </summary>
    private static readonly HashSet<string> SpecialForms = new()
    {
        "quote", "if", "lambda", "define", "set!", "begin", "let", "let*", "letrec",
        "cond", "case", "and", "or", "when", "unless", "quasiquote", "do",
        "define-syntax", "let-syntax", "letrec-syntax", "define-macro"
    };

    /// <summary>
    /// When IsTail is true, Form and Env are the next loop step. Otherwise Result is the final
    /// value and Env is left null.
    /// </summary>
    private readonly record struct Step(bool IsTail, Value Form, Env Env, Value Result);

    /// <summary>
    /// BindParams builds the frame. Sequence then evaluates all body forms but the last, and the
    /// last one is returned unevaluated with the frame for the caller to finish.
    /// </summary>
    private static (Value, Env) EnterClosure(Closure c, Value[] args)
    {
        Env frame = BindParams(c, args);
        return (Sequence(c.Body, frame), frame);
    }

    /// <summary>
    /// Unlike Eval, this finishes the closure body with a nested Eval call. Calls made through
    /// Apply, for example by primitives or cond's =&gt;, use C# stack.
    /// </summary>
    public static Value Apply(Value proc, Value[] args)
    {
        switch (proc)
        {
            case Primitive p:
                // Only the minimum argument count is checked here. With MinArgs 1 and no
                // arguments, the message reads "expected at least 1 argument, got 0".
                if (args.Length < p.MinArgs)
                {
                    throw new SchemeException($"{p.Name}: expected at least {p.MinArgs} argument{(p.MinArgs == 1 ? "" : "s")}, got {args.Length}");
                }
                return p.Apply(args);
            case Closure cl:
                (Value body, Env env) = EnterClosure(cl, args);
                return Eval(body, env);
            case Continuation k:
                // Only the first argument is passed on. With no arguments the escape carries
                // Unspecified, and extra arguments are dropped.
                throw new ContinuationSignal(k.Tag, args.Length > 0 ? args[0] : Unspecified.Instance);
            default:
                throw new SchemeException("not applicable: " + Printer.Print(proc));
        }
    }

    // escape-only: throws ContinuationSignal, caught by the matching frame below
    public static Value CallCC(Value proc)
    {
        // Each call makes a fresh tag, and the filter compares by reference. A signal meant for an
        // outer call/cc passes through this frame to its own.
        object tag = new object();
        try
        {
            return Apply(proc, [new Continuation(tag)]);
        }
        catch (ContinuationSignal s) when (s.Tag == tag)
        {
            return s.Value;
        }
    }

    private static Step Goto(Value form, Env env) => new(true, form, env, Unspecified.Instance);

    private static Step Goto((Value, Env) t) => Goto(t.Item1, t.Item2);

    private static Step Done(Value result) => new(false, Unspecified.Instance, null, result);

    // -- special forms ---------------------------------------------------------

    private static string BindingName(Value binding) => ((Symbol)Nth(binding, 0)).Name;

    /// <summary>
    /// A binding is a list (name init ...). Nth raises "too few elements" when the init is missing.
    /// </summary>
    private static Value BindingInit(Value binding) => Nth(binding, 1);

    /// <summary>
    /// True when the list has at least n + 1 elements. For n = 2, (a b c) leaves (c) after two
    /// steps and gives true, while (a b) leaves Nil and gives false.
    /// </summary>
    private static bool HasNth(Value list, int n)
    {
        Value rest = list;
        for (int i = 0; i < n && rest is Pair p; i++)
        {
            rest = p.Cdr;
        }

        return rest is Pair;
    }

    /// <summary>
    /// op is already the base name. args is everything after the keyword.
    /// </summary>
    private static Step EvalSpecial(string op, Pair form, Env env)
    {
        Value args = SExpr.Cdr(form);

        switch (op)
        {
            case "quote":
                // The datum is returned with its renamed symbols stripped, not evaluated.
                return Done(Hygiene.Strip(Nth(args, 0)));

            case "if":
                return EvalIf(args, env);

            case "lambda":
                return Done(MakeClosure(args, env));

            case "define":
                return Done(EvalDefine(args, env));

            case "set!":
                return Done(EvalSet(args, env));

            case "begin":
                // Earlier body forms run now, and the last one becomes the loop's next form.
                return Goto(Sequence(args, env), env);

            case "let":
                return EvalLet(args, env);

            case "let*":
                return EvalLetStar(args, env);

            case "letrec":
                return EvalLetRec(args, env);

            case "cond":
                return EvalCond(args, env);

            case "case":
                return EvalCase(args, env);

            case "and":
                return EvalAndOr(args, env, isAnd: true);

            case "or":
                return EvalAndOr(args, env, isAnd: false);

            case "when":
                // The test is evaluated here, in a non-tail position. Only the body's last form is
                // passed back as a tail step.
                return SExpr.Truthy(Eval(Nth(args, 0), env))
                    ? Goto(Sequence(SExpr.Cdr(args), env), env)
                    : Done(Unspecified.Instance);

            case "unless":
                return SExpr.Truthy(Eval(Nth(args, 0), env))
                    ? Done(Unspecified.Instance)
                    : Goto(Sequence(SExpr.Cdr(args), env), env);

            case "quasiquote":
                // Depth starts at 1, so unquotes directly inside this template are evaluated.
                return Done(Quasi(Nth(args, 0), env, 1));

            case "do":
                return EvalDo(args, env);

            case "define-syntax":
                return Done(EvalDefineSyntax(args, env));

            case "define-macro":
                return Done(EvalDefineMacro(args, env));

            case "let-syntax":
            case "letrec-syntax":
                // Both keywords share one handler, so they bind in the same way.
                return EvalLetSyntax(args, env);

            default:
                throw new SchemeException("unknown special form: " + op);
        }
    }

    /// <summary>
    /// With no else branch and a false test, the result is Unspecified.
    /// </summary>
    private static Step EvalIf(Value args, Env env)
    {
        return SExpr.Truthy(Eval(Nth(args, 0), env))
            ? Goto(Nth(args, 1), env)
            : (HasNth(args, 2) ? Goto(Nth(args, 2), env) : Done(Unspecified.Instance));
    }

    /// <summary>
    /// Clauses are tried in order. The else check compares base names, so a renamed else from macro
    /// output still counts.
    /// </summary>
    private static Step EvalCond(Value clauses, Env env)
    {
        foreach (Value clause in SExpr.Iterate(clauses))
        {
            Value test = Nth(clause, 0);
            if (Hygiene.NameIs(test, "else"))
            {
                return Goto(Sequence(SExpr.Cdr(clause), env), env);
            }

            Value t = Eval(test, env);
            if (!SExpr.Truthy(t))
            {
                continue;
            }

            Value rest = SExpr.Cdr(clause);
            // A clause with only a test, such as ((assv 2 al)), returns the test's own value.
            if (rest is Nil)
            {
                return Done(t);
            }
            if (Hygiene.NameIs(Nth(rest, 0), "=>"))
            {
                // (test => proc): proc is applied to the test's value; no tail path
                return Done(Apply(Eval(Nth(rest, 1), env), [t]));
            }
            return Goto(Sequence(rest, env), env);
        }

        // When no clause matches, the result is Unspecified.
        return Done(Unspecified.Instance);
    }

    /// <summary>
    /// The key is evaluated once. Each datum is compared unevaluated with Eqv after stripping
    /// renames, so (case 3 ((1 2) a) ((3) b)) picks the second clause.
    /// </summary>
    private static Step EvalCase(Value args, Env env)
    {
        Value key = Eval(Nth(args, 0), env);
        foreach (Value clause in SExpr.Iterate(SExpr.Cdr(args)))
        {
            if (Hygiene.NameIs(Nth(clause, 0), "else"))
            {
                return Goto(Sequence(SExpr.Cdr(clause), env), env);
            }
            foreach (Value datum in SExpr.Iterate(Nth(clause, 0)))
            {
                if (Builtins.Eqv(key, Hygiene.Strip(datum)))
                {
                    return Goto(Sequence(SExpr.Cdr(clause), env), env);
                }
            }
        }

        return Done(Unspecified.Instance);
    }

    /// <summary>
    /// An empty (and) gives #t and an empty (or) gives #f.
    /// </summary>
    private static Step EvalAndOr(Value tests, Env env, bool isAnd)
    {
        // loop rather than recurse, so and/or chains are constant-stack
        if (tests is not Pair p)
        {
            return Done(Boolean.Of(isAnd));
        }

        while (p.Cdr is Pair rest)
        {
            Value v = Eval(p.Car, env);
            // The loop stops at the first value whose truthiness differs from isAnd, a false value
            // for and or a true one for or. For (and 1 #f 2) it stops at #f and returns it.
            if (SExpr.Truthy(v) != isAnd)
            {
                return Done(v);
            }
            p = rest;
        }

        // The last expression is returned as a tail step, so its value is returned as is.
        return Goto(p.Car, env);
    }

    /// <summary>
    /// Returns the last form unevaluated so the caller can evaluate it as a tail step. An empty
    /// body gives Unspecified, and anything after the last pair of an improper list is ignored.
    /// </summary>
    private static Value Sequence(Value body, Env env)
    {
        if (body is not Pair p)
        {
            return Unspecified.Instance;
        }

        while (p.Cdr is Pair rest)
        {
            Eval(p.Car, env);
            p = rest;
        }

        return p.Car;
    }

    /// <summary>
    /// The first pass counts pairs so the array is allocated at its exact size. The second pass
    /// evaluates operands left to right into it.
    /// </summary>
    private static Value[] EvalArgs(Value list, Env env)
    {
        int n = 0;
        for (Value r = list; r is Pair p; r = p.Cdr)
        {
            n++;
        }

        if (n == 0)
        {
            return [];
        }

        Value[] args = new Value[n];
        int i = 0;
        for (Value r = list; r is Pair p; r = p.Cdr)
        {
            args[i++] = Eval(p.Car, env);
        }

        return args;
    }

    // -- definitions -------------------------------------------------------------

    private static Value EvalDefine(Value args, Env env)
    {
        // The name is defined in env itself, which is the innermost frame, not in an outer one.
        switch (Nth(args, 0))
        {
            case Symbol name:
                env.Define(name.Name, Eval(Nth(args, 1), env));
                return Unspecified.Instance;
            // (define (f x . r) b) is rebuilt as the lambda arguments ((x . r) b).
            case Pair { Car: Symbol name, Cdr: var formals }:
                // (define (name . formals) body ...) defines a procedure
                env.Define(name.Name, MakeClosure(new Pair(formals, SExpr.Cdr(args)), env));
                return Unspecified.Instance;
            default:
                throw new SchemeException("malformed define");
        }
    }

    /// <summary>
    /// The value is evaluated before the binding is checked, so its side effects happen even when
    /// the name turns out to be unbound.
    /// </summary>
    private static Value EvalSet(Value args, Env env)
    {
        if (Nth(args, 0) is not Symbol name)
        {
            throw new SchemeException("set! requires a variable");
        }
        if (!env.SetExisting(name.Name, Eval(Nth(args, 1), env)))
        {
            throw new SchemeException("set!: unbound variable: " + Hygiene.Base(name.Name));
        }
        return Unspecified.Instance;
    }

    // -- closures and application ----------------------------------------------

    private static Closure MakeClosure(Value args, Env env)
    {
        // args is (formals body ...). The closure captures env as its defining environment.
        var (ps, rest) = ParseFormals(Nth(args, 0));
        return new Closure(ps, rest, SExpr.Cdr(args), env);
    }

    /// <summary>
    /// (a b . c) gives params [a, b] with rest "c". A bare symbol x gives no params with rest "x",
    /// and a proper list gives no rest.
    /// </summary>
    private static (string[], string?) ParseFormals(Value formals)
    {
        var ps = new List<string>();
        Value r = formals;
        while (r is Pair p)
        {
            ps.Add(((Symbol)p.Car).Name);
            r = p.Cdr;
        }

        string? rest = r switch
        {
            Nil => null,
            Symbol s => s.Name,
            _ => throw new SchemeException("malformed lambda formals"),
        };

        return (ps.ToArray(), rest);
    }

    /// <summary>
    /// Procedures with no rest parameter and at most Env.PromoteAt params get a frame built
    /// straight from the arrays, after an exact count check. All others bind one name at a time.
    /// </summary>
    private static Env BindParams(Closure c, Value[] args)
    {
        string[] ps = c.Params;
        if (c.Rest is null && ps.Length <= Env.PromoteAt)
        {
            if (args.Length != ps.Length)
            {
                throw new SchemeException($"expected {ps.Length} args, got {args.Length}");
            }
            return new Env(c.Env, ps, args);
        }

        Env frame = new Env(c.Env);
        if (c.Rest is null && args.Length != ps.Length)
        {
            throw new SchemeException($"expected {ps.Length} args, got {args.Length}");
        }
        if (c.Rest is not null && args.Length < ps.Length)
        {
            throw new SchemeException($"expected at least {ps.Length} args, got {args.Length}");
        }

        for (int i = 0; i < ps.Length; i++)
        {
            frame.Define(ps[i], args[i]);
        }

        if (c.Rest is not null)
        {
            // The rest parameter receives a list of the arguments after the fixed ones. Params [a]
            // with args 1 2 3 bind the rest to (2 3).
            frame.Define(c.Rest, SExpr.FromArray(args[ps.Length..], null));
        }

        return frame;
    }

    // -- binding forms -----------------------------------------------------------------

    private static Step EvalLet(Value args, Env env)
    {
        // For (let lp ((i 0)) body ...), the closure has params [i] and body cddr of args. Its
        // frame binds only lp, so the inits, evaluated in env, cannot see lp, while the body can
        // call it.
        if (args is Pair { Car: Symbol name })
        {
            // named let
            Value bindings = Nth(args, 1);

            int n = 0;
            for (Value r = bindings; r is Pair rp; r = rp.Cdr)
            {
                n++;
            }

            string[] ps = new string[n];
            Value[] vs = new Value[n];
            int i = 0;
            for (Value r = bindings; r is Pair rp; r = rp.Cdr)
            {
                ps[i] = BindingName(rp.Car);
                vs[i] = Eval(BindingInit(rp.Car), env);
                i++;
            }

            Env loopEnv = new Env(env);
            var loop = new Closure(ps, null, SExpr.Cdr(SExpr.Cdr(args)), loopEnv);
            loopEnv.Define(name.Name, loop);
            (Value body, Env frame) = EnterClosure(loop, vs);
            // The first pass through the loop is entered as a tail step, and later calls to lp
            // inside the body are ordinary closure calls.
            return Goto(body, frame);
        }

        // Inits are evaluated in env, not bodyEnv, so no init sees another binding of the same
        // let.
        Env bodyEnv = new Env(env);
        foreach (Value b in SExpr.Iterate(Nth(args, 0)))
        {
            bodyEnv.Define(BindingName(b), Eval(BindingInit(b), env));
        }

        return Goto(Sequence(SExpr.Cdr(args), bodyEnv), bodyEnv);
    }

    private static Step EvalLetStar(Value args, Env env)
    {
        Env frame = new Env(env);
        foreach (Value b in SExpr.Iterate(Nth(args, 0)))
        {
            // Each binding gets a frame of its own inside the ones before it, so its init sees them
            // and a closure made earlier keeps its variable when a later binding reuses the name.
            frame = new Env(frame, [BindingName(b)], [Eval(BindingInit(b), frame)]);
        }

        return Goto(Sequence(SExpr.Cdr(args), frame), frame);
    }

    /// <summary>
    /// Every name is bound to Unspecified first, so a lambda in any init captures this frame and
    /// can refer to every binding. An init that reads a later name's value before that name's init
    /// has run gets Unspecified.
    /// </summary>
    private static Step EvalLetRec(Value args, Env env)
    {
        Env frame = new Env(env);
        Value[] bs = SExpr.ToArray(Nth(args, 0));
        foreach (Value b in bs)
        {
            frame.Define(BindingName(b), Unspecified.Instance);
        }
        foreach (Value b in bs)
        {
            frame.SetExisting(BindingName(b), Eval(BindingInit(b), frame));
        }

        return Goto(Sequence(SExpr.Cdr(args), frame), frame);
    }

    // -- do ---------------------------------------------------------------------------

    private static Step EvalDo(Value args, Env env)
    {
        // Each spec is (var init [step]). A null entry in spec means the variable has no step and
        // keeps its value.
        Value[] bindingSpec = SExpr.ToArray(Nth(args, 0));
        var names = new string[bindingSpec.Length];
        var spec = new Value[bindingSpec.Length];
        Env loopEnv = new Env(env);
        for (int i = 0; i < bindingSpec.Length; i++)
        {
            names[i] = BindingName(bindingSpec[i]);
            loopEnv.Define(names[i], Eval(BindingInit(bindingSpec[i]), env));
            spec[i] = HasNth(bindingSpec[i], 2) ? Nth(bindingSpec[i], 2) : null!;
        }

        Value exit = Nth(args, 1);
        Value test = Nth(exit, 0);
        Value result = SExpr.Cdr(exit);
        Value body = SExpr.Cdr(SExpr.Cdr(args));

        // The body runs only for its effects, through nested Eval calls, and is not a tail
        // position.
        while (!SExpr.Truthy(Eval(test, loopEnv)))
        {
            foreach (Value e in SExpr.Iterate(body))
            {
                Eval(e, loopEnv);
            }

            // All steps are evaluated in the old frame before any goes into the new one, so they
            // see the previous values at the same moment. Each pass gets a fresh frame, so
            // closures made in the body keep their own pass's variables.
            var next = new Env(env);
            for (int i = 0; i < names.Length; i++)
            {
                next.Define(names[i], spec[i] is null ? loopEnv.Lookup(names[i]) : Eval(spec[i], loopEnv));
            }
            loopEnv = next;
        }

        // For (do ((i 0 (+ i 1))) ((= i 3) i)), i takes the values 0, 1, 2 and 3, the test
        // succeeds at 3, and i is returned as a tail step.
        return result is Nil ? Done(Unspecified.Instance) : Goto(Sequence(result, loopEnv), loopEnv);
    }

    // -- syntactic forms -----------------------------------------------------

    private static Step EvalLetSyntax(Value args, Env env)
    {
        // the form is installed like a define-syntax, but scoped to the body:
        // the extra frame is what makes it local
        Env frame = new Env(env);
        foreach (Value b in SExpr.Iterate(Nth(args, 0)))
        {
            // The init is passed to FromSyntaxRules unevaluated.
            frame.Define(BindingName(b), Macros.FromSyntaxRules(BindingInit(b)));
        }
        return Goto(Sequence(SExpr.Cdr(args), frame), frame);
    }

    private static Value EvalDefineSyntax(Value args, Env env)
    {
        // The keyword is bound in the current frame, so the macro is visible to every later form
        // evaluated in env.
        string name = ((Symbol)Nth(args, 0)).Name;
        env.Define(name, Macros.FromSyntaxRules(Nth(args, 1)));
        return Unspecified.Instance;
    }

    // defmacro: a procedure on unevaluated syntax, inserted raw and re-evaluated
    // (so it is unhygienic by nature — prefer define-syntax where it applies)
    private static Value EvalDefineMacro(Value args, Env env)
    {
        // The expected shape is (define-macro (name . formals) body ...).
        if (Nth(args, 0) is not Pair { Car: Symbol name } head)
        {
            throw new SchemeException("malformed define-macro");
        }

        // args = ((name . formals) . body); formals and body make the transformer's lambda
        var transformer = MakeClosure(new Pair(head.Cdr, SExpr.Cdr(args)), env);
        // The ProcMacro wrapper is what makes Eval pass the operands unevaluated to the
        // transformer and evaluate its result.
        env.Define(name.Name, new ProcMacro(transformer));
        return Unspecified.Instance;
    }

    // -- quasiquote -------------------------------------------------------

    private static Value Quasi(Value template, Env env, int depth)
    {
        // depth counts quasiquote nesting. Only unquotes at depth 1 are evaluated, and deeper ones
        // are rebuilt with the depth lowered by one.
        switch (template)
        {
            case Pair { Car: var head, Cdr: var body } when Hygiene.NameIs(head, "unquote"):
                return depth == 1 ? Eval(Nth(body, 0), env) : new Pair(new Symbol("unquote"), Quasi(body, env, depth - 1));

            case Pair { Car: var head, Cdr: var body } when Hygiene.NameIs(head, "quasiquote"):
                return new Pair(new Symbol("quasiquote"), Quasi(body, env, depth + 1));

            // Splicing applies only when (unquote-splicing e) sits in the car of a pair at depth
            // 1. `(1 ,@(list 2 3) 4) becomes (1 2 3 4).
            case Pair { Car: Pair inner } p when depth == 1 && Hygiene.NameIs(inner.Car, "unquote-splicing"):
                return Append(Eval(Nth(inner.Cdr, 0), env), Quasi(p.Cdr, env, depth));

            case Pair p:
                return new Pair(Quasi(p.Car, env, depth), Quasi(p.Cdr, env, depth));

            case Vector v:
                // The vector is converted to a list and back, so unquote and splicing work inside
                // vector templates.
                return new Vector(SExpr.ToArray(Quasi(SExpr.FromArray(v.Items, null), env, depth)));

            // a symbol in template output loses its macro renaming, as under quote
            case Symbol s:
                return new Symbol(Hygiene.Base(s.Name));

            default:
                // Other values, such as numbers and strings, go into the output unchanged.
                return template;
        }
    }

    /// <summary>
    /// Rebuilds the elements of the spliced value in front of tail.
    /// </summary>
    private static Value Append(Value list, Value tail)
        => SExpr.FromArray(SExpr.ToArray(list), tail);

    // -- misc -------------------------------------------------------------

    private static Value Nth(Value list, int n)
    {
        // The index is zero-based. For example, Nth((if c), 1) raises "too few elements" because
        // the list ends before the second element.
        Value rest = list;
        for (int i = 0; i < n; i++)
        {
            if (rest is not Pair p)
            {
                throw new SchemeException("malformed form: too few elements");
            }
            rest = p.Cdr;
        }

        return rest is Pair head ? head.Car : throw new SchemeException("malformed form: too few elements");
    }
}
