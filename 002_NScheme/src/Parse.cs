/*
 * Turns a token array into Scheme values with small parser combinators. Each parser takes the
 * remaining tokens and returns either a Success, which carries a value and the unconsumed rest, or
 * a Failure. Terminals match one token by its type, and non-terminals compose them. Datum comments
 * are dropped before each datum and before each closing token. Program and ProgramForms parse a
 * whole source, and ReadDatum reads a single datum at a string offset.
 */
using static NScheme.Parse;

namespace NScheme;

/// <summary>
/// Typed view over the untyped base Success, so a pattern like Success&lt;T&gt;(var v, var rest)
/// both tests the result and recovers the typed value.
/// </summary>
public sealed record Success<T>(T Value, Token[] Rest) : Success(Value, Rest)
{
    public new T Value => (T)base.Value;
}

public static class Parse
{
    //
    // PARSER COMBINATORS.
    //

    static Parser<T[]> Many<T>(Parser<T> parser)
    {
        return tokens =>
        {
            var results = new List<T>();
            var rest = tokens;
            // Stops at the first failure and discards it, so Many never fails: zero matches gives
            // an empty array and leaves the input unchanged. The inner parser must consume a token
            // on every success for this loop to end.
            while (parser(rest) is Success<T>(var value, var next))
            {
                results.Add(value);
                rest = next;
            }
            return new Success<T[]>([.. results], rest);
        };
    }

    static Parser<T[]> Many1<T>(Parser<T> parser) =>
        Then(parser, Many(parser)).Map(x => (T[])[x.Item1, .. x.Item2]);

    static Parser<T> OneOf<T>(params Parser<T>[] parsers)
    {
        return input =>
        {
            Failure? last = null;
            foreach (var parser in parsers)
            {
                switch (parser(input))
                {
                    case Success<T> success: return success;
                    case Failure failure: last = failure; break;
                }
            }
            // Alternatives are tried in order and the first success wins; when all of them fail,
            // the error comes from the last one tried.
            return last ?? new Failure("no alternative matched");
        };
    }

    static Parser<(TLeft Left, TRight Right)> Then<TLeft, TRight>(
        this Parser<TLeft> left, Parser<TRight> right)
    {
        return input =>
        {
            var leftResult = left(input);
            if (leftResult is not Success<TLeft>(var lv, var next))
                return leftResult;
            var rightResult = right(next);
            if (rightResult is not Success<TRight>(var rv, var rest))
                return rightResult;
            return new Success<(TLeft, TRight)>((lv, rv), rest);
        };
    }

    static Parser<TResult> Map<TSource, TResult>
        (this Parser<TSource> parser, Func<TSource, TResult> map)
    {
        return input =>
        {
            var result = parser(input);
            if (result is not Success<TSource>(var value, var rest))
                return result;
            return new Success<TResult>(map(value), rest);
        };
    }

    static Parser<TLeft> Left<TLeft, TRight>(Parser<TLeft> left, Parser<TRight> right) =>
        Then(left, right).Map(x => x.Left);

    static Parser<TRight> Right<TLeft, TRight>(Parser<TLeft> left, Parser<TRight> right) =>
        Then(left, right).Map(x => x.Right);

    public static ParseResult Program(IEnumerable<Token> tokens) =>
        PProgram(tokens.ToArray());

    public static ParseResult OneExpression(IEnumerable<Token> tokens) =>
        PDatum(tokens.ToArray());

    public static IEnumerable<Value> ProgramForms(string source)
    {
        var result = Program(Tokenizer.Tokenize(source));
        if (result is not Success success)
            throw new SchemeException(((Failure)result).Error);
        return SExpr.Iterate((Value)success.Value);
    }

    // Read one datum from content at pos via the tokenizer; returns the
    // value and new position via out.
    public static bool ReadDatum(string content, int pos,
                                 out Value value, out int newPos)
    {
        // Token end offsets are relative to the substring starting at pos, so newPos adds pos
        // back; a token list that is empty once datum comments are skipped means only whitespace
        // or comments remain and reports Eof.
        var tokensWithEnds = Tokenizer.TokenizeWithEnds(content[pos..]).ToArray();
        var tokens = tokensWithEnds.Select(p => p.Item1).ToArray();
        if (SkipComments(tokens) is ({ Length: 0 }, null)) { value = Eof.Instance; newPos = content.Length; return false; }

        if (OneExpression(tokens) is not Success<Value>(var v, var rest))
            throw new SchemeException("read: malformed datum");

        var consumed = tokens.Length - rest.Length;
        // consumed also counts any skipped datum comments, and it is at least one after a success.
        // The end offset of the last consumed token therefore marks where the datum stopped: for
        // "(a b) c" at pos 0, four tokens are consumed and newPos is the end of the closing
        // parenthesis.
        value = v; newPos = pos + tokensWithEnds[consumed - 1].Item2; return true;
    }

    static Value SList(string head, Value datum) =>
        new Pair(new Symbol(head), new Pair(datum, Nil.Instance));

    //
    // GRAMMAR - TERMINALS.
    //

    static Parser<Token> Tok<T>(string description) where T : Token =>
        ts => ts is [T t, .. var rest]
            ? new Success<Token>(t, rest)
            : new Failure($"expected '{description}'");

    static readonly Parser<Token> POpen = Tok<OpenToken>("(");
    static readonly Parser<Token> PClose = Tok<CloseToken>(")");
    static readonly Parser<Token> PDot = Tok<DotToken>(".");
    static readonly Parser<Token> PQuote = Tok<QuoteToken>("'");
    static readonly Parser<Token> PQuasiquote = Tok<QuasiquoteToken>("`");
    static readonly Parser<Token> PUnquote = Tok<UnquoteToken>(",");
    static readonly Parser<Token> PUnquoteSplicing = Tok<UnquoteSplicingToken>(",@");
    static readonly Parser<Token> PVectorOpen = Tok<VectorOpenToken>("#(");
    static readonly Parser<Token> PDatumComment = Tok<DatumCommentToken>("#;");

    static readonly Parser<Value> PBoolean =
        ts => ts is [BooleanToken(var b), .. var rest]
            ? new Success<Value>(Boolean.Of(b), rest) : new Failure("expected boolean");

    static readonly Parser<Value> PNumber =
        ts => ts is [NumberToken(var raw), .. var rest] && Num.TryParse(raw, out var n)
            ? new Success<Value>(n, rest) : new Failure("expected number");

    static readonly Parser<Value> PString =
        ts => ts is [StringToken(var s), .. var rest]
            ? new Success<Value>(new Str(s), rest) : new Failure("expected string");

    /// <summary>
    /// A one-character name is taken literally, so "A" stays 'A'. Longer names are matched
    /// case-insensitively, so "Space" gives ' ', and an unknown name such as "xyz" falls back to
    /// its first character, 'x'.
    /// </summary>
    static char NamedChar(string name) => name.Length == 1 ? name[0] : name.ToLowerInvariant() switch
    {
        "space" => ' ',
        "newline" or "linefeed" => '\n',
        "tab" => '\t',
        "return" => '\r',
        "nul" or "null" => '\0',
        "backspace" => '\b',
        "delete" or "rubout" => '\x7F',
        "altmode" or "escape" => '\x1B',
        "page" => '\f',
        _ => name[0]
    };

    static readonly Parser<Value> PCharacter =
        ts => ts is [CharacterToken(var name), .. var rest]
            ? new Success<Value>(new Character(NamedChar(name)), rest) : new Failure("expected character");

    static readonly Parser<Value> PSymbolValue =
        ts => ts is [SymbolToken(var name), .. var rest]
            ? new Success<Value>(new Symbol(name), rest) : new Failure("expected symbol");

    //
    // GRAMMAR - NON-TERMINALS.
    //

    static readonly Parser<Value> PDatum = ts =>
    {
        // PDatumImpl is read inside the lambda at call time. This lets the parsers declared
        // between here and PDatumImpl capture PDatum, even though static fields are initialized in
        // textual order.
        var rest = SkipComments(ts);
        return rest.Failure is not null ? rest.Failure : PDatumImpl(rest.Tokens);
    };

    static readonly Parser<Value> PAbbreviation = OneOf(
        Right(PQuote, PDatum).Map(d => SList("quote", d)),
        Right(PQuasiquote, PDatum).Map(d => SList("quasiquote", d)),
        Right(PUnquoteSplicing, PDatum).Map(d => SList("unquote-splicing", d)),
        Right(PUnquote, PDatum).Map(d => SList("unquote", d)));

    /// <summary>
    /// Lets comments sit right before a closing token or the end of input, as in (a #;b), where no
    /// datum follows to absorb them.
    /// </summary>
    static Parser<T> AfterComments<T>(Parser<T> p) => ts =>
    {
        var rest = SkipComments(ts);
        return rest.Failure ?? p(rest.Tokens);
    };

    static Parser<T> InParens<T>(Parser<T> inner) =>
        Right(POpen, Left(inner, AfterComments(PClose)));

    /// <summary>
    /// Each comment removes one whole datum, and comments stack: for "#; #; a b c" the inner PDatum
    /// call skips a through its own comment and returns b, leaving only c. On failure the original
    /// tokens come back together with the error.
    /// </summary>
    static (Token[] Tokens, Failure? Failure) SkipComments(Token[] ts)
    {
        var rest = ts;
        while (rest is [DatumCommentToken, .. var after])
        {
            if (PDatum(after) is Success<Value>(_, var r)) rest = r;
            else return (ts, new Failure("datum comment '#;' not followed by a datum"));
        }
        return (rest, null);
    }

    /// <summary>
    /// The dotted form is tried first, because the plain-list parser fails at the dot. Many1
    /// requires a datum before the dot, so (a b . c) becomes FromArray([a, b], c), while (a b)
    /// falls through to the proper-list alternative.
    /// </summary>
    static readonly Parser<Value> PList = OneOf(
        Map(InParens(Then(Left(Many1(PDatum), PDot), PDatum)),
            x => SExpr.FromArray(x.Item1, x.Item2)),
        Map(InParens(Many(PDatum)), ds => SExpr.FromArray(ds)));

    static readonly Parser<Value> PVector =
        Right(PVectorOpen, Left(Many(PDatum), AfterComments(PClose))).Map(ds => (Value)new Vector(ds));

    /// <summary>
    /// Declared after every parser it lists, because the array is captured at initialization and a
    /// field declared later would still be null here. When nothing matches, the reported error is
    /// PList's.
    /// </summary>
    static readonly Parser<Value> PDatumImpl = OneOf(
        PBoolean, PNumber, PString, PCharacter, PSymbolValue,
        PAbbreviation, PVector, PList);

    static readonly Parser<Value> PEndOfInput = ts => ts.Length == 0
        ? new Success<Value>(Nil.Instance, ts)
        : new Failure("unexpected trailing tokens");

    /// <summary>
    /// An empty program succeeds as Nil. Many stops at the first token that cannot start a datum,
    /// such as a stray ), and PEndOfInput then reports it as trailing tokens.
    /// </summary>
    static readonly Parser<Value> PProgram =
        Left(Many(PDatum).Map(ds => SExpr.FromArray(ds)), AfterComments(PEndOfInput));
}
