using Avalonia.Controls;

namespace GalvaRen.Fluent.Controls;

/// <summary>
/// A word or label shown as a rounded tag.
/// </summary>
public class TagControl : ContentControl
{
}
