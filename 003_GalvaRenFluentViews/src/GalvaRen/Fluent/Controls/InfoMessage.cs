using Avalonia.Controls;

namespace GalvaRen.Fluent.Controls;

/// <summary>
/// A message with an info icon; without content the icon's tooltip carries the text.
/// </summary>
public class InfoMessage : ContentControl
{
}
