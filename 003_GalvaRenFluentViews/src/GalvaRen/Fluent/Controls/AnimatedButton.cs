/*
 * Extends Button with icon properties and an IsClicked flag. OnClick sets the flag after the base
 * click handling, which runs the command, and a one-shot timer clears it one second later.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Threading;

namespace GalvaRen.Fluent.Controls;

/// <summary>
/// An icon button that shows its click icon for a moment after it ran its command.
/// </summary>
public class AnimatedButton : Button
{
	public static readonly StyledProperty<Geometry?> NormalIconProperty = AvaloniaProperty.Register<AnimatedButton, Geometry?>(nameof(NormalIcon));
	public static readonly StyledProperty<Geometry?> ClickIconProperty = AvaloniaProperty.Register<AnimatedButton, Geometry?>(nameof(ClickIcon));
	/// <summary>
	/// Defaults to 0.5 and is not read anywhere in this class.
	/// </summary>
	public static readonly StyledProperty<double> InitialOpacityProperty = AvaloniaProperty.Register<AnimatedButton, double>(nameof(InitialOpacity), 0.5);
	public static readonly StyledProperty<bool> AnimateIconProperty = AvaloniaProperty.Register<AnimatedButton, bool>(nameof(AnimateIcon), true);
	public static readonly StyledProperty<bool> IsClickedProperty = AvaloniaProperty.Register<AnimatedButton, bool>(nameof(IsClicked));

	public Geometry? NormalIcon { get => GetValue(NormalIconProperty); set => SetValue(NormalIconProperty, value); }

	public Geometry? ClickIcon { get => GetValue(ClickIconProperty); set => SetValue(ClickIconProperty, value); }

	public double InitialOpacity { get => GetValue(InitialOpacityProperty); set => SetValue(InitialOpacityProperty, value); }

	public bool AnimateIcon { get => GetValue(AnimateIconProperty); set => SetValue(AnimateIconProperty, value); }

	public bool IsClicked { get => GetValue(IsClickedProperty); set => SetValue(IsClickedProperty, value); }

	protected override void OnClick()
	{
		base.OnClick();
		// With AnimateIcon off or no ClickIcon, IsClicked stays false. A second click within a
		// second starts another timer, and the first timer still clears the flag one second after
		// the first click.
		if (AnimateIcon && ClickIcon is not null)
		{
			IsClicked = true;
			DispatcherTimer.RunOnce(() => IsClicked = false, TimeSpan.FromSeconds(1));
		}
	}
}
