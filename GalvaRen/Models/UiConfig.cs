namespace GalvaRen.Models;

/// <summary>
/// UI state kept across starts in UiConfig.json.
/// </summary>
public class UiConfig : ConfigFile
{
	public string WindowState { get; set; } = "Normal";

	public string? LastSeenReleaseHighlights { get; set; }
}
