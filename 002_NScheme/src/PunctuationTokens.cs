/*
 * Declares data-free token records for parentheses, vector opening, dot, the four quoting prefixes
 * and datum comments, all deriving from Token.
 */
namespace NScheme;

// Concrete token records
public record OpenToken: Token;
public record CloseToken: Token;
public record VectorOpenToken: Token;
public record DotToken: Token;
public record QuoteToken: Token;
public record QuasiquoteToken: Token;
public record UnquoteToken: Token;
public record UnquoteSplicingToken: Token;
public record DatumCommentToken: Token;
