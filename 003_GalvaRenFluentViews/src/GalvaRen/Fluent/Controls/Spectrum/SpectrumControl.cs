/*
 * Animates 64 bars from a 40 ms dispatcher timer. On each tick every bar moves a fifth of the way
 * toward a target: two sine waves while IsActive, zero otherwise. The tick then asks for a redraw.
 * The timer starts when IsActive turns true. It stops when all bars fall under 0.001 with IsActive
 * false, or when the control leaves the visual tree. Render draws each bar up from the bottom
 * edge, scaled to the control's height.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Threading;

namespace GalvaRen.Fluent.Controls.Spectrum;

/// <summary>
/// The coinjoin wave along the bottom of the main screen: its bars move while IsActive and settle when it stops.
/// </summary>
public class SpectrumControl : Control
{
	public static readonly StyledProperty<bool> IsActiveProperty = AvaloniaProperty.Register<SpectrumControl, bool>(nameof(IsActive));
	public static readonly StyledProperty<bool> IsDockEffectVisibleProperty = AvaloniaProperty.Register<SpectrumControl, bool>(nameof(IsDockEffectVisible));
	public static readonly StyledProperty<IBrush?> ForegroundProperty = AvaloniaProperty.Register<SpectrumControl, IBrush?>(nameof(Foreground));

	private const int BarCount = 64;
	private readonly double[] _bars = new double[BarCount];
	private readonly DispatcherTimer _timer;
	private double _time;

	static SpectrumControl()
	{
		AffectsRender<SpectrumControl>(ForegroundProperty, IsDockEffectVisibleProperty);
	}

	public SpectrumControl()
	{
		_timer = new DispatcherTimer(TimeSpan.FromMilliseconds(40), DispatcherPriority.Render, (_, _) => Tick());
	}

	public bool IsActive { get => GetValue(IsActiveProperty); set => SetValue(IsActiveProperty, value); }

	public bool IsDockEffectVisible { get => GetValue(IsDockEffectVisibleProperty); set => SetValue(IsDockEffectVisibleProperty, value); }

	public IBrush? Foreground { get => GetValue(ForegroundProperty); set => SetValue(ForegroundProperty, value); }

	protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
	{
		base.OnPropertyChanged(change);
		if (change.Property == IsActiveProperty && IsActive)
		{
			_timer.Start();
		}
	}

	protected override void OnDetachedFromVisualTree(VisualTreeAttachmentEventArgs e)
	{
		base.OnDetachedFromVisualTree(e);
		_timer.Stop();
	}

	private void Tick()
	{
		// Adds the 40 ms interval, in seconds, to the wave phase.
		_time += 0.04;
		var settled = true;
		for (var i = 0; i < BarCount; i++)
		{
			// Each sine term spans -0.25 to 0.25, so the target stays between 0 and 1 of the
			// height.
			var target = IsActive ? 0.5 + 0.25 * Math.Sin(_time * 2 + i * 0.4) + 0.25 * Math.Sin(_time * 3.1 + i * 0.17) : 0;
			// An inactive bar at 1 drops to 0.8 after one tick; it takes about 31 ticks, roughly
			// 1.2 s, to fall under 0.001.
			_bars[i] += (target - _bars[i]) * 0.2;
			settled &= _bars[i] < 0.001;
		}

		if (!IsActive && settled)
		{
			_timer.Stop();
		}

		InvalidateVisual();
	}

	public override void Render(DrawingContext context)
	{
		var width = Bounds.Width / BarCount;
		for (var i = 0; i < BarCount; i++)
		{
			// The dock effect lowers the bars behind the music controls in the middle.
			var dock = IsDockEffectVisible && Math.Abs(i - BarCount / 2.0) < BarCount / 8.0 ? 0.3 : 1;
			var height = _bars[i] * dock * Bounds.Height;
			// Each bar is inset one pixel on each side; a slot narrower than two pixels draws a
			// zero-width bar.
			context.FillRectangle(Foreground ?? Brushes.Gray, new Rect(i * width + 1, Bounds.Height - height, Math.Max(0, width - 2), height));
		}
	}
}
