/*
 * Carries settings as styled properties for a template to read: the replacement kind, whether
 * opacity is used, a cap on shown characters and a flag to show the content anyway. The classes
 * here run no logic of their own.
 */
using Avalonia;
using Avalonia.Controls;

namespace GalvaRen.Fluent.Controls;

public enum PrivacyReplacementMode
{
	/// <summary>
	/// The first member, so it is the default value of PrivacyReplacementMode.
	/// </summary>
	Text,
	Icon
}

/// <summary>
/// Content that a privacy mode would hide behind a text or an icon; the program shows it.
/// </summary>
public class PrivacyContentControl : ContentControl
{
	public static readonly StyledProperty<PrivacyReplacementMode> PrivacyReplacementModeProperty = AvaloniaProperty.Register<PrivacyContentControl, PrivacyReplacementMode>(nameof(PrivacyReplacementMode));
	public static readonly StyledProperty<bool> UseOpacityProperty = AvaloniaProperty.Register<PrivacyContentControl, bool>(nameof(UseOpacity));
	/// <summary>
	/// Defaults to int.MaxValue, so there is no cap on characters unless one is set.
	/// </summary>
	public static readonly StyledProperty<int> MaxPrivacyCharsProperty = AvaloniaProperty.Register<PrivacyContentControl, int>(nameof(MaxPrivacyChars), int.MaxValue);

	public PrivacyReplacementMode PrivacyReplacementMode { get => GetValue(PrivacyReplacementModeProperty); set => SetValue(PrivacyReplacementModeProperty, value); }

	public bool UseOpacity { get => GetValue(UseOpacityProperty); set => SetValue(UseOpacityProperty, value); }

	public int MaxPrivacyChars { get => GetValue(MaxPrivacyCharsProperty); set => SetValue(MaxPrivacyCharsProperty, value); }

	/// <summary>
	/// Defaults to false, as UseOpacity does.
	/// </summary>
	public static readonly StyledProperty<bool> ForceShowProperty = AvaloniaProperty.Register<PrivacyContentControl, bool>(nameof(ForceShow));

	public bool ForceShow { get => GetValue(ForceShowProperty); set => SetValue(ForceShowProperty, value); }
}
