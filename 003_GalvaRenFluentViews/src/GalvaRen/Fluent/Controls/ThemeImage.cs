using Avalonia.Controls;

namespace GalvaRen.Fluent.Controls;

/// <summary>
/// An image whose source is a theme resource.
/// </summary>
public class ThemeImage : Image
{
}
