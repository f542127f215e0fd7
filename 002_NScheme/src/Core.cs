// NScheme — core: numeric tower, printer, and S-expression helpers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Text;

namespace NScheme;

// ===========================================================================
// Numeric tower: exact integers (BigInteger), exact rationals, inexact doubles.
// ===========================================================================

public static class Num
{
    // Exact integers in this range are interned.
    private static IntegerNumber[] BuildSmallInts()
    {
        // Index i holds SmallMin + i, so the 262 entries run from -5 at index 0 to 256 at index
        // 261.
        var a = new IntegerNumber[SmallMax - SmallMin + 1];
        for (int i = 0; i < a.Length; i++) a[i] = new IntegerNumber(SmallMin + i);
        return a;
    }

    private const int SmallMin = -5, SmallMax = 256;
    private static readonly IntegerNumber[] SmallInts = BuildSmallInts();
    /// <summary>
    /// Static field initializers run in textual order, so SmallInts is filled before FromInt is
    /// called here; moving these two lines above it would index a null array.
    /// </summary>
    public static readonly Number Zero = FromInt(0);
    public static readonly Number One = FromInt(1);

    /// <summary>
    /// Values from -5 to 256 return a shared instance (7 gives SmallInts[12]), so reference
    /// equality holds only inside that range; any other value gets a fresh IntegerNumber.
    /// </summary>
    public static Number FromInt(BigInteger v)
        => v >= SmallMin && v <= SmallMax ? SmallInts[(int)v - SmallMin] : new IntegerNumber(v);

    /// <summary>
    /// Moves the sign onto the numerator, reduces by the gcd, and collapses to an integer when the
    /// denominator becomes one: (4, -6) gives -2/3, (6, 3) gives the integer 2, and (0, 5) gives
    /// exact 0.
    /// </summary>
    public static Number Rational(BigInteger num, BigInteger den)
    {
        if (den.IsZero) throw new SchemeException("division by zero");
        if (den.Sign < 0) { num = -num; den = -den; }
        var g = BigInteger.GreatestCommonDivisor(BigInteger.Abs(num), den);
        if (!g.IsZero) { num /= g; den /= g; }
        return den.IsOne ? FromInt(num) : new RationalNumber(num, den);
    }

    public static bool IsExact(Number n) => n is IntegerNumber or RationalNumber;
    /// <summary>
    /// Rational returns an IntegerNumber whenever the reduced denominator is one, which is why a
    /// RationalNumber can answer false here without checking.
    /// </summary>
    public static bool IsInteger(Number n) => n switch
    {
        IntegerNumber => true,
        RationalNumber => false,
        RealNumber r => double.IsFinite(r.Value) && Math.Floor(r.Value) == r.Value,
        _ => false,
    };
    /// <summary>
    /// Exact numbers are always rational; an inexact real counts only when finite, so NaN and the
    /// infinities are excluded.
    /// </summary>
    public static bool IsRational(Number n) => n is IntegerNumber or RationalNumber || (n is RealNumber r && IsFinite(r));
    public static bool IsFinite(Number n) => n is not RealNumber r || double.IsFinite(r.Value);

    public static int Sign(Number n) => n switch
    {
        IntegerNumber i => i.Value.Sign,
        RationalNumber q => q.Numerator.Sign,
        RealNumber r => r.Value < 0 ? -1 : r.Value > 0 ? 1 : 0,
        _ => 0,
    };
    public static bool IsZero(Number n) => Sign(n) == 0;

    /// <summary>
    /// Rationals are not converted part by part but through RatioToDouble.
    /// </summary>
    public static double ToDouble(Number n) => n switch
    {
        IntegerNumber i => (double)i.Value,
        RationalNumber q => RatioToDouble(q.Numerator, q.Denominator),
        RealNumber r => r.Value,
        _ => throw new SchemeException("not a number"),
    };

    /// <summary>
    /// Converting the parts first would give infinity over infinity for parts beyond the double
    /// range, so the ratio is divided down to a 63- or 64-bit quotient and scaled back by the same
    /// power of two. A nonzero remainder is kept as the lowest bit, so the ulong conversion rounds
    /// as the exact ratio would.
    /// </summary>
    private static double RatioToDouble(BigInteger num, BigInteger den)
    {
        var abs = BigInteger.Abs(num);
        // The shift aims the quotient at 63 or 64 bits: for 1/3 the bit lengths are 1 and 2, so
        // shift is 64 and q is 2^64/3 = 6148914691236517205 with remainder 1.
        var shift = (int)(den.GetBitLength() - abs.GetBitLength()) + 63;
        // A non-negative shift scales the numerator up, a negative one scales the denominator up
        // instead, so the division stays integral either way.
        var q = BigInteger.DivRem(shift >= 0 ? abs << shift : abs, shift >= 0 ? den : den << -shift, out var r);
        // The quotient has at most 64 bits, so the ulong cast cannot overflow; ScaleB then undoes
        // the shift exactly.
        var d = Math.ScaleB((double)(ulong)(r.IsZero ? q : q | 1), -shift);
        return num.Sign < 0 ? -d : d;
    }

    public static Number ToInexact(Number n) => n is RealNumber ? n : new RealNumber(ToDouble(n));

    public static Number ToExact(Number n) => n switch
    {
        IntegerNumber or RationalNumber => n,
        RealNumber r => DoubleToExact(r.Value),
        _ => throw new SchemeException("not a number"),
    };

    /// <summary>
    /// Integral inexact values such as 4.0 are accepted; rationals and non-integral reals throw.
    /// </summary>
    public static BigInteger ToBigInteger(Number n)
    {
        if (n is IntegerNumber i) return i.Value;
        if (n is RealNumber r && IsInteger(n)) return new BigInteger(r.Value);
        throw new SchemeException("expected an integer: " + Format(n));
    }

    /// <summary>
    /// Reals are rejected, so callers must route inexact operands elsewhere before calling.
    /// </summary>
    private static (BigInteger n, BigInteger d) AsFraction(Number n) => n switch
    {
        IntegerNumber i => (i.Value, BigInteger.One),
        RationalNumber q => (q.Numerator, q.Denominator),
        _ => throw new SchemeException("not an exact number"),
    };

    /// <summary>
    /// Two integers skip fraction arithmetic; otherwise 1/2 + 1/3 becomes Rational(1*3 + 1*2, 6) =
    /// 5/6, and 1/2 + 1/2 reduces to the integer 1.
    /// </summary>
    public static Number Add(Number a, Number b)
        => a is IntegerNumber ai && b is IntegerNumber bi ? FromInt(ai.Value + bi.Value)
        : Binary(a, b, (x, y) => x + y,
            (an, ad, bn, bd) => Rational(an * bd + bn * ad, ad * bd));

    public static Number Sub(Number a, Number b)
        => a is IntegerNumber ai && b is IntegerNumber bi ? FromInt(ai.Value - bi.Value)
        : Binary(a, b, (x, y) => x - y,
            (an, ad, bn, bd) => Rational(an * bd - bn * ad, ad * bd));

    public static Number Mul(Number a, Number b)
        => a is IntegerNumber ai && b is IntegerNumber bi ? FromInt(ai.Value * bi.Value)
        : Binary(a, b, (x, y) => x * y,
            (an, ad, bn, bd) => Rational(an * bn, ad * bd));

    /// <summary>
    /// There is no integer fast path, so exact 6 / 4 goes through Rational and yields 3/2; an exact
    /// zero divisor makes the denominator zero and Rational throws.
    /// </summary>
    public static Number Div(Number a, Number b)
        => Binary(a, b, (x, y) => x / y,
            (an, ad, bn, bd) => Rational(an * bd, ad * bn));

    public static Number Neg(Number a) => Sub(Zero, a);
    public static Number Abs(Number a) => Sign(a) >= 0 ? a : Neg(a);

    /// <summary>
    /// Any inexact operand makes the whole result inexact: 1/2 + 0.25 computes 0.5 + 0.25 = 0.75 as
    /// a double.
    /// </summary>
    private static Number Binary(Number a, Number b, Func<double, double, double> real,
        Func<BigInteger, BigInteger, BigInteger, BigInteger, Number> exact)
    {
        if (a is RealNumber || b is RealNumber) return new RealNumber(real(ToDouble(a), ToDouble(b)));
        var (an, ad) = AsFraction(a);
        var (bn, bd) = AsFraction(b);
        return exact(an, ad, bn, bd);
    }

    /// <summary>
    /// Finite mixed operands are compared exactly by cross-multiplying; denominators are positive,
    /// so the products keep the sign of the difference.
    /// </summary>
    public static int Compare(Number a, Number b)
    {
        if (a is IntegerNumber ai && b is IntegerNumber bi) return ai.Value.CompareTo(bi.Value);
        // Infinities and NaN cannot be made exact, so these fall back to comparing doubles.
        if (!IsFinite(a) || !IsFinite(b)) return ToDouble(a).CompareTo(ToDouble(b));
        var (an, ad) = AsFraction(ToExact(a));
        var (bn, bd) = AsFraction(ToExact(b));
        return (an * bd).CompareTo(bn * ad);
    }
    public static bool NumEq(Number a, Number b) => Compare(a, b) == 0;

    /// <summary>
    /// Rationals round toward negative infinity through FloorDiv: -7/2 gives -4.
    /// </summary>
    public static Number Floor(Number n) => n switch
    {
        IntegerNumber => n,
        RationalNumber q => FromInt(FloorDiv(q.Numerator, q.Denominator)),
        RealNumber r => new RealNumber(Math.Floor(r.Value)),
        _ => n,
    };
    /// <summary>
    /// Exact values use -floor(-n): 7/2 gives -floor(-7/2) = -(-4) = 4.
    /// </summary>
    public static Number Ceiling(Number n) => n is RealNumber r ? new RealNumber(Math.Ceiling(r.Value)) : Neg(Floor(Neg(n)));
    /// <summary>
    /// BigInteger division truncates toward zero, so -7/2 gives -3 here, unlike Floor.
    /// </summary>
    public static Number Truncate(Number n) => n switch
    {
        IntegerNumber => n,
        RationalNumber q => FromInt(q.Numerator / q.Denominator),
        RealNumber r => new RealNumber(Math.Truncate(r.Value)),
        _ => n,
    };
    public static Number Round(Number n) => n switch  // banker's rounding, as R7RS requires
    {
        IntegerNumber => n,
        RationalNumber q => FromInt(RoundDiv(q.Numerator, q.Denominator)),
        RealNumber r => new RealNumber(Math.Round(r.Value, MidpointRounding.ToEven)),
        _ => n,
    };

    /// <summary>
    /// A non-integer exponent always gives an inexact result; an exact base with an integer
    /// exponent stays exact, with negative exponents swapping the parts: (2/3)^-2 gives 9/4.
    /// </summary>
    public static Number Expt(Number b, Number e)
    {
        if (e is not IntegerNumber ei) return new RealNumber(Math.Pow(ToDouble(b), ToDouble(e)));
        if (!IsExact(b)) return new RealNumber(Math.Pow(ToDouble(b), (double)ei.Value));
        var (n, d) = AsFraction(b);
        // The explicit BigInteger-to-int conversion throws OverflowException for exponents outside
        // the int range.
        int k = (int)ei.Value;
        // An exact zero base with a negative exponent puts zero in the denominator, so Rational
        // throws division by zero.
        return k < 0 ? Rational(BigInteger.Pow(d, -k), BigInteger.Pow(n, -k))
                     : Rational(BigInteger.Pow(n, k), BigInteger.Pow(d, k));
    }

    /// <summary>
    /// Exact inputs give exact roots only when they are perfect squares (9/4 gives 3/2); everything
    /// else, including negative exact numbers, falls through to Math.Sqrt.
    /// </summary>
    public static Number Sqrt(Number n)
    {
        if (n is IntegerNumber ni && ni.Value.Sign >= 0)
        {
            var r = ISqrt(ni.Value);
            if (r * r == ni.Value) return FromInt(r);
        }
        else if (n is RationalNumber q && q.Numerator.Sign >= 0)
        {
            var nr = ISqrt(q.Numerator); var dr = ISqrt(q.Denominator);
            if (nr * nr == q.Numerator && dr * dr == q.Denominator) return Rational(nr, dr);
        }
        return new RealNumber(Math.Sqrt(ToDouble(n)));
    }

    /// <summary>
    /// Reals are converted exactly and back: 0.5 becomes 1/2, whose numerator 1 returns as 1.0.
    /// </summary>
    public static Number Numerator(Number n) => n switch
    {
        IntegerNumber => n, RationalNumber q => FromInt(q.Numerator),
        RealNumber => ToInexact(Numerator(ToExact(n))), _ => n,
    };
    public static Number Denominator(Number n) => n switch
    {
        IntegerNumber => One, RationalNumber q => FromInt(q.Denominator),
        RealNumber => ToInexact(Denominator(ToExact(n))), _ => One,
    };

    public static Number Parse(string s)
    {
        if (TryParse(s, out var n)) return n;
        throw new SchemeException("not a number: " + s);
    }

    /// <summary>
    /// Parses an R7RS-6.2 number literal: an optional `#b/#o/#d/#x' radix prefix and an
    /// optional `#e/#i' exactness prefix (either order), else base 10. Decimals and
    /// exponents are inexact; non-decimal integers and `a/b` rationals are exact.
    /// </summary>
    public static bool TryParse(string s, out Number result)
    {
        result = Zero;
        int radix = 10;
        bool? exact = null;
        int k = 0;
        // Each pass consumes one two-character prefix; repeated prefixes are accepted and the
        // later one wins, and an unknown letter fails the parse.
        while (k + 1 < s.Length && s[k] == '#')
        {
            switch (char.ToLowerInvariant(s[k + 1]))
            {
                case 'b': radix = 2; break;
                case 'o': radix = 8; break;
                case 'd': radix = 10; break;
                case 'x': radix = 16; break;
                case 'e': exact = true; break;
                case 'i': exact = false; break;
                default: return false;
            }
            k += 2;
        }
        var n = ParseBody(s[k..], radix);
        if (n is null) return false;
        // "#e1.5" parses 1.5 as a double and converts it to 3/2; a body that parses to an infinity
        // under #e makes ToExact throw rather than return false.
        result = exact is null ? n : exact.Value ? ToExact(n) : ToInexact(n);
        return true;
    }

    private static Number? ParseBody(string b, int radix)
    {
        if (b.Length == 0) return null;
        int slash = b.IndexOf('/');
        if (slash >= 0)
        {
            var nu = ParseInteger(b[..slash], radix);
            var de = ParseInteger(b[(slash + 1)..], radix);
            // A zero denominator yields null, so the parser fails instead of throwing from
            // Rational.
            return nu is null || de is null || de.Value.IsZero ? null : Rational(nu.Value, de.Value);
        }
        // Decimal and exponent forms are recognised only in base 10, since 'e' is a hex digit and
        // "#x1e" must stay the integer 30.
        if (radix == 10 && (b.Contains('.') || b.Contains('e') || b.Contains('E')))
            return double.TryParse(b, System.Globalization.NumberStyles.Float,
                System.Globalization.CultureInfo.InvariantCulture, out double d) ? new RealNumber(d) : null;
        var i = ParseInteger(b, radix);
        return i is null ? null : FromInt(i.Value);
    }

    private static BigInteger? ParseInteger(string s, int radix)
    {
        if (s.Length == 0) return null;
        int i = 0; bool neg = false;
        // A single leading sign is allowed; a bare "+" or "-" is rejected by the length check
        // below.
        if (s[0] is '+' or '-') { neg = s[0] == '-'; i = 1; }
        if (i >= s.Length) return null;
        var v = BigInteger.Zero;
        for (; i < s.Length; i++)
        {
            int d = DigitValue(s[i]);
            // Digits at or above the radix are rejected, so '9' fails in base 8 and 'a' fails in
            // base 10.
            if (d < 0 || d >= radix) return null;
            v = v * radix + d;
        }
        return neg ? -v : v;
    }

    private static int DigitValue(char c) => c switch
    {
        >= '0' and <= '9' => c - '0',
        >= 'a' and <= 'f' => c - 'a' + 10,
        >= 'A' and <= 'F' => c - 'A' + 10,
        _ => -1,
    };

    public static string Format(Number n) => n switch
    {
        IntegerNumber i => i.Value.ToString(System.Globalization.CultureInfo.InvariantCulture),
        RationalNumber q => string.Create(System.Globalization.CultureInfo.InvariantCulture, $"{q.Numerator}/{q.Denominator}"),
        RealNumber r => FormatReal(r.Value),
        _ => "?",
    };

    /// <summary>Renders an exact integer in a non-decimal radix; other numbers always use base 10.</summary>
    public static string ToStringRadix(Number n, int radix)
        => radix == 10 ? Format(n)
         : n is IntegerNumber i ? IntToRadix(i.Value, radix)
         : throw new SchemeException("number->string: a non-decimal radix requires an integer");

    private static string FormatReal(double d)
    {
        if (double.IsNaN(d)) return "+nan.0";
        if (double.IsPositiveInfinity(d)) return "+inf.0";
        if (double.IsNegativeInfinity(d)) return "-inf.0";
        // "R" gives a round-trip string; integral doubles such as 3 gain ".0" so they still read
        // back as inexact, while exponent forms are left untouched.
        var s = d.ToString("R", System.Globalization.CultureInfo.InvariantCulture);
        if (s.IndexOfAny(['.', 'e', 'E']) < 0) s += ".0";
        return s;
    }

    private static string IntToRadix(BigInteger v, int radix)
    {
        if (v.IsZero) return "0";
        bool neg = v.Sign < 0; v = BigInteger.Abs(v);
        var sb = new StringBuilder();
        // Digits come out least significant first and are inserted at the front; 255 in radix 16
        // gives "ff", with the sign restored afterward.
        while (!v.IsZero) { sb.Insert(0, "0123456789abcdef"[(int)(v % radix)]); v /= radix; }
        return neg ? "-" + sb : sb.ToString();
    }

    /// <summary>
    /// DivRem truncates toward zero, so a nonzero remainder whose sign differs from the divisor
    /// means stepping down by one: -7/2 gives q = -3, r = -1, hence -4.
    /// </summary>
    private static BigInteger FloorDiv(BigInteger a, BigInteger b)
    {
        var q = BigInteger.DivRem(a, b, out var r);
        return !r.IsZero && (r.Sign != b.Sign) ? q - 1 : q;
    }
    /// <summary>
    /// Compares twice the floor remainder with the positive denominator; a tie goes to the even
    /// neighbour: 5/2 gives 2, 7/2 gives 4, and -5/2 gives -2.
    /// </summary>
    private static BigInteger RoundDiv(BigInteger num, BigInteger den)
    {
        var fl = FloorDiv(num, den);
        var twice = (num - fl * den) * 2;
        if (twice < den) return fl;
        if (twice > den) return fl + 1;
        return fl.IsEven ? fl : fl + 1;
    }
    /// <summary>
    /// A double estimate is off by far more than unit steps can close beyond 2^53, and infinite
    /// past the double range, so Newton steps descend from a power of two at or above the root to
    /// the exact floor square root.
    /// </summary>
    private static BigInteger ISqrt(BigInteger n)
    {
        if (n < 2) return n;
        // The start 2^ceil(bits/2) is never below the root: n = 10 has 4 bits, so x starts at 4,
        // steps to 3 because 9 ≤ 10, and stops there.
        var x = BigInteger.One << (int)((n.GetBitLength() + 1) / 2);
        while (x * x > n) x = (x + n / x) / 2;
        while ((x + 1) * (x + 1) <= n) x++;
        return x;
    }

    private static Number DoubleToExact(double d)
    {
        if (double.IsNaN(d) || double.IsInfinity(d)) throw new SchemeException("cannot convert to exact");
        // Integral values under 9e15 lie below 2^53, so the double is exact and converts directly.
        if (d == Math.Floor(d) && Math.Abs(d) < 9e15) return FromInt(new BigInteger(d));
        long bits = BitConverter.DoubleToInt64Bits(d);
        bool neg = bits < 0;
        // The 11-bit biased exponent and the 52-bit fraction are taken from the IEEE 754 bit
        // layout.
        int exp = (int)((bits >> 52) & 0x7ff);
        long man = bits & 0xfffffffffffffL;
        // Subnormals use exponent 1 with no implicit bit; normal numbers restore the hidden 53rd
        // bit.
        if (exp == 0) exp = 1; else man |= 1L << 52;
        // 1075 is the bias 1023 plus the 52 fraction bits, so the value is man * 2^exp: 0.5 has
        // field 1022 and man 2^52, giving 2^52 / 2^53 = 1/2.
        exp -= 1075;
        var m = new BigInteger(man);
        if (neg) m = -m;
        return exp < 0 ? Rational(m, BigInteger.Pow(2, -exp)) : FromInt(m * BigInteger.Pow(2, exp));
    }
}

// ===========================================================================
// Printer: write / display.
// ===========================================================================

public static class Printer
{
    public static string Print(Value v) => Render(v, true);
    public static string Display(Value v) => Render(v, false);

    /// <summary>
    /// The write flag selects write mode (quoted strings and character literals) or display mode
    /// (raw text).
    /// </summary>
    private static string Render(Value v, bool write) { var sb = new StringBuilder(); Write(sb, v, write); return sb.ToString(); }

    private static void Write(StringBuilder sb, Value v, bool w)
    {
        switch (v)
        {
            case Symbol s: sb.Append(Hygiene.Base(s.Name)); break;
            case Number n: sb.Append(Num.Format(n)); break;
            case Boolean b: sb.Append(b.Val ? "#t" : "#f"); break;
            case Nil: sb.Append("()"); break;
            // Unspecified renders as an empty string.
            case Unspecified: break;
            case Str s: sb.Append(w ? Quote(s.Val) : s.Val); break;
            case Character c: sb.Append(w ? CharLiteral(c.Char) : c.Char.ToString()); break;
            case Closure: sb.Append("#<procedure>"); break;
            case Primitive p: sb.Append($"#<primitive:{p.Name}>"); break;
            case Macro or ProcMacro: sb.Append("#<macro>"); break;
            case Continuation: sb.Append("#<continuation>"); break;
            case Eof: sb.Append("#<eof>"); break;
            case InputPort i: sb.Append($"#<input-port:{i.Name}>"); break;
            case OutputPort o: sb.Append($"#<output-port:{o.Name}>"); break;
            case EnvironmentValue: sb.Append("#<environment>"); break;
            // Multiple values print separated by single spaces, with no brackets.
            case MultipleValues mv:
                for (int i = 0; i < mv.Values.Length; i++) { if (i > 0) sb.Append(' '); Write(sb, mv.Values[i], w); }
                break;
            case Vector vec: WriteVector(sb, vec, w); break;
            case Pair p: WriteList(sb, p, w); break;
        }
    }

    private static void WriteList(StringBuilder sb, Pair p, bool w)
    {
        sb.Append('(');
        Value cur = p; bool first = true;
        while (cur is Pair pr)
        {
            if (!first) sb.Append(' ');
            Write(sb, pr.Car, w);
            first = false;
            cur = pr.Cdr;
        }
        // A non-nil tail marks an improper list and prints after a dot, as in (1 2 . 3).
        if (cur is not Nil) { sb.Append(" . "); Write(sb, cur, w); }
        sb.Append(')');
    }

    private static void WriteVector(StringBuilder sb, Vector vec, bool w)
    {
        sb.Append("#(");
        for (int i = 0; i < vec.Items.Length; i++) { if (i > 0) sb.Append(' '); Write(sb, vec.Items[i], w); }
        sb.Append(')');
    }

    private static string Quote(string s)
    {
        var sb = new StringBuilder("\"");
        foreach (char c in s)
            sb.Append(c switch { '"' => "\\\"", '\\' => "\\\\", '\n' => "\\n", '\t' => "\\t", '\r' => "\\r", _ => c.ToString() });
        return sb.Append('"').ToString();
    }

    /// <summary>
    /// Only newline, tab and space have names; any other character follows #\ as itself.
    /// </summary>
    private static string CharLiteral(char c) => c switch { '\n' => "#\\newline", '\t' => "#\\tab", ' ' => "#\\space", _ => $"#\\{c}" };
}

// ===========================================================================
// S-expression helpers.
// ===========================================================================

public static class SExpr
{
    /// <summary>
    /// Iteration stops at the first non-pair, so the tail of an improper list is dropped: (1 2 . 3)
    /// yields 1 and 2.
    /// </summary>
    public static IEnumerable<Value> Iterate(Value list) { for (Value v = list; v is Pair p; v = p.Cdr) yield return p.Car; }
    public static Value[] ToArray(Value list) => [.. Iterate(list)];
    /// <summary>
    /// Building from the last item keeps the original order, and a non-null tail produces an
    /// improper list.
    /// </summary>
    public static Value FromArray(IReadOnlyList<Value> items, Value? tail = null)
    {
        Value r = tail ?? Nil.Instance;
        for (int i = items.Count - 1; i >= 0; i--) r = new Pair(items[i], r);
        return r;
    }
    public static bool IsProperList(Value v)
    {
        // The fast pointer advances two pairs per step and the slow one advances one, so a cyclic
        // list makes them meet and returns false instead of looping.
        Value slow = v, fast = v;
        while (true)
        {
            if (fast is not Pair p) return fast is Nil;
            if (p.Cdr is not Pair p2) return p.Cdr is Nil;
            // The cast cannot fail because slow only visits pairs that fast has already passed.
            fast = p2.Cdr; slow = ((Pair)slow).Cdr;
            if (ReferenceEquals(fast, slow)) return false;
        }
    }
    public static Value Cdr(Value v) => v is Pair p ? p.Cdr : Nil.Instance;
    /// <summary>
    /// Only the boolean false is false; the empty list, zero and empty strings all count as true.
    /// </summary>
    public static bool Truthy(Value v) => v is not Boolean { Val: false };
}
