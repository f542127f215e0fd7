/*
 * Parsers are functions from a token array to a ParseResult.
 */
namespace NScheme;

public delegate ParseResult Parser<T>(Token[] tokens);
