namespace GalvaRen.Models;

/// <summary>
/// The text a coordinator hands out to connect to it: <c>CoordinatorUri=http://host:port/;Network=RegTest</c>
/// (pairs separated by semicolons or new lines; Network is optional).
/// </summary>
public record CoordinatorConnectionString(string CoordinatorUri, string? Network)
{
	public static bool IsCoordinatorUri(string? text) =>
		Uri.TryCreate(text, UriKind.Absolute, out var uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);

	public static CoordinatorConnectionString? Parse(string? text)
	{
		var pairs = (text ?? "").Split([';', '\n', '\r'], StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
			.Select(pair => pair.Split('=', 2, StringSplitOptions.TrimEntries))
			.Where(pair => pair.Length == 2)
			.GroupBy(pair => pair[0], StringComparer.OrdinalIgnoreCase)
			.ToDictionary(g => g.Key, g => g.Last()[1], StringComparer.OrdinalIgnoreCase);
		return pairs.TryGetValue("CoordinatorUri", out var uri) && IsCoordinatorUri(uri)
			? new CoordinatorConnectionString(uri, pairs.GetValueOrDefault("Network"))
			: null;
	}
}
