namespace NScheme;

// scripts reach files and the console only through what is captured here.
// IoCapabilities.Sandboxed opens nothing and discards console output;
// FullTrust opens files by name.
public sealed record IoCapabilities(
    Func<string, TextReader>? OpenInput = null,
    Func<string, TextWriter>? OpenOutput = null,
    TextWriter? Console = null)
{
    /// <summary>
    /// Only Console is set here, so both file openers stay null.
    /// </summary>
    public static IoCapabilities Sandboxed { get; } = new(Console: TextWriter.Null);

    public static IoCapabilities FullTrust { get; } = new(
        OpenInput: name => new StreamReader(name),
        OpenOutput: name => new StreamWriter(name, append: false),
        Console: null);
}
