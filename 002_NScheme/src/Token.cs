/*
 * Token kinds for booleans, numbers, strings, characters and symbols; numbers keep their raw text.
 */
namespace NScheme;

public abstract record Token;
public record BooleanToken(bool Value) : Token;
public record NumberToken(string Text) : Token;
public record StringToken(string Text) : Token;
public record CharacterToken(string Name) : Token;
public record SymbolToken(string Name) : Token;
