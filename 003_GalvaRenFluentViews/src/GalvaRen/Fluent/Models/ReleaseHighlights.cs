/*
 * Reads the bundled markdown asset on each call and pairs it with a fixed title and a caption
 * naming the assembly version.
 */
using Avalonia.Platform;

namespace GalvaRen.Fluent.Models;

/// <summary>
/// The release notes of this version, shipped as Assets/ReleaseHighlights.md.
/// </summary>
public record ReleaseHighlights(string Title, string Caption, string MarkdownDescription)
{
	public static string CurrentVersion { get; } = typeof(ReleaseHighlights).Assembly.GetName().Version?.ToString(3) ?? "0.0.0";

	public static ReleaseHighlights Load()
	{
		using var reader = new StreamReader(AssetLoader.Open(new Uri("avares://GalvaRen.Fluent/Assets/ReleaseHighlights.md")));
		return new ReleaseHighlights("Release Highlights", $"What version {CurrentVersion} brings", reader.ReadToEnd());
	}
}
