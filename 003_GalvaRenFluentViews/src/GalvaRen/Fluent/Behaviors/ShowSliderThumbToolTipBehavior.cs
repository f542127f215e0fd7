/*
 * Pointer moves and presses over the attached control set the slider's tooltip to its value, shown
 * as whole sat/vByte, and open it. Leaving the control closes the tooltip.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Xaml.Interactivity;

namespace GalvaRen.Fluent.Behaviors;

/// <summary>
/// While the pointer is over the control, the slider's value shows as its tooltip.
/// </summary>
public class ShowSliderThumbToolTipBehavior : Behavior<Control>
{
	public static readonly StyledProperty<Slider?> SliderProperty = AvaloniaProperty.Register<ShowSliderThumbToolTipBehavior, Slider?>(nameof(Slider));

	public Slider? Slider { get => GetValue(SliderProperty); set => SetValue(SliderProperty, value); }

	protected override void OnAttached()
	{
		base.OnAttached();
		AssociatedObject!.PointerMoved += OnPointerMoved;
		AssociatedObject.PointerPressed += OnPointerMoved;
		AssociatedObject.PointerExited += OnPointerExited;
	}

	protected override void OnDetaching()
	{
		base.OnDetaching();
		AssociatedObject!.PointerMoved -= OnPointerMoved;
		AssociatedObject.PointerPressed -= OnPointerMoved;
		AssociatedObject.PointerExited -= OnPointerExited;
	}

	private void OnPointerMoved(object? sender, PointerEventArgs e)
	{
		// A hidden slider gets no tooltip, but OnPointerExited closes it whether or not the slider
		// is visible.
		if (Slider is { IsVisible: true } slider)
		{
			// The "0" format rounds the value, so 12.6 shows as "13 sat/vByte".
			ToolTip.SetTip(slider, $"{slider.Value:0} sat/vByte");
			ToolTip.SetIsOpen(slider, true);
		}
	}

	private void OnPointerExited(object? sender, PointerEventArgs e)
	{
		if (Slider is { } slider)
		{
			ToolTip.SetIsOpen(slider, false);
		}
	}
}
