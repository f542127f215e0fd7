namespace GalvaRen.Fluent.Behaviors;

/// <summary>
/// Focuses the control once it is shown.
/// </summary>
public class FocusOnAttachedBehavior : Avalonia.Xaml.Interactions.Custom.FocusOnAttachedBehavior;
