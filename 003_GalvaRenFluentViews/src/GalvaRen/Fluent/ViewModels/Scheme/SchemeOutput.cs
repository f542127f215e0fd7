/*
 * Console entries: the echoed command, its result with printed output, or an error message.
 */
namespace GalvaRen.Fluent.ViewModels.Scheme;

public abstract record SchemeOutput(string Text);

public record SchemeOutputCommand(string Text) : SchemeOutput(Text);

public record SchemeOutputResult(string Text) : SchemeOutput(Text);

public record SchemeOutputError(string Text) : SchemeOutput(Text);
