/*
 * Copies an exception's type name, message, stack trace and whole inner chain into plain
 * properties that System.Text.Json can write and read back. ToString renders the chain in the
 * style of an exception's own text.
 */
using System.Text.Json;

namespace GalvaRen.Models;

/// <summary>
/// An exception in a form that survives a trip through a file to the crash-report start.
/// </summary>
public record SerializableException
{
	/// <summary>
	/// The JSON deserializer builds instances through this empty constructor and the init setters.
	/// </summary>
	public SerializableException()
	{
	}

	public SerializableException(Exception ex)
	{
		ExceptionType = ex.GetType().FullName;
		Message = ex.Message;
		StackTrace = ex.StackTrace;
		// Recurses down the inner chain, one level per inner exception.
		InnerException = ex.InnerException is { } inner ? new SerializableException(inner) : null;
	}

	public string? ExceptionType { get; init; }

	public string? Message { get; init; }

	public string? StackTrace { get; init; }

	public SerializableException? InnerException { get; init; }

	public static string Serialize(SerializableException exception) => JsonSerializer.Serialize(exception);

	public static SerializableException Deserialize(string json) => JsonSerializer.Deserialize<SerializableException>(json)!;

	public override string ToString()
	{
		var text = $"{ExceptionType}: {Message}{Environment.NewLine}{StackTrace}";
		// Each inner exception follows on a new line after "---> ", nested as deep as the chain
		// goes.
		return InnerException is null ? text : $"{text}{Environment.NewLine}---> {InnerException}";
	}
}
