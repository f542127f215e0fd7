/*
 * Builds the root Scheme environment. Host-implemented primitives are registered as Primitive
 * values through small local helpers, and then a Scheme-source prelude is run in the same
 * environment to define the c[ad]r compositions, list-tail, promises and call-with-*-file on top
 * of them. Every closure captures one IoContext per environment. It holds the current output and
 * input redirection and the IoCapabilities that gate each file open. The with-output-to-file and
 * with-input-from-file primitives swap its fields and restore them in finally blocks. Static
 * helpers below coerce arguments (As, N, Idx, Ch) and implement equality, folds, a stable merge
 * sort and the simplest-rational search used by rationalize.
 */
using System.Numerics;

namespace NScheme;

/// <summary>The standard prelude plus all primitive operations.</summary>
public static class Builtins
{
    /// <summary>
    /// Current output: console by default, a file port while
    /// with-output-to-file is running. <see cref="Caps"/>
    /// confines everything a script can touch: file I/O goes through the
    /// sandbox and nothing is opened when it is denied.
    /// </summary>
    private sealed class IoContext(IoCapabilities caps)
    {
        /// <summary>
        /// Shared with every primitive built by the same Global call; scheme-report-environment
        /// passes these same capabilities on to its fresh environment.
        /// </summary>
        public readonly IoCapabilities Caps = caps;

        /// <summary>Null while output goes to the console.</summary>
        public TextWriter CurrentOutput;

        /// <summary>Non-null inside with-input-from-file.</summary>
        public InputPort CurrentInput;

        /// <summary>The innermost file sink when one is open, else the console.</summary>
        public TextWriter CurrentOut => CurrentOutput ?? Caps.Console ?? Console.Out;

        /// <summary>
        /// A null OpenOutput delegate means output is denied, so the exception is raised before any
        /// file is touched.
        /// </summary>
        public TextWriter OpenOutput(string name)
        {
            var open = Caps.OpenOutput
                ?? throw new SchemeException("file output is not permitted");
            return open(name);
        }

        /// <summary>
        /// Same gate for input: a null OpenInput delegate raises before any reader exists.
        /// </summary>
        public TextReader OpenInput(string name)
        {
            var open = Caps.OpenInput
                ?? throw new SchemeException("file input is not permitted");
            return open(name);
        }

        /// <summary>Reads a whole file through the sandbox, closing it.</summary>
        public string ReadAll(string name)
        {
            // The using declaration disposes the reader even when ReadToEnd throws, so callers get
            // a string and never hold an open reader.
            using var reader = OpenInput(name);
            return reader.ReadToEnd();
        }

        /// <summary>
        /// True for a writer the runtime opened (so it must close it),
        /// false for the console, which the host owns.
        /// </summary>
        public bool OwnsWriter(TextWriter w) => w != Console.Out && w != Caps.Console;
    }

    /// <summary>
    /// Scheme source run by LoadPrelude after every primitive is defined, since these definitions
    /// call car, cdr, zero?, - and the port primitives. In call-with-*-file the result of proc is
    /// bound before the port is closed so that the value can be returned afterwards.
    /// </summary>
    private const string Prelude = """
        (define (caar x) (car (car x)))   (define (cadr x) (car (cdr x)))
        (define (cdar x) (cdr (car x)))   (define (cddr x) (cdr (cdr x)))
        (define (caaar x) (car (caar x))) (define (caadr x) (car (cadr x)))
        (define (cadar x) (car (cdar x))) (define (caddr x) (car (cddr x)))
        (define (cdaar x) (cdr (caar x))) (define (cdadr x) (cdr (cadr x)))
        (define (cddar x) (cdr (cdar x))) (define (cdddr x) (cdr (cddr x)))
        (define (cadddr x) (car (cdddr x)))
        (define (cddddr x) (cdr (cdddr x)))

        (define (list-tail l k) (if (zero? k) l (list-tail (cdr l) (- k 1))))

        (define (make-promise thunk)
          (let ((ready #f) (value #f))
            (lambda ()
              (if ready
                  value
                  (let ((v (thunk)))
                    ;; If forcing the thunk forced this same promise (re-entrant
                    ;; force), keep that already-memoised value per R5RS 6.4.
                    (if ready value (begin (set! value v) (set! ready #t) value)))))))
        (define (force p) (p))
        (define-syntax delay (syntax-rules () ((_ expr) (make-promise (lambda () expr)))))

        (define (call-with-input-file name proc)
          (let* ((port (open-input-file name)) (result (proc port)))
            (close-input-port port) result))
        (define (call-with-output-file name proc)
          (let* ((port (open-output-file name)) (result (proc port)))
            (close-output-port port) result))
        """;

    /// <summary>
    /// Builds the initial global environment with full file-system access.
    /// </summary>
    public static Env Global() => Global(IoCapabilities.FullTrust);

    /// <summary>
    /// Builds the initial global environment with every file-system
    /// operation routed through <paramref name="capabilities"/>.
    /// </summary>
    public static Env Global(IoCapabilities capabilities)
    {
        // The root environment has no parent; every primitive and every prelude definition lands
        // here.
        var env = new Env(null);
        // One context per Global call, captured by the closures below, so redirections in one
        // global environment never affect another.
        IoContext io = new(capabilities);
        // Define passes min into the Primitive next to the name; callers give it the required
        // argument count, and DefN passes 0 for fully variadic primitives.
        void Define(string name, int min, Func<Value[], Value> fn) =>
            env.Define(name, new Primitive(name, fn, min));
        void DefN(string name, Func<Value[], Value> fn) =>
            env.Define(name, new Primitive(name, fn, 0));
        // Converts the argument to double and wraps the result as RealNumber, so these results are
        // always inexact: (exp 0) gives the real 1 even for an exact 0.
        void DefP(string name, Func<double, double> f) =>
            Define(name, 1, a => new RealNumber(f(D(a[0]))));
        void DefChar(string name, Func<char, char, bool> op) =>
            Define(name, 2, a => Bool(op(Ch(a[0]), Ch(a[1]))));
        // Both characters are lowercased with invariant culture before the comparison, so #\A and
        // #\a compare equal.
        void DefCharCi(string name, Func<char, char, bool> op) =>
            Define(name, 2, a => Bool(op(CiCh(a[0]), CiCh(a[1]))));
        // Ordinal comparison works on UTF-16 code units, so "B" sorts before "a" (66 < 97); only
        // the sign of the result is tested.
        void DefStrCmp(string name, Func<int, bool> ok) =>
            Define(name, 2, a => Bool(ok(string.CompareOrdinal(As<Str>(a[0]).Val, As<Str>(a[1]).Val))));
        // Case-insensitive string comparison uses StringComparison.OrdinalIgnoreCase, which is not
        // culture-sensitive.
        void DefStrCiCmp(string name, Func<int, bool> ok) =>
            Define(name, 2, a => Bool(ok(CiCompare(a))));

        // ---- numeric tower ----
        DefN("+", a => Fold(a, Num.Zero, Num.Add));
        // Fold checks each argument with N, left to right, so a non-number raises at its position.
        DefN("*", a => Fold(a, Num.One, Num.Mul));
        // With one argument the unary form is used, so (- 5) is -5 and (/ 4) is 1/4 via
        // Num.Div(One, 4). With more arguments the fold is left to right: (- 10 3 2) is 5.
        Define("-", 1, a => Reduce(a, Num.Neg, Num.Sub));
        Define("/", 1, a => Reduce(a, x => Num.Div(Num.One, x), Num.Div));
        Define("abs", 1, a => Num.Abs(N(a[0])));
        // direction -1 picks the smaller value and 1 the larger; see MinMax for ties and inexact
        // contagion.
        Define("min", 1, a => MinMax(a, -1));
        Define("max", 1, a => MinMax(a, 1));
        // Absolute values are folded from zero, and gcd(0, x) is x, so (gcd) is 0 and (gcd -4 6)
        // is 2.
        DefN("gcd", a =>
            Num.FromInt(a.Select(v => BigInteger.Abs(Num.ToBigInteger(N(v))))
                .Aggregate(BigInteger.Zero, BigInteger.GreatestCommonDivisor)));
        // Seeded with one; any zero operand makes the result zero. Dividing by the gcd before
        // multiplying keeps the intermediates small: (lcm 4 6) goes 1→4, then 4/2*6 = 12.
        DefN("lcm", a =>
            Num.FromInt(a.Select(v => BigInteger.Abs(Num.ToBigInteger(N(v))))
                .Aggregate(BigInteger.One,
                    (x, y) => x.IsZero || y.IsZero ? BigInteger.Zero
                        : x / BigInteger.GreatestCommonDivisor(x, y) * y)));

        // BigInteger division truncates toward zero and the remainder takes the dividend's sign:
        // (quotient -7 2) is -3 and (remainder -7 2) is -1.
        Define("quotient", 2, a => IntOp(a, (x, y) => x / y));
        Define("remainder", 2, a => IntOp(a, (x, y) => x % y));
        // R5RS modulo: the result takes the sign of the divisor.
        Define("modulo", 2, a => IntOp(a, (x, y) =>
        {
            // (modulo -7 2): r = -1, whose sign differs from 2, so the result is -1+2 = 1. (modulo
            // 7 -2): r = 1, so the result is 1+(-2) = -1.
            var r = x % y;
            return r.IsZero || r.Sign == y.Sign ? r : r + y;
        }));
        Define("expt", 2, a => Num.Expt(N(a[0]), N(a[1])));
        Define("sqrt", 1, a => Num.Sqrt(N(a[0])));
        Define("square", 1, a => Num.Mul(N(a[0]), N(a[0])));
        Define("floor", 1, a => Num.Floor(N(a[0])));
        Define("ceiling", 1, a => Num.Ceiling(N(a[0])));
        Define("truncate", 1, a => Num.Truncate(N(a[0])));
        Define("round", 1, a => Num.Round(N(a[0])));
        Define("numerator", 1, a => Num.Numerator(N(a[0])));
        Define("denominator", 1, a => Num.Denominator(N(a[0])));

        // Each of these goes through DefP, taking one argument as a double and returning an
        // inexact result.
        DefP("exp", Math.Exp); DefP("sin", Math.Sin); DefP("cos", Math.Cos);
        DefP("tan", Math.Tan); DefP("asin", Math.Asin); DefP("acos", Math.Acos);
        // Two arguments use the change of base ln x / ln b, so (log 8 2) gives about 3.0; one
        // argument gives the natural log.
        Define("log", 1, a => new RealNumber(a.Length > 1
            ? Math.Log(D(a[0])) / Math.Log(D(a[1]))
            : Math.Log(D(a[0]))));
        // Two arguments call Math.Atan2 with the first as y and the second as x, which picks the
        // right quadrant; one argument is plain arctangent.
        Define("atan", 1, a => new RealNumber(a.Length > 1
            ? Math.Atan2(D(a[0]), D(a[1]))
            : Math.Atan(D(a[0]))));

        // Chain compares neighbours pairwise, so zero or one argument yields #t.
        DefN("=", a => Chain(a, Num.NumEq));
        DefN("<", a => Chain(a, (x, y) => Num.Compare(x, y) < 0));
        DefN(">", a => Chain(a, (x, y) => Num.Compare(x, y) > 0));
        DefN("<=", a => Chain(a, (x, y) => Num.Compare(x, y) <= 0));
        DefN(">=", a => Chain(a, (x, y) => Num.Compare(x, y) >= 0));
        Define("zero?", 1, a => Bool(Num.IsZero(N(a[0]))));
        Define("positive?", 1, a => Bool(Num.Sign(N(a[0])) > 0));
        Define("negative?", 1, a => Bool(Num.Sign(N(a[0])) < 0));
        // even? and odd? go through Num.ToBigInteger, so the parity test runs on the integer
        // produced by that conversion.
        Define("even?", 1, a => Bool(Num.ToBigInteger(N(a[0])).IsEven));
        Define("odd?", 1, a => Bool(!Num.ToBigInteger(N(a[0])).IsEven));
        Define("exact?", 1, a => Bool(Num.IsExact(N(a[0]))));
        Define("inexact?", 1, a => Bool(!Num.IsExact(N(a[0]))));
        Define("exact->inexact", 1, a => Num.ToInexact(N(a[0])));
        Define("inexact->exact", 1, a => Num.ToExact(N(a[0])));
        Define("inexact", 1, a => Num.ToInexact(N(a[0])));
        Define("exact", 1, a => Num.ToExact(N(a[0])));

        // Without a radix Num.Format is used; with one, Idx converts the radix and
        // Num.ToStringRadix renders it.
        Define("number->string", 1, a => new Str(a.Length > 1
            ? Num.ToStringRadix(N(a[0]), Idx(a[1]))
            : Num.Format(N(a[0]))));
        // A radix of 2, 8 or 16 selects the #b/#o/#x prefix; any other parses as written.
        Define("string->number", 1, a =>
        {
            var text = As<Str>(a[0]).Val;
            // Example: (string->number "ff" 16) parses "#xff". A parse failure yields #f instead
            // of raising.
            if (a.Length > 1)
                text = Idx(a[1]) switch
                {
                    2 => "#b",
                    8 => "#o",
                    16 => "#x",
                    _ => "",
                } + text;
            return Num.TryParse(text, out var n) ? n : Bool(false);
        });

        // ---- symbols and strings ----
        Define("symbol->string", 1, a => new Str(As<Symbol>(a[0]).Name));
        // Each call makes a new Symbol object; Eqv compares symbols by Name, so two such symbols
        // with the same text are still eqv.
        Define("string->symbol", 1, a => new Symbol(As<Str>(a[0]).Val));
        // The length is counted in UTF-16 code units of Val.
        Define("string-length", 1, a => Num.FromInt(As<Str>(a[0]).Val.Length));
        DefStrCmp("string=?", c => c == 0);
        DefStrCmp("string<?", c => c < 0);
        DefStrCmp("string>?", c => c > 0);
        DefStrCmp("string<=?", c => c <= 0);
        DefStrCmp("string>=?", c => c >= 0);
        DefN("string-append",
            a => new Str(string.Concat(a.Select(x => As<Str>(x).Val))));
        // The third argument is an exclusive end index, so the count passed to Substring is to -
        // from: (substring "hello" 1 3) is "el".
        Define("substring", 3, a =>
        {
            var s = As<Str>(a[0]).Val;
            var from = Idx(a[1]);
            var to = Idx(a[2]);
            return new Str(s.Substring(from, to - from));
        });
        Define("string->list", 1, a =>
        {
            var items = new List<Value>();
            // Every UTF-16 code unit becomes one Character, in string order.
            items.AddRange(As<Str>(a[0]).Val.Select(c => new Character(c)));
            return SExpr.FromArray(items);
        });
        // Each list element must be a Character; Ch raises a SchemeException naming "char"
        // otherwise.
        Define("list->string", 1, a => new Str(new string(
            SExpr.Iterate(a[0]).Select(Ch).ToArray())));
        DefStrCiCmp("string-ci=?", c => c == 0);
        DefStrCiCmp("string-ci<?", c => c < 0);
        DefStrCiCmp("string-ci>?", c => c > 0);
        DefStrCiCmp("string-ci<=?", c => c <= 0);
        DefStrCiCmp("string-ci>=?", c => c >= 0);
        // Variadic: (string) gives an empty string and each argument must be a character.
        DefN("string", a => new Str(new string(a.Select(Ch).ToArray())));
        // The count is the first argument and the optional fill is the second; without a fill the
        // string is filled with spaces.
        Define("make-string", 1, a => new Str(new string(
            a.Length > 1 ? Ch(a[1]) : ' ', Idx(a[0]))));
        // Indexes the Str's Chars array, which string-set! and string-fill! also write through.
        Define("string-ref", 2, a => new Character(As<Str>(a[0]).Chars[Idx(a[1])]));
        Define("string-set!", 3, a =>
        {
            As<Str>(a[0]).Chars[Idx(a[1])] = Ch(a[2]);
            return Unspecified.Instance;
        });
        Define("string-fill!", 2, a =>
        {
            Array.Fill(As<Str>(a[0]).Chars, Ch(a[1]));
            return Unspecified.Instance;
        });
        // Builds a new Str from the source's Val text.
        Define("string-copy", 1, a => new Str(As<Str>(a[0]).Val));

        // ---- characters ----
        Define("char->integer", 1, a => Num.FromInt(Ch(a[0])));
        // Only codes 0 to 0xFFFF fit in one UTF-16 char; negative or larger codes raise a
        // SchemeException instead of being truncated by the cast.
        Define("integer->char", 1, a => Idx(a[0]) is var n and >= 0 and <= 0xFFFF
            ? new Character((char)n) : throw new SchemeException("integer->char: not a character code"));
        // Case mapping uses invariant culture, so results do not depend on the host's locale.
        Define("char-upcase", 1, a => new Character(char.ToUpperInvariant(Ch(a[0]))));
        Define("char-downcase", 1, a => new Character(char.ToLowerInvariant(Ch(a[0]))));
        Define("char-alphabetic?", 1, a => Bool(char.IsLetter(Ch(a[0]))));
        // char.IsDigit accepts any Unicode decimal digit, not only ASCII 0-9.
        Define("char-numeric?", 1, a => Bool(char.IsDigit(Ch(a[0]))));
        Define("char-whitespace?", 1, a => Bool(char.IsWhiteSpace(Ch(a[0]))));
        Define("char-upper-case?", 1, a => Bool(char.IsUpper(Ch(a[0]))));
        Define("char-lower-case?", 1, a => Bool(char.IsLower(Ch(a[0]))));
        DefChar("char=?", (x, y) => x == y);
        DefChar("char<?", (x, y) => x < y);
        DefChar("char>?", (x, y) => x > y);
        DefChar("char<=?", (x, y) => x <= y);
        DefChar("char>=?", (x, y) => x >= y);
        DefCharCi("char-ci=?", (x, y) => x == y);
        DefCharCi("char-ci<?", (x, y) => x < y);
        DefCharCi("char-ci>?", (x, y) => x > y);
        DefCharCi("char-ci<=?", (x, y) => x <= y);
        DefCharCi("char-ci>=?", (x, y) => x >= y);

        // ---- vectors ----
        DefN("vector", a => new Vector((Value[])a.Clone()));
        Define("make-vector", 1, a =>
        {
            // The length comes from Idx. Array.Fill stores the same fill object in every slot, so
            // a mutable fill such as a pair is shared by all elements; the default fill is #f.
            var items = new Value[Idx(a[0])];
            Array.Fill(items, a.Length > 1 ? a[1] : Bool(false));
            return new Vector(items);
        });
        Define("vector-ref", 2, a => As<Vector>(a[0]).Items[Idx(a[1])]);
        Define("vector-set!", 3, a =>
        {
            As<Vector>(a[0]).Items[Idx(a[1])] = a[2];
            return Unspecified.Instance;
        });
        Define("vector-length", 1, a => Num.FromInt(As<Vector>(a[0]).Items.Length));
        // The Items array is copied with ToArray before the list is built from it.
        Define("vector->list", 1, a => SExpr.FromArray(As<Vector>(a[0]).Items.ToArray()));
        Define("list->vector", 1, a => new Vector(SExpr.ToArray(a[0])));
        Define("vector-fill!", 2, a =>
        {
            Array.Fill(As<Vector>(a[0]).Items, a[1]);
            return Unspecified.Instance;
        });

        // ---- pairs and lists ----
        Define("cons", 2, a => new Pair(a[0], a[1]));
        // car and cdr raise their own messages instead of going through As, so the error names the
        // operation.
        Define("car", 1, a => a[0] is Pair p ? p.Car : throw new SchemeException("car: not a pair"));
        Define("cdr", 1, a => a[0] is Pair p ? p.Cdr : throw new SchemeException("cdr: not a pair"));
        DefN("list", a => SExpr.FromArray(a));
        // Counts elements by walking SExpr.Iterate over the argument.
        Define("length", 1, a => Num.FromInt(SExpr.Iterate(a[0]).Count()));
        Define("reverse", 1, a =>
        {
            var items = new List<Value>();
            items.AddRange(SExpr.Iterate(a[0]).Reverse());
            return SExpr.FromArray(items);
        });
        DefN("append", Append);
        // Converts the whole list to an array and then indexes it with Idx.
        Define("list-ref", 2, a => SExpr.ToArray(a[0])[Idx(a[1])]);
        Define("set-car!", 2, a => { As<Pair>(a[0]).Car = a[1]; return Unspecified.Instance; });
        Define("set-cdr!", 2, a => { As<Pair>(a[0]).Cdr = a[1]; return Unspecified.Instance; });
        // Only the Nil value counts as the empty list.
        Define("null?", 1, a => Bool(a[0] is Nil));
        Define("pair?", 1, a => Bool(a[0] is Pair));
        Define("list?", 1, a => Bool(SExpr.IsProperList(a[0])));

        // ---- type predicates ----
        Define("number?", 1, a => Bool(a[0] is Number));
        Define("integer?", 1, a => Bool(a[0] is Number n && Num.IsInteger(n)));
        Define("rational?", 1, a => Bool(a[0] is Number n && Num.IsRational(n)));
        // real? and complex? accept any Number, so every number in this tower counts as real and
        // complex.
        Define("real?", 1, a => Bool(a[0] is Number));
        Define("complex?", 1, a => Bool(a[0] is Number));
        Define("exact-integer?", 1, a => Bool(a[0] is IntegerNumber));
        Define("nan?", 1, a => Bool(a[0] is RealNumber r && double.IsNaN(r.Value)));
        Define("infinite?", 1, a => Bool(a[0] is RealNumber r && double.IsInfinity(r.Value)));
        Define("finite?", 1, a => Bool(a[0] is Number n && Num.IsFinite(n)));
        Define("symbol?", 1, a => Bool(a[0] is Symbol));
        Define("string?", 1, a => Bool(a[0] is Str));
        Define("boolean?", 1, a => Bool(a[0] is Boolean));
        Define("char?", 1, a => Bool(a[0] is Character));
        Define("vector?", 1, a => Bool(a[0] is Vector));
        // The three callable kinds in this runtime are closures, primitives and captured
        // continuations.
        Define("procedure?", 1, a => Bool(a[0] is Closure or Primitive or Continuation));
        Define("eof-object?", 1, a => Bool(a[0] is Eof));
        Define("input-port?", 1, a => Bool(a[0] is InputPort));
        Define("output-port?", 1, a => Bool(a[0] is OutputPort));

        // ---- booleans and equality ----
        Define("not", 1, a => Bool(!SExpr.Truthy(a[0])));
        // eq? and eqv? share Eqv, so numbers, characters and symbols with equal contents are eq?
        // here too.
        Define("eq?", 2, a => Bool(Eqv(a[0], a[1])));
        Define("eqv?", 2, a => Bool(Eqv(a[0], a[1])));
        Define("equal?", 2, a => Bool(Equal(a[0], a[1])));

        // ---- i/o ----
        Define("display", 1, a =>
        {
            // display uses Printer.Display and write uses Printer.Print. An optional second
            // argument chooses the port; see OutputWriter.
            OutputWriter(a, 1).Write(Printer.Display(a[0]));
            return Unspecified.Instance;
        });
        Define("write", 1, a =>
        {
            OutputWriter(a, 1).Write(Printer.Print(a[0]));
            return Unspecified.Instance;
        });
        Define("write-char", 1, a =>
        {
            OutputWriter(a, 1).Write(Ch(a[0]));
            return Unspecified.Instance;
        });
        // newline has no datum argument, so its optional port is at index 0.
        DefN("newline", a => { OutputWriter(a, 0).Write('\n'); return Unspecified.Instance; });
        // Every call wraps the current sink in a new OutputPort named "stdout", even while output
        // is redirected to a file.
        DefN("current-output-port", _ => new OutputPort("stdout", io.CurrentOut));

        // ---- control and higher-order functions ----
        Define("apply", 2, a =>
        {
            var proc = a[0];
            // Middle arguments are kept and the last one is spread: (apply + 1 2 '(3 4)) calls +
            // with 1 2 3 4.
            var spread = a[1..^1].Concat(SExpr.ToArray(a[^1])).ToArray();
            return Interpreter.Apply(proc, spread);
        });

        Define("map", 2, a =>
        {
            var lists = a[1..].Select(SExpr.ToArray).ToArray();
            // Iteration stops at the shortest list: (map + '(1 2 3) '(10 20)) gives (11 22). Calls
            // run left to right, by index.
            var n = lists.Min(l => l.Length);
            var result = new Value[n];
            for (var i = 0; i < n; i++)
                result[i] = Interpreter.Apply(a[0], lists.Select(l => l[i]).ToArray());
            return SExpr.FromArray(result);
        });

        Define("filter", 2, a =>
        {
            var items = new List<Value>();
            // Only elements for which the predicate's result is truthy are kept, in their original
            // order.
            items.AddRange(SExpr.Iterate(a[1])
                .Where(x => SExpr.Truthy(Interpreter.Apply(a[0], [x]))));
            return SExpr.FromArray(items);
        });

        Define("for-each", 2, a =>
        {
            var lists = a[1..].Select(SExpr.ToArray).ToArray();
            // Same shortest-list rule as map; the guard keeps Min from running on an empty
            // sequence.
            var n = lists.Length == 0 ? 0 : lists.Min(l => l.Length);
            for (var i = 0; i < n; i++)
                Interpreter.Apply(a[0], lists.Select(l => l[i]).ToArray());
            return Unspecified.Instance;
        });

        // foldl and fold-left iterate left->right; foldr and fold-right the other way.
        Define("foldl", 2, a => FoldLeft(a, false));
        Define("fold-left", 2, a => FoldLeft(a, true));
        // (foldr cons '() '(1 2 3)) rebuilds (1 2 3) because the last element is combined first.
        Define("foldr", 2, a => FoldRight(a));
        Define("fold-right", 2, a => FoldRight(a));

        // member/assoc accept a custom comparator after the mandatory arguments.
        Define("memq", 2, a => Member(a[0], a[1], Eqv));
        Define("memv", 2, a => Member(a[0], a[1], Eqv));
        Define("member", 2, a => Member(a[0], a[1], Comparator(a, 2, Equal)));
        Define("assq", 2, a => Assoc(a[0], a[1], Eqv));
        Define("assv", 2, a => Assoc(a[0], a[1], Eqv));
        Define("assoc", 2, a => Assoc(a[0], a[1], Comparator(a, 2, Equal)));

        // The list comes first and the predicate second. The predicate is a strict "less than",
        // and the sort is stable.
        Define("sort", 2, a => SExpr.FromArray(MergeSort(SExpr.ToArray(a[0]), Pred2(a[1]))));

        // A single value is returned bare; zero or several are wrapped in MultipleValues.
        DefN("values", a => a.Length == 1 ? a[0] : new MultipleValues(a));
        Define("call-with-values", 2, a =>
        {
            // The producer is called with no arguments. Its values are cloned so the consumer gets
            // its own array, and a bare result becomes a one-element argument list.
            var produced = Interpreter.Apply(a[0], []);
            return Interpreter.Apply(a[1],
                produced is MultipleValues mv ? (Value[])mv.Values.Clone() : [produced]);
        });

        // The simplest rational inside the requested error bound.
        Define("rationalize", 2, a =>
        {
            // Example: (rationalize 3/10 1/10) searches [1/5, 2/5] and finds 1/3. The search runs
            // on exact values; if either input was inexact, the result is converted back to
            // inexact.
            var x = N(a[0]);
            var tol = N(a[1]);
            var exact = Num.IsExact(x) && Num.IsExact(tol);
            var xe = Num.ToExact(x);
            var tolAbs = Num.ToExact(Num.Abs(tol));
            Number result = Simplest(Num.Sub(xe, tolAbs), Num.Add(xe, tolAbs));
            return exact ? result : Num.ToInexact(result);
        });

        Define("eval", 1, a =>
        {
            // A second argument that is not an EnvironmentValue is ignored, and evaluation then
            // runs in this global environment.
            var target = a.Length > 1 && a[1] is EnvironmentValue ev ? ev.Env : env;
            return Interpreter.Eval(a[0], target);
        });
        DefN("interaction-environment", _ => new EnvironmentValue(env));
        // Builds a whole new global environment with the same capabilities, re-running the
        // prelude. It gets its own IoContext, so redirections do not cross over.
        DefN("scheme-report-environment", _ => new EnvironmentValue(Global(io.Caps)));

        // A fresh empty environment.
        DefN("null-environment", _ => new EnvironmentValue(new Env(null)));

        // ---- misc ----
        DefN("current-input-port", _ => io.CurrentInput ?? new InputPort("stdin"));
        // A fresh eof-object is not built; the shared Eof.Instance singleton is returned.
        DefN("eof-object", _ => Eof.Instance);
        // Always answers #t.
        DefN("char-ready?", _ => Bool(true));

        Define("with-output-to-file", 2, a =>
        {
            // The sink is opened through the sandbox before the swap, so a denied or failing open
            // leaves the current output unchanged.
            var sink = io.OpenOutput(As<Str>(a[0]).Val);
            var previous = io.CurrentOutput;
            io.CurrentOutput = sink;
            try
            {
                return Interpreter.Apply(a[1], []);
            }
            finally
            {
                // The finally block restores the previous sink before closing this one, so nested
                // redirections unwind in order even when the thunk raises.
                io.CurrentOutput = previous;
                sink.Flush();
                sink.Dispose();
            }
        });

        Define("with-input-from-file", 2, a =>
        {
            var name = As<Str>(a[0]).Val;
            // The whole file is read into memory and the reader closed before the thunk runs; the
            // port then reads only from the Content string.
            var contents = io.ReadAll(name);
            var source = new InputPort(name) { Content = contents };
            var previous = io.CurrentInput;
            io.CurrentInput = source;
            try
            {
                return Interpreter.Apply(a[1], []);
            }
            finally
            {
                // Restoring the saved port re-exposes the outer redirection, or null outside any.
                io.CurrentInput = previous;
            }
        });

        Define("open-input-file", 1, a =>
        {
            var name = As<Str>(a[0]).Val;
            // Like with-input-from-file, the contents are read eagerly when the port is opened and
            // held in Content.
            return new InputPort(name) { Content = io.ReadAll(name) };
        });

        Define("open-output-file", 1, a =>
        {
            var name = As<Str>(a[0]).Val;
            // The writer stays open until close-output-port disposes it.
            return new OutputPort(name, io.OpenOutput(name));
        });

        Define("close-input-port", 1, a =>
        {
            As<InputPort>(a[0]);
            return Unspecified.Instance;
        });

        Define("close-output-port", 1, a =>
        {
            // As makes a non-port argument raise a SchemeException naming "output port".
            var port = As<OutputPort>(a[0]);
            // The console writer is shared process state; the host owns it.
            if (io.OwnsWriter(port.Writer))
            {
                port.Writer.Flush();
                port.Writer.Dispose();
            }
            return Unspecified.Instance;
        });

        // Parse tracks how much text each datum consumed so that several can
        // be read back from the same port one at a time.
        DefN("read", a =>
        {
            // Without an argument the current redirected input is used; if none is active,
            // InputPortArg raises.
            var port = InputPortArg(a, 0);
            Value datum;
            int newPos;
            // ReadDatum starts at Pos and reports where the datum ended; storing that position
            // makes the next read continue after it.
            Parse.ReadDatum(port.Content, port.Pos, out datum, out newPos);
            port.Pos = newPos;
            return datum;
        });

        DefN("read-char", a =>
        {
            var port = InputPortArg(a, 0);
            // The post-increment consumes the character; at the end of Content the result is the
            // Eof object instead.
            return port.Pos < port.Content.Length
                ? new Character(port.Content[port.Pos++])
                : Eof.Instance;
        });

        DefN("peek-char", a =>
        {
            var port = InputPortArg(a, 0);
            // Same test as read-char, but Pos is not advanced.
            return port.Pos < port.Content.Length
                ? new Character(port.Content[port.Pos])
                : Eof.Instance;
        });

        Define("load", 1, a =>
        {
            // The file runs in this global environment, not the caller's, so its definitions
            // become globals.
            Interpreter.Run(io.ReadAll(As<Str>(a[0]).Val), env);
            return Unspecified.Instance;
        });

        // Both names are bound to the same host call, Interpreter.CallCC.
        Define("call-with-current-continuation", 1, a => Interpreter.CallCC(a[0]));
        Define("call/cc", 1, a => Interpreter.CallCC(a[0]));

        // The prelude must run after the primitives it calls are defined.
        LoadPrelude(env);
        return env;

        // The port argument is optional. A value at that index that is not an OutputPort is
        // ignored, and output falls back to the current sink.
        TextWriter OutputWriter(Value[] a, int portArg)
        {
            return a.Length > portArg && a[portArg] is OutputPort p
                ? p.Writer : io.CurrentOut;
        }

        // When the argument is present it must be an InputPort, or As raises. When it is absent,
        // only a with-input-from-file redirection supplies a port.
        InputPort InputPortArg(Value[] a, int portArg)
        {
            return a.Length > portArg ? As<InputPort>(a[portArg])
                : io.CurrentInput ?? throw new SchemeException("no current input port");
        }
    }

    /// <summary>
    /// Runs the prelude source as ordinary Scheme code in the given environment.
    /// </summary>
    private static void LoadPrelude(Env env) => Interpreter.Run(Prelude, env);

    /// <summary>
    /// Finds the simplest rational in the interval [lo, hi].
    /// </summary>
    private static Number Simplest(Number lo, Number hi)
    {
        // A wholly negative interval is mirrored: [-2/5, -1/5] gives -(simplest of [1/5, 2/5]) =
        // -1/3. If neither branch applies, lo ≤ 0 ≤ hi, so zero lies in the interval and is
        // simplest.
        if (Num.Sign(hi) < 0)
            return Num.Neg(SimplestPositive(Num.Neg(hi), Num.Neg(lo)));
        if (Num.Sign(lo) > 0)
            return SimplestPositive(lo, hi);
        // The interval straddles zero, and zero is representable.
        return Num.Zero;
    }

    /// <summary>
    /// Requires 0 &lt; lo ≤ hi. An integer lo is its own answer. If lo and hi share an integer
    /// part, the search recurses on the reciprocals of their fractional parts; the bounds swap
    /// because taking reciprocals reverses order. Otherwise floor(hi) &gt; fl, so fl+1 lies in the
    /// interval. For [1/5, 2/5], fl = 0, and the recursion on [5/2, 5] returns 3, giving 0 + 1/3.
    /// </summary>
    private static Number SimplestPositive(Number lo, Number hi)
    {
        var fl = Num.Floor(lo);
        if (Num.NumEq(fl, lo)) return lo;
        if (Num.NumEq(fl, Num.Floor(hi)))
            return Num.Add(fl, Num.Div(Num.One,
                SimplestPositive(Num.Div(Num.One, Num.Sub(hi, fl)),
                                 Num.Div(Num.One, Num.Sub(lo, fl)))));
        return Num.Add(fl, Num.One);
    }

    /// <summary>
    /// Casts to the Scheme type a primitive expects, turning a host
    /// InvalidCastException into an ordinary SchemeException.
    /// </summary>
    /// <remarks>
    /// The message names the Scheme type (e.g. "not a string") with the
    /// offending value's written form.
    /// </remarks>
    private static T As<T>(Value v) where T : Value =>
        v is T t
            ? t
            : throw new SchemeException(
                $"not a {SchemeTypeName(typeof(T))}: {Printer.Print(v)}");

    /// <summary>
    /// Scheme-facing lowercase name for a host value class, with Scheme
    /// spellings where they differ from the .NET identifier.
    /// </summary>
    private static string SchemeTypeName(Type t) => t.Name switch
    {
        "Str" => "string",
        "Character" => "char",
        "InputPort" => "input port",
        "OutputPort" => "output port",
        var name => name.ToLowerInvariant(),
    };

    /// <summary>
    /// Every numeric primitive passes its arguments through here, so a non-number raises "not a
    /// number: ...".
    /// </summary>
    private static Number N(Value v) => As<Number>(v);

    private static Value Bool(bool b) => Boolean.Of(b);
    private static double D(Value v) => Num.ToDouble(N(v));
    /// <summary>
    /// The explicit BigInteger-to-int conversion throws OverflowException for values outside the
    /// int range.
    /// </summary>
    private static int Idx(Value v) => (int)Num.ToBigInteger(N(v));
    private static char Ch(Value v) => As<Character>(v).Char;
    /// <summary>
    /// Invariant lowercasing of each character is what the char-ci comparisons compare.
    /// </summary>
    private static char CiCh(Value v) => char.ToLowerInvariant(As<Character>(v).Char);

    /// <summary>
    /// Only the sign of the result is used by the callers' predicates.
    /// </summary>
    private static int CiCompare(Value[] a) =>
        string.Compare(As<Str>(a[0]).Val, As<Str>(a[1]).Val, StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// Identity-based fallback for procedure and other non-matching
    /// pairings.
    /// </summary>
    public static bool Eqv(Value a, Value b) => (a, b) switch
    {
        (Number x, Number y) => x.Equals(y),
        (Boolean x, Boolean y) => x.Val == y.Val,
        (Character x, Character y) => x.Char == y.Char,
        (Symbol x, Symbol y) => x.Name == y.Name,
        (Nil, Nil) => true,
        _ => ReferenceEquals(a, b),
    };

    /// <summary>
    /// Structural equality as used by <c>equal?</c>: pairs, vectors and
    /// strings compare by contents, everything else by <see cref="Eqv"/>.
    /// </summary>
    public static bool Equal(Value a, Value b) => (a, b) switch
    {
        (Pair x, Pair y) => Equal(x.Car, y.Car) && Equal(x.Cdr, y.Cdr),
        (Vector x, Vector y) =>
            x.Items.Length == y.Items.Length && x.Items.Zip(y.Items, Equal).All(t => t),
        (Str x, Str y) => x.Val == y.Val,
        _ => Eqv(a, b),
    };

    /// <summary>
    /// Applies op left to right starting from the seed, checking each argument with N.
    /// </summary>
    private static Value Fold(Value[] a, Number seed, Func<Number, Number, Number> op)
    {
        var acc = seed;
        foreach (var v in a) acc = op(acc, N(v));
        return acc;
    }

    /// <summary>
    /// The arity guard lets Reduce be used without a minimum argument count; two or more arguments
    /// fold left to right from the first.
    /// </summary>
    private static Value Reduce(Value[] a, Func<Number, Number> unary, Func<Number, Number, Number> binary)
    {
        if (a.Length == 0) throw new SchemeException("operator needs at least one argument");
        if (a.Length == 1) return unary(N(a[0]));
        var acc = N(a[0]);
        for (var i = 1; i < a.Length; i++) acc = binary(acc, N(a[i]));
        return acc;
    }

    /// <summary>
    /// Checking stops at the first failing pair, so later arguments are never type-checked: (&lt; 2
    /// 1 'x) returns #f without an error.
    /// </summary>
    private static Value Chain(Value[] a, Func<Number, Number, bool> cmp)
    {
        for (var i = 0; i + 1 < a.Length; i++)
            if (!cmp(N(a[i]), N(a[i + 1]))) return Bool(false);
        return Bool(true);
    }

    /// <summary>
    /// Wraps a Scheme procedure as a two-argument host predicate.
    /// </summary>
    private static Func<Value, Value, bool> Pred2(Value proc) =>
        (x, y) => SExpr.Truthy(Interpreter.Apply(proc, [x, y]));

    /// <summary>Comparator at <paramref name="idx"/>, else the built-in order.</summary>
    private static Func<Value, Value, bool> Comparator(
        Value[] a, int idx, Func<Value, Value, bool> fallback) =>
        a.Length > idx ? Pred2(a[idx]) : fallback;

    /// <summary>
    /// Returns the first sublist whose car matches <paramref name="x"/>, else #f.
    /// </summary>
    private static Value Member(Value x, Value list, Func<Value, Value, bool> same)
    {
        // Walking stops at the first non-pair, so an improper tail ends the search without error.
        var cur = list;
        while (cur is Pair p)
        {
            if (same(x, p.Car)) return p;
            cur = p.Cdr;
        }
        return Bool(false);
    }

    /// <summary>
    /// Entries that are not pairs are skipped rather than rejected; the comparator gets the key
    /// first and the entry's car second.
    /// </summary>
    private static Value Assoc(Value key, Value alist, Func<Value, Value, bool> same)
    {
        var cur = alist;
        while (cur is Pair p)
        {
            if (p.Car is Pair entry && same(key, entry.Car)) return entry;
            cur = p.Cdr;
        }
        return Bool(false);
    }

    /// <summary>
    /// Implements foldl (accumulatorFirst = false, f takes the elements
    /// first) and fold-left (true, the accumulator first).
    /// </summary>
    private static Value FoldLeft(Value[] a, bool accumulatorFirst)
    {
        // a[1] is the initial value and the lists start at a[2]. With no lists, or with an empty
        // one, the initial value is returned unchanged; longer lists are cut to the shortest.
        var acc = a[1];
        var lists = a[2..].Select(SExpr.ToArray).ToArray();
        var n = lists.Length == 0 ? 0 : lists.Min(l => l.Length);
        for (var i = 0; i < n; i++)
        {
            var args = lists.Select(l => l[i]).ToArray();
            acc = accumulatorFirst
                ? Interpreter.Apply(a[0], [acc, .. args])
                : Interpreter.Apply(a[0], [.. args, acc]);
        }
        return acc;
    }

    /// <summary>
    /// Same argument layout as FoldLeft, but indices run from the last down to 0, and the
    /// accumulator is always the final argument.
    /// </summary>
    private static Value FoldRight(Value[] a)
    {
        var acc = a[1];
        var lists = a[2..].Select(SExpr.ToArray).ToArray();
        var n = lists.Length == 0 ? 0 : lists.Min(l => l.Length);
        for (var i = n - 1; i >= 0; i--)
        {
            var args = lists.Select(l => l[i]).ToArray();
            acc = Interpreter.Apply(a[0], [.. args, acc]);
        }
        return acc;
    }

    /// <summary>
    /// Merge sort is stable, so elements the comparator calls equal keep
    /// their original order.
    /// </summary>
    private static Value[] MergeSort(Value[] xs, Func<Value, Value, bool> less)
    {
        // Arrays of length 0 or 1 are returned as they are; range slices allocate new arrays, so
        // the input is never modified.
        if (xs.Length <= 1) return xs;
        var mid = xs.Length / 2;
        var left = MergeSort(xs[..mid], less);
        var right = MergeSort(xs[mid..], less);
        var merged = new Value[xs.Length];
        int l = 0, r = 0, o = 0;
        // The right element is taken only when it is strictly less than the left, so ties keep the
        // left one first and the sort stays stable.
        while (l < left.Length && r < right.Length)
            merged[o++] = less(right[r], left[l]) ? right[r++] : left[l++];
        while (l < left.Length) merged[o++] = left[l++];
        while (r < right.Length) merged[o++] = right[r++];
        return merged;
    }

    /// <summary>
    /// max/min with R5RS inexactness: a single inexact operand makes the
    /// whole result inexact.
    /// </summary>
    private static Value MinMax(Value[] a, int direction)
    {
        // Ties keep the earlier operand because only a strictly better comparison replaces best.
        // Example: (max 3 2.0) keeps 3, and since 2.0 is inexact the result becomes 3.0.
        var ns = a.Select(N).ToArray();
        var best = ns[0];
        var anyInexact = !Num.IsExact(ns[0]);
        for (var i = 1; i < ns.Length; i++)
        {
            if (!Num.IsExact(ns[i])) anyInexact = true;
            if (Math.Sign(Num.Compare(ns[i], best)) == direction) best = ns[i];
        }
        return anyInexact ? Num.ToInexact(best) : best;
    }

    /// <summary>
    /// Applies an integer operation to two operands; inexact operands give
    /// an inexact result.
    /// </summary>
    private static Value IntOp(Value[] a, Func<BigInteger, BigInteger, BigInteger> op)
    {
        // Both operands are converted to BigInteger before the zero check, so a zero divisor
        // raises a SchemeException before op runs.
        var x = N(a[0]);
        var y = N(a[1]);
        var bx = Num.ToBigInteger(x);
        var by = Num.ToBigInteger(y);
        if (by.IsZero) throw new SchemeException("division by zero");
        var result = op(bx, by);
        // Example: (quotient 7.0 2) computes 3 on BigIntegers and returns the real 3.0 because one
        // operand is inexact.
        return Num.IsExact(x) && Num.IsExact(y)
            ? Num.FromInt(result)
            : new RealNumber((double)result);
    }

    /// <summary>
    /// (append) gives the empty list. Only the arguments before the last are iterated and copied;
    /// the last is passed to SExpr.FromArray as a second argument without being iterated, so it
    /// need not be a list.
    /// </summary>
    private static Value Append(Value[] lists)
    {
        if (lists.Length == 0) return Nil.Instance;
        return SExpr.FromArray(
            [.. lists[..^1].SelectMany(SExpr.Iterate)],
            lists[^1]);
    }
}
