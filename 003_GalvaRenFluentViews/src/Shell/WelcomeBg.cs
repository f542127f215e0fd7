/*
 * Draws three translucent steel-blue circles of radius 220 on an 800 by 600 control, with centres
 * that move along paths set by a shared phase. A background-priority timer adds 0.01 to the phase
 * every 50 ms and requests a redraw. EnableAnimations switches the timer on and off, and it stops
 * when the control leaves the visual tree.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Threading;

namespace GalvaRen.Fluent.Views.Shell;

/// <summary>
/// The first-run backdrop: soft circles that drift slowly while EnableAnimations is set.
/// </summary>
public class WelcomeBg : Control
{
	public static readonly StyledProperty<bool> EnableAnimationsProperty = AvaloniaProperty.Register<WelcomeBg, bool>(nameof(EnableAnimations));

	private readonly DispatcherTimer _timer;
	private double _phase;

	public WelcomeBg()
	{
		Width = 800;
		Height = 600;
		_timer = new DispatcherTimer(TimeSpan.FromMilliseconds(50), DispatcherPriority.Background, (_, _) =>
		{
			_phase += 0.01;
			InvalidateVisual();
		});
	}

	public bool EnableAnimations { get => GetValue(EnableAnimationsProperty); set => SetValue(EnableAnimationsProperty, value); }

	protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
	{
		base.OnPropertyChanged(change);
		if (change.Property == EnableAnimationsProperty)
		{
			_timer.IsEnabled = EnableAnimations;
		}
	}

	protected override void OnDetachedFromVisualTree(VisualTreeAttachmentEventArgs e)
	{
		base.OnDetachedFromVisualTree(e);
		_timer.Stop();
	}

	public override void Render(DrawingContext context)
	{
		for (var i = 0; i < 3; i++)
		{
			// The 2.1-radian offsets spread the circles about a third of a turn apart; at phase 0
			// the first centre is (650, 300).
			var center = new Point(400 + 250 * Math.Cos(_phase + i * 2.1), 300 + 150 * Math.Sin(_phase * 1.3 + i * 2.1));
			context.DrawEllipse(new SolidColorBrush(Colors.SteelBlue, 0.15), null, center, 220, 220);
		}
	}
}
