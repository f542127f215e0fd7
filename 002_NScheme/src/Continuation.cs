namespace NScheme;

/// <summary>
/// Represents a Scheme continuation captured by call/cc.
/// When invoked, unwinds the stack back to the point where call/cc was called.
/// </summary>
public sealed record Continuation(object Tag) : Value;

/// <summary>
/// Exception used to implement continuation escape.
/// Carries the tag identifying which call/cc frame to unwind to.
/// </summary>
public sealed class ContinuationSignal(object tag, Value value) : Exception
{
    public object Tag { get; } = tag;
    /// <summary>
    /// Value that the interrupted call/cc expression yields once the frame with the matching tag
    /// catches this signal.
    /// </summary>
    public Value Value { get; } = value;
}
