using Avalonia.Controls;

namespace GalvaRen.Fluent.Controls;

/// <summary>
/// The busy indicator of a page.
/// </summary>
public class ProgressRing : ProgressBar
{
	protected override Type StyleKeyOverride => typeof(ProgressBar);
}
