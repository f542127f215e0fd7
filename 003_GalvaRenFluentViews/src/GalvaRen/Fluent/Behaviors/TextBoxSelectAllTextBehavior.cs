namespace GalvaRen.Fluent.Behaviors;

/// <summary>
/// Selects the text box's whole text once it is shown.
/// </summary>
public class TextBoxSelectAllTextBehavior : Avalonia.Xaml.Interactions.Custom.TextBoxSelectAllTextBehavior;
