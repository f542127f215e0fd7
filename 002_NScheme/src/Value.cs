using System.Numerics;
using System.Runtime.CompilerServices;

namespace NScheme;

public abstract record Value;

public sealed record Symbol(string Name) : Value;

/// <summary>
/// Car and Cdr are settable for set-car!/set-cdr!, so a list can be cyclic: equality, hashing and
/// ToString don't walk the list.
/// </summary>
public sealed record Pair(Value Car, Value Cdr) : Value
{
    public Value Car { get; set; } = Car;
    public Value Cdr { get; set; } = Cdr;

    public bool Equals(Pair? other) => ReferenceEquals(this, other);
    public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);
    public override string ToString() => "#<pair>";
}

public sealed record Nil : Value
{
    public static Nil Instance { get; } = new();
    private Nil() { }
}

public sealed record Boolean : Value
{
    private static readonly Boolean True = new(true), False = new(false);
    private Boolean(bool val) => Val = val;
    public bool Val { get; }
    public static Boolean Of(bool val) => val ? True : False;
}

/// <summary>
/// Equality is the record's: same kind and same value, so (eqv? 2 2.0) is #f.
/// </summary>
public abstract record Number : Value;
public sealed record IntegerNumber(BigInteger Value) : Number;
/// <summary>Built only by Num.Rational, which keeps it normalized.</summary>
public sealed record RationalNumber(BigInteger Numerator, BigInteger Denominator) : Number;
public sealed record RealNumber(double Value) : Number;

/// <summary>
/// string-set! and string-fill! write into Chars, and Val is read from it.
/// </summary>
public sealed record Str : Value
{
    public Str(string val) => Chars = val.ToCharArray();
    public char[] Chars { get; }
    public string Val => new(Chars);
}

public sealed record Character(char Char) : Value;

public sealed record Vector(Value[] Items) : Value;

public sealed record Closure(string[] Params, string? Rest, Value Body, Env Env) : Value
{
    public bool Equals(Closure? other) => ReferenceEquals(this, other);
    public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);
}

public sealed record Primitive(string Name, Func<Value[], Value> Apply, int MinArgs) : Value;

public sealed record Macro(string[] Literals, (Value Pattern, Value Template)[] Rules) : Value;

public sealed record ProcMacro(Closure Transformer) : Value;

public sealed record Unspecified : Value
{
    public static Unspecified Instance { get; } = new();
    private Unspecified() { }
}

public sealed record Eof : Value
{
    public static Eof Instance { get; } = new();
    private Eof() { }
}

public sealed record InputPort(string Name) : Value
{
    public string Content { get; init; } = "";
    public int Pos { get; set; }

    public bool Equals(InputPort? other) => ReferenceEquals(this, other);
    public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);
}

public sealed record OutputPort(string Name, TextWriter Writer) : Value;

public sealed record EnvironmentValue(Env Env) : Value;

public sealed record MultipleValues(Value[] Values) : Value;
