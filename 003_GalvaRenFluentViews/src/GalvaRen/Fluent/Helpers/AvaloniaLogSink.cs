using Avalonia.Logging;

namespace GalvaRen.Fluent.Helpers;

/// <summary>
/// Hands Avalonia's warnings, binding errors among them, to the program's log.
/// </summary>
public class AvaloniaLogSink : ILogSink
{
	public bool IsEnabled(LogEventLevel level, string area) => level >= LogEventLevel.Warning;

	public void Log(LogEventLevel level, string area, object? source, string messageTemplate) =>
		Log(level, area, source, messageTemplate, []);

	public void Log(LogEventLevel level, string area, object? source, string messageTemplate, params object?[] propertyValues)
	{
		var values = new Queue<object?>(propertyValues);
		var message = System.Text.RegularExpressions.Regex.Replace(messageTemplate, @"\{[^}]+\}", _ => values.Count > 0 ? $"{values.Dequeue()}" : "");

		// A path through a null value (no wallet yet, a closed dialog) is a state the markup
		// expects and covers with FallbackValue, not a binding error.
		if (message.EndsWith("Value is null.", StringComparison.Ordinal))
		{
			return;
		}

		GalvaRen.Logging.Logger.LogWarning($"[Avalonia {area}] {message} ({source})");
	}
}
