/*
 * Parse outcomes: success carries a value and the unconsumed tokens; failure carries a message.
 */
namespace NScheme;

public abstract record ParseResult;

public abstract record Success(
    object Value,
    Token[] Rest
) : ParseResult;

public record Failure(
    string Error
) : ParseResult;
