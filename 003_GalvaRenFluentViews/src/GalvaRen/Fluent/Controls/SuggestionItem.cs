using Avalonia.Controls;

namespace GalvaRen.Fluent.Controls;

/// <summary>
/// A card for one choice among several; its decoration borders are styled by the list that holds it.
/// </summary>
public class SuggestionItem : ContentControl
{
}
