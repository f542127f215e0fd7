/*
 * Turns Scheme source text into a lazily produced sequence of tokens, each paired with the index
 * just past its last character. TokenizeWithEnds walks a character array with one index that
 * private helpers advance by reference past whitespace, comments, strings and delimited words.
 * Tokenize drops the positions. Punctuation and booleans reuse shared static instances, while
 * characters, strings, numbers and symbols are built from the scanned text. Any other run of
 * characters is classified by its shape as a boolean, number or symbol.
 */
using System.Text;

namespace NScheme;

public static class Tokenizer
{
    private static readonly OpenToken Open = new();
    private static readonly CloseToken Close = new();
    private static readonly VectorOpenToken VectorOpen = new();
    private static readonly DotToken Dot = new();
    private static readonly QuoteToken Quote = new();
    private static readonly QuasiquoteToken Quasiquote = new();
    private static readonly UnquoteToken Unquote = new();
    private static readonly UnquoteSplicingToken UnquoteSplicing = new();
    private static readonly BooleanToken True = new(true);
    private static readonly BooleanToken False = new(false);

    public static IEnumerable<Token> Tokenize(string source) => TokenizeWithEnds(source).Select(t => t.Token);

    /// <summary>
    /// As an iterator, this scans only while being enumerated, so the exception for a stray '|'
    /// surfaces only when enumeration reaches it. For "(a)" the ends are 1, 2 and 3.
    /// </summary>
    public static IEnumerable<(Token Token, int End)> TokenizeWithEnds(string source)
    {
        var chars = source.ToCharArray();
        var i = 0;

        while (i < chars.Length)
        {
            var c = chars[i];

            if (char.IsWhiteSpace(c)) { SkipWhitespace(ref i, chars); continue; }
            if (c == ';') { SkipLineComment(ref i, chars); continue; }
            // Pre-increment both consumes the parenthesis and gives the end index.
            if (c == '(') { yield return (Open, ++i); continue; }
            if (c == ')') { yield return (Close, ++i); continue; }
            if (c == '#')
            {
                // Match only peeks at the next character; i += 2 consumes both characters and its
                // value is the end index. A '#' with no match here falls through to word reading,
                // which handles "#t" or "#x1F".
                if (Match('(', ref i, chars)) { yield return (VectorOpen, i += 2); continue; }
                if (Match('|', ref i, chars)) { i += 2; SkipBlockComment(ref i, chars); continue; }
                // The datum comment marker is emitted as a token rather than skipped here.
                if (Match(';', ref i, chars)) { i += 2; yield return (new DatumCommentToken(), i); continue; }
                if (Match('\\', ref i, chars))
                {
                    i += 2;
                    // A delimiter right after "#\" is itself the one-character name, so "#\("
                    // gives "(" while "#\space" reads up to the next delimiter and gives "space".
                    var name = i < chars.Length && IsDelimiter(chars[i]) ? chars[i++].ToString() : ReadUntilDelimiter(ref i, chars);
                    yield return (new CharacterToken(name), i);
                    continue;
                }
            }
            if (c == '\'') { yield return (Quote, ++i); continue; }
            if (c == '`') { yield return (Quasiquote, ++i); continue; }
            if (c == ',')
            {
                if (Match('@', ref i, chars)) { yield return (UnquoteSplicing, i += 2); continue; }
                yield return (Unquote, ++i);
                continue;
            }
            // A dot counts as the pair separator only when followed by a delimiter or end of
            // input, so ".5" and "..." are read as words.
            if (c == '.' && (i + 1 >= chars.Length || IsDelimiter(chars[i + 1]))) { yield return (Dot, ++i); continue; }
            if (c == '"') { yield return (new StringToken(ReadString(ref i, chars)), i); continue; }
            if (c == '|') throw new SchemeException("unexpected '|'");

            // The text is never empty here, since every delimiter was handled above.
            var text = ReadUntilDelimiter(ref i, chars);
            // "#x1F" and "-5" become numbers, while "-", "+" and "-x" stay symbols.
            yield return (text switch
            {
                "#t" or "#true" => True,
                "#f" or "#false" => False,
                ['#', 'b' or 'B' or 'o' or 'O' or 'd' or 'D' or 'x' or 'X' or 'e' or 'E' or 'i' or 'I', ..] => new NumberToken(text),
                ['+' or '-', var second, ..] when char.IsDigit(second) => new NumberToken(text),
                [var first, ..] when char.IsDigit(first) => new NumberToken(text),
                ['.', var second, ..] when char.IsDigit(second) => new NumberToken(text),
                _ => new SymbolToken(text)
            }, i);
        }
    }

    private static bool Match(char c, ref int i, char[] chars) =>
        i + 1 < chars.Length && chars[i + 1] == c;

    /// <summary>
    /// Stops on a delimiter without consuming it, returning an empty string if one is already
    /// current.
    /// </summary>
    private static string ReadUntilDelimiter(ref int i, char[] chars)
    {
        var start = i;
        while (i < chars.Length && !IsDelimiter(chars[i]))
            i++;
        return new string(chars, start, i - start);
    }

    private static string ReadString(ref int i, char[] chars)
    {
        var sb = new StringBuilder();
        i++; // skip opening quote
        while (i < chars.Length && chars[i] != '"')
        {
            if (chars[i] == '\\' && i + 1 < chars.Length)
            {
                i++;
                // An unrecognized escape keeps the escaped character, so "\a" yields 'a'.
                sb.Append(chars[i] switch { 'n' => '\n', 't' => '\t', 'r' => '\r', '"' => '"', '\\' => '\\', var c => c });
            }
            else
            {
                sb.Append(chars[i]);
            }
            i++;
        }
        i++; // skip closing quote
        return sb.ToString();
    }

    /// <summary>
    /// The newline itself is left for SkipWhitespace.
    /// </summary>
    private static void SkipLineComment(ref int i, char[] chars)
    {
        while (i < chars.Length && chars[i] != '\n')
            i++;
    }

    private static void SkipWhitespace(ref int i, char[] chars)
    {
        while (i < chars.Length && char.IsWhiteSpace(chars[i]))
            i++;
    }

    private static void SkipBlockComment(ref int i, char[] chars)
    {
        // Depth starts at one because the caller already consumed the opening "#|", and nested
        // "#|...|#" pairs raise and lower it.
        var depth = 1;
        while (i + 1 < chars.Length && depth > 0)
        {
            if (chars[i] == '#' && chars[i + 1] == '|') { depth++; i += 2; }
            else if (chars[i] == '|' && chars[i + 1] == '#') { depth--; i += 2; }
            else i++;
        }
    }

    /// <summary>
    /// Quote characters, '#' and '.' are not delimiters, so "a'b" reads as one word.
    /// </summary>
    internal static bool IsDelimiter(char c) =>
        char.IsWhiteSpace(c) || c == '(' || c == ')' || c == '"' || c == ';' || c == '|';
}
