using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Media;

namespace GalvaRen.Fluent.Controls;

/// <summary>
/// Overview: Draws, in Render, a filled area under a polyline of points, two axis lines, per-point
/// labels, two titles and an optional vertical cursor, working straight from the styled properties
/// with no cached layout. Every point comes from XOf and YOf: X is placed by index or by value
/// according to XAxisPlotMode, and Y is scaled against the largest value, both inside Area, which
/// is the bounds minus AreaMargin. A pointer press, or a drag with the left button held, goes
/// through MoveCursor. MoveCursor turns the pointer's X into an interpolated X value and writes it
/// to XAxisCurrentValue; the re-render that follows places the cursor with XOfValue. Only the first
/// Count pairs of X and Y values are plotted.
/// </summary>
public enum AxisPlotMode
{
	/// <summary>
	/// XOf reads this. With this value, points sit at equal steps by index whatever their X values
	/// are.
	/// </summary>
	EvenlySpaced,
	/// <summary>
	/// XOf reads this too. With this value, each point sits in proportion to where its X value
	/// falls between the smallest and largest X value.
	/// </summary>
	Normal
}

/// <summary>
/// Type of the X and Y label and title alignment properties. Auto is their default.
/// </summary>
public enum LabelAlignment
{
	Auto,
	Left,
	Center,
	Right
}

/// <summary>
/// A line chart of Y values over X values with a filled area, labelled axes and a cursor the pointer moves
/// along the X axis (XAxisCurrentValue, interpolated between the X values).
/// </summary>
public class LineChart : Control
{
	/// <summary>
	/// Drawn centred under the point with the same index. Entries past Count are never read, and a
	/// shorter list simply stops labelling.
	/// </summary>
	public static readonly StyledProperty<IList<string>?> XAxisLabelsProperty = AvaloniaProperty.Register<LineChart, IList<string>?>(nameof(XAxisLabels), null);
	/// <summary>
	/// Paired with points by index, not with any fixed scale. Label i is drawn left of the plot
	/// area, level with point i's height.
	/// </summary>
	public static readonly StyledProperty<IList<string>?> YAxisLabelsProperty = AvaloniaProperty.Register<LineChart, IList<string>?>(nameof(YAxisLabels), null);
	/// <summary>
	/// Read for Normal placement and for the cursor. Both MoveCursor and XOfValue interpolate
	/// between neighbouring entries, and XOfValue expects them in ascending order.
	/// </summary>
	public static readonly StyledProperty<IList<double>?> XAxisValuesProperty = AvaloniaProperty.Register<LineChart, IList<double>?>(nameof(XAxisValues), null);
	/// <summary>
	/// Plotted from the area's bottom edge, which stands for 0, up to the largest of the first
	/// Count values, which touches the top edge.
	/// </summary>
	public static readonly StyledProperty<IList<double>?> YAxisValuesProperty = AvaloniaProperty.Register<LineChart, IList<double>?>(nameof(YAxisValues), null);
	/// <summary>
	/// Binds two-way by default, so a cursor moved by the pointer writes its value back to the
	/// bound source.
	/// </summary>
	public static readonly StyledProperty<double> XAxisCurrentValueProperty = AvaloniaProperty.Register<LineChart, double>(nameof(XAxisCurrentValue), 0, defaultBindingMode: BindingMode.TwoWay);
	/// <summary>
	/// Gates both the cursor's drawing and MoveCursor. With it false, pointer input changes
	/// nothing.
	/// </summary>
	public static readonly StyledProperty<bool> EnableCursorProperty = AvaloniaProperty.Register<LineChart, bool>(nameof(EnableCursor), false);
	public static readonly StyledProperty<AxisPlotMode> XAxisPlotModeProperty = AvaloniaProperty.Register<LineChart, AxisPlotMode>(nameof(XAxisPlotMode), AxisPlotMode.EvenlySpaced);
	/// <summary>
	/// Each value goes through log10(max(1, v)) before scaling. So 1 and anything below it land on
	/// the bottom edge, and 10 reaches a third of the height when the largest value is 1000.
	/// </summary>
	public static readonly StyledProperty<bool> YAxisLogarithmicScaleProperty = AvaloniaProperty.Register<LineChart, bool>(nameof(YAxisLogarithmicScale), false);
	public static readonly StyledProperty<IBrush?> AreaFillProperty = AvaloniaProperty.Register<LineChart, IBrush?>(nameof(AreaFill), null);
	public static readonly StyledProperty<IBrush?> AreaStrokeProperty = AvaloniaProperty.Register<LineChart, IBrush?>(nameof(AreaStroke), null);
	/// <summary>
	/// Shrinks the bounds into the plot area. The room it leaves is where Y labels (drawn left of
	/// the area) and X labels (drawn below it) end up.
	/// </summary>
	public static readonly StyledProperty<Thickness> AreaMarginProperty = AvaloniaProperty.Register<LineChart, Thickness>(nameof(AreaMargin), default);
	public static readonly StyledProperty<double> AreaStrokeThicknessProperty = AvaloniaProperty.Register<LineChart, double>(nameof(AreaStrokeThickness), 1);
	public static readonly StyledProperty<PenLineCap> AreaStrokeLineCapProperty = AvaloniaProperty.Register<LineChart, PenLineCap>(nameof(AreaStrokeLineCap), PenLineCap.Flat);
	/// <summary>
	/// Below this width or height, or below 1 pixel even when these stay at 0, Render draws only
	/// the background and the border.
	/// </summary>
	public static readonly StyledProperty<double> AreaMinViableWidthProperty = AvaloniaProperty.Register<LineChart, double>(nameof(AreaMinViableWidth), 0);
	public static readonly StyledProperty<double> AreaMinViableHeightProperty = AvaloniaProperty.Register<LineChart, double>(nameof(AreaMinViableHeight), 0);
	public static readonly StyledProperty<IBrush?> CursorStrokeProperty = AvaloniaProperty.Register<LineChart, IBrush?>(nameof(CursorStroke), null);
	public static readonly StyledProperty<double> CursorStrokeThicknessProperty = AvaloniaProperty.Register<LineChart, double>(nameof(CursorStrokeThickness), 1);
	public static readonly StyledProperty<PenLineCap> CursorStrokeLineCapProperty = AvaloniaProperty.Register<LineChart, PenLineCap>(nameof(CursorStrokeLineCap), PenLineCap.Flat);
	/// <summary>
	/// The border is drawn around the whole bounds, not the deflated plot area, and only when a
	/// brush is set and the thickness is above 0.
	/// </summary>
	public static readonly StyledProperty<IBrush?> BorderBrushProperty = AvaloniaProperty.Register<LineChart, IBrush?>(nameof(BorderBrush), null);
	public static readonly StyledProperty<double> BorderThicknessProperty = AvaloniaProperty.Register<LineChart, double>(nameof(BorderThickness), 0);
	public static readonly StyledProperty<double> BorderRadiusXProperty = AvaloniaProperty.Register<LineChart, double>(nameof(BorderRadiusX), 0);
	public static readonly StyledProperty<double> BorderRadiusYProperty = AvaloniaProperty.Register<LineChart, double>(nameof(BorderRadiusY), 0);
	public static readonly StyledProperty<Point> XAxisOffsetProperty = AvaloniaProperty.Register<LineChart, Point>(nameof(XAxisOffset), default);
	public static readonly StyledProperty<double> XAxisOpacityProperty = AvaloniaProperty.Register<LineChart, double>(nameof(XAxisOpacity), 1);
	public static readonly StyledProperty<IBrush?> XAxisStrokeProperty = AvaloniaProperty.Register<LineChart, IBrush?>(nameof(XAxisStroke), null);
	public static readonly StyledProperty<double> XAxisStrokeThicknessProperty = AvaloniaProperty.Register<LineChart, double>(nameof(XAxisStrokeThickness), 1);
	public static readonly StyledProperty<double> XAxisArrowSizeProperty = AvaloniaProperty.Register<LineChart, double>(nameof(XAxisArrowSize), 0);
	public static readonly StyledProperty<double> XAxisMinViableWidthProperty = AvaloniaProperty.Register<LineChart, double>(nameof(XAxisMinViableWidth), 0);
	public static readonly StyledProperty<double> XAxisMinViableHeightProperty = AvaloniaProperty.Register<LineChart, double>(nameof(XAxisMinViableHeight), 0);
	public static readonly StyledProperty<IBrush?> XAxisLabelForegroundProperty = AvaloniaProperty.Register<LineChart, IBrush?>(nameof(XAxisLabelForeground), null);
	public static readonly StyledProperty<double> XAxisLabelOpacityProperty = AvaloniaProperty.Register<LineChart, double>(nameof(XAxisLabelOpacity), 1);
	public static readonly StyledProperty<double> XAxisLabelAngleProperty = AvaloniaProperty.Register<LineChart, double>(nameof(XAxisLabelAngle), 0);
	public static readonly StyledProperty<Point> XAxisLabelOffsetProperty = AvaloniaProperty.Register<LineChart, Point>(nameof(XAxisLabelOffset), default);
	public static readonly StyledProperty<LabelAlignment> XAxisLabelAlignmentProperty = AvaloniaProperty.Register<LineChart, LabelAlignment>(nameof(XAxisLabelAlignment), LabelAlignment.Auto);
	public static readonly StyledProperty<FontFamily> XAxisLabelFontFamilyProperty = AvaloniaProperty.Register<LineChart, FontFamily>(nameof(XAxisLabelFontFamily), FontFamily.Default);
	public static readonly StyledProperty<FontStyle> XAxisLabelFontStyleProperty = AvaloniaProperty.Register<LineChart, FontStyle>(nameof(XAxisLabelFontStyle), FontStyle.Normal);
	public static readonly StyledProperty<FontWeight> XAxisLabelFontWeightProperty = AvaloniaProperty.Register<LineChart, FontWeight>(nameof(XAxisLabelFontWeight), FontWeight.Normal);
	public static readonly StyledProperty<double> XAxisLabelFontSizeProperty = AvaloniaProperty.Register<LineChart, double>(nameof(XAxisLabelFontSize), 12);
	public static readonly StyledProperty<IBrush?> XAxisTitleForegroundProperty = AvaloniaProperty.Register<LineChart, IBrush?>(nameof(XAxisTitleForeground), null);
	public static readonly StyledProperty<double> XAxisTitleOpacityProperty = AvaloniaProperty.Register<LineChart, double>(nameof(XAxisTitleOpacity), 1);
	public static readonly StyledProperty<double> XAxisTitleAngleProperty = AvaloniaProperty.Register<LineChart, double>(nameof(XAxisTitleAngle), 0);
	public static readonly StyledProperty<Point> XAxisTitleOffsetProperty = AvaloniaProperty.Register<LineChart, Point>(nameof(XAxisTitleOffset), default);
	public static readonly StyledProperty<LabelAlignment> XAxisTitleAlignmentProperty = AvaloniaProperty.Register<LineChart, LabelAlignment>(nameof(XAxisTitleAlignment), LabelAlignment.Auto);
	public static readonly StyledProperty<FontFamily> XAxisTitleFontFamilyProperty = AvaloniaProperty.Register<LineChart, FontFamily>(nameof(XAxisTitleFontFamily), FontFamily.Default);
	public static readonly StyledProperty<FontStyle> XAxisTitleFontStyleProperty = AvaloniaProperty.Register<LineChart, FontStyle>(nameof(XAxisTitleFontStyle), FontStyle.Normal);
	public static readonly StyledProperty<FontWeight> XAxisTitleFontWeightProperty = AvaloniaProperty.Register<LineChart, FontWeight>(nameof(XAxisTitleFontWeight), FontWeight.Normal);
	public static readonly StyledProperty<double> XAxisTitleFontSizeProperty = AvaloniaProperty.Register<LineChart, double>(nameof(XAxisTitleFontSize), 12);
	/// <summary>
	/// Drawn without rotation, 8 pixels in from the plot area's top-left corner, so it sits inside
	/// the plot.
	/// </summary>
	public static readonly StyledProperty<string?> XAxisTitleProperty = AvaloniaProperty.Register<LineChart, string?>(nameof(XAxisTitle), null);
	public static readonly StyledProperty<Size> XAxisTitleSizeProperty = AvaloniaProperty.Register<LineChart, Size>(nameof(XAxisTitleSize), default);
	public static readonly StyledProperty<Point> YAxisOffsetProperty = AvaloniaProperty.Register<LineChart, Point>(nameof(YAxisOffset), default);
	public static readonly StyledProperty<double> YAxisOpacityProperty = AvaloniaProperty.Register<LineChart, double>(nameof(YAxisOpacity), 1);
	public static readonly StyledProperty<IBrush?> YAxisStrokeProperty = AvaloniaProperty.Register<LineChart, IBrush?>(nameof(YAxisStroke), null);
	public static readonly StyledProperty<double> YAxisStrokeThicknessProperty = AvaloniaProperty.Register<LineChart, double>(nameof(YAxisStrokeThickness), 1);
	public static readonly StyledProperty<double> YAxisArrowSizeProperty = AvaloniaProperty.Register<LineChart, double>(nameof(YAxisArrowSize), 0);
	public static readonly StyledProperty<double> YAxisMinViableWidthProperty = AvaloniaProperty.Register<LineChart, double>(nameof(YAxisMinViableWidth), 0);
	public static readonly StyledProperty<double> YAxisMinViableHeightProperty = AvaloniaProperty.Register<LineChart, double>(nameof(YAxisMinViableHeight), 0);
	public static readonly StyledProperty<IBrush?> YAxisLabelForegroundProperty = AvaloniaProperty.Register<LineChart, IBrush?>(nameof(YAxisLabelForeground), null);
	public static readonly StyledProperty<double> YAxisLabelOpacityProperty = AvaloniaProperty.Register<LineChart, double>(nameof(YAxisLabelOpacity), 1);
	public static readonly StyledProperty<double> YAxisLabelAngleProperty = AvaloniaProperty.Register<LineChart, double>(nameof(YAxisLabelAngle), 0);
	public static readonly StyledProperty<Point> YAxisLabelOffsetProperty = AvaloniaProperty.Register<LineChart, Point>(nameof(YAxisLabelOffset), default);
	public static readonly StyledProperty<LabelAlignment> YAxisLabelAlignmentProperty = AvaloniaProperty.Register<LineChart, LabelAlignment>(nameof(YAxisLabelAlignment), LabelAlignment.Auto);
	public static readonly StyledProperty<FontFamily> YAxisLabelFontFamilyProperty = AvaloniaProperty.Register<LineChart, FontFamily>(nameof(YAxisLabelFontFamily), FontFamily.Default);
	public static readonly StyledProperty<FontStyle> YAxisLabelFontStyleProperty = AvaloniaProperty.Register<LineChart, FontStyle>(nameof(YAxisLabelFontStyle), FontStyle.Normal);
	public static readonly StyledProperty<FontWeight> YAxisLabelFontWeightProperty = AvaloniaProperty.Register<LineChart, FontWeight>(nameof(YAxisLabelFontWeight), FontWeight.Normal);
	public static readonly StyledProperty<double> YAxisLabelFontSizeProperty = AvaloniaProperty.Register<LineChart, double>(nameof(YAxisLabelFontSize), 12);
	public static readonly StyledProperty<IBrush?> YAxisTitleForegroundProperty = AvaloniaProperty.Register<LineChart, IBrush?>(nameof(YAxisTitleForeground), null);
	public static readonly StyledProperty<double> YAxisTitleOpacityProperty = AvaloniaProperty.Register<LineChart, double>(nameof(YAxisTitleOpacity), 1);
	public static readonly StyledProperty<double> YAxisTitleAngleProperty = AvaloniaProperty.Register<LineChart, double>(nameof(YAxisTitleAngle), 0);
	public static readonly StyledProperty<Point> YAxisTitleOffsetProperty = AvaloniaProperty.Register<LineChart, Point>(nameof(YAxisTitleOffset), default);
	public static readonly StyledProperty<LabelAlignment> YAxisTitleAlignmentProperty = AvaloniaProperty.Register<LineChart, LabelAlignment>(nameof(YAxisTitleAlignment), LabelAlignment.Auto);
	public static readonly StyledProperty<FontFamily> YAxisTitleFontFamilyProperty = AvaloniaProperty.Register<LineChart, FontFamily>(nameof(YAxisTitleFontFamily), FontFamily.Default);
	public static readonly StyledProperty<FontStyle> YAxisTitleFontStyleProperty = AvaloniaProperty.Register<LineChart, FontStyle>(nameof(YAxisTitleFontStyle), FontStyle.Normal);
	public static readonly StyledProperty<FontWeight> YAxisTitleFontWeightProperty = AvaloniaProperty.Register<LineChart, FontWeight>(nameof(YAxisTitleFontWeight), FontWeight.Normal);
	public static readonly StyledProperty<double> YAxisTitleFontSizeProperty = AvaloniaProperty.Register<LineChart, double>(nameof(YAxisTitleFontSize), 12);
	/// <summary>
	/// Drawn rotated to read bottom-to-top, to the left of the plot area and centred on its height.
	/// </summary>
	public static readonly StyledProperty<string?> YAxisTitleProperty = AvaloniaProperty.Register<LineChart, string?>(nameof(YAxisTitle), null);
	public static readonly StyledProperty<Size> YAxisTitleSizeProperty = AvaloniaProperty.Register<LineChart, Size>(nameof(YAxisTitleSize), default);

	/// <summary>
	/// AffectsRender invalidates the visual whenever any of these properties is given a new value.
	/// Changing a list's contents in place raises no property change, so a new list must be
	/// assigned for the chart to redraw.
	/// </summary>
	static LineChart()
	{
		AffectsRender<LineChart>(XAxisLabelsProperty, YAxisLabelsProperty, XAxisValuesProperty, YAxisValuesProperty, XAxisCurrentValueProperty, EnableCursorProperty, XAxisPlotModeProperty, YAxisLogarithmicScaleProperty, AreaFillProperty, AreaStrokeProperty, AreaMarginProperty, AreaStrokeThicknessProperty, AreaStrokeLineCapProperty, AreaMinViableWidthProperty, AreaMinViableHeightProperty, CursorStrokeProperty, CursorStrokeThicknessProperty, CursorStrokeLineCapProperty, BorderBrushProperty, BorderThicknessProperty, BorderRadiusXProperty, BorderRadiusYProperty, XAxisOffsetProperty, XAxisOpacityProperty, XAxisStrokeProperty, XAxisStrokeThicknessProperty, XAxisArrowSizeProperty, XAxisMinViableWidthProperty, XAxisMinViableHeightProperty, XAxisLabelForegroundProperty, XAxisLabelOpacityProperty, XAxisLabelAngleProperty, XAxisLabelOffsetProperty, XAxisLabelAlignmentProperty, XAxisLabelFontFamilyProperty, XAxisLabelFontStyleProperty, XAxisLabelFontWeightProperty, XAxisLabelFontSizeProperty, XAxisTitleForegroundProperty, XAxisTitleOpacityProperty, XAxisTitleAngleProperty, XAxisTitleOffsetProperty, XAxisTitleAlignmentProperty, XAxisTitleFontFamilyProperty, XAxisTitleFontStyleProperty, XAxisTitleFontWeightProperty, XAxisTitleFontSizeProperty, XAxisTitleProperty, XAxisTitleSizeProperty, YAxisOffsetProperty, YAxisOpacityProperty, YAxisStrokeProperty, YAxisStrokeThicknessProperty, YAxisArrowSizeProperty, YAxisMinViableWidthProperty, YAxisMinViableHeightProperty, YAxisLabelForegroundProperty, YAxisLabelOpacityProperty, YAxisLabelAngleProperty, YAxisLabelOffsetProperty, YAxisLabelAlignmentProperty, YAxisLabelFontFamilyProperty, YAxisLabelFontStyleProperty, YAxisLabelFontWeightProperty, YAxisLabelFontSizeProperty, YAxisTitleForegroundProperty, YAxisTitleOpacityProperty, YAxisTitleAngleProperty, YAxisTitleOffsetProperty, YAxisTitleAlignmentProperty, YAxisTitleFontFamilyProperty, YAxisTitleFontStyleProperty, YAxisTitleFontWeightProperty, YAxisTitleFontSizeProperty, YAxisTitleProperty, YAxisTitleSizeProperty);
	}

	public IList<string>? XAxisLabels { get => GetValue(XAxisLabelsProperty); set => SetValue(XAxisLabelsProperty, value); }
	public IList<string>? YAxisLabels { get => GetValue(YAxisLabelsProperty); set => SetValue(YAxisLabelsProperty, value); }
	public IList<double>? XAxisValues { get => GetValue(XAxisValuesProperty); set => SetValue(XAxisValuesProperty, value); }
	public IList<double>? YAxisValues { get => GetValue(YAxisValuesProperty); set => SetValue(YAxisValuesProperty, value); }
	public double XAxisCurrentValue { get => GetValue(XAxisCurrentValueProperty); set => SetValue(XAxisCurrentValueProperty, value); }
	public bool EnableCursor { get => GetValue(EnableCursorProperty); set => SetValue(EnableCursorProperty, value); }
	public AxisPlotMode XAxisPlotMode { get => GetValue(XAxisPlotModeProperty); set => SetValue(XAxisPlotModeProperty, value); }
	public bool YAxisLogarithmicScale { get => GetValue(YAxisLogarithmicScaleProperty); set => SetValue(YAxisLogarithmicScaleProperty, value); }
	public IBrush? AreaFill { get => GetValue(AreaFillProperty); set => SetValue(AreaFillProperty, value); }
	public IBrush? AreaStroke { get => GetValue(AreaStrokeProperty); set => SetValue(AreaStrokeProperty, value); }
	public Thickness AreaMargin { get => GetValue(AreaMarginProperty); set => SetValue(AreaMarginProperty, value); }
	public double AreaStrokeThickness { get => GetValue(AreaStrokeThicknessProperty); set => SetValue(AreaStrokeThicknessProperty, value); }
	public PenLineCap AreaStrokeLineCap { get => GetValue(AreaStrokeLineCapProperty); set => SetValue(AreaStrokeLineCapProperty, value); }
	public double AreaMinViableWidth { get => GetValue(AreaMinViableWidthProperty); set => SetValue(AreaMinViableWidthProperty, value); }
	public double AreaMinViableHeight { get => GetValue(AreaMinViableHeightProperty); set => SetValue(AreaMinViableHeightProperty, value); }
	public IBrush? CursorStroke { get => GetValue(CursorStrokeProperty); set => SetValue(CursorStrokeProperty, value); }
	public double CursorStrokeThickness { get => GetValue(CursorStrokeThicknessProperty); set => SetValue(CursorStrokeThicknessProperty, value); }
	public PenLineCap CursorStrokeLineCap { get => GetValue(CursorStrokeLineCapProperty); set => SetValue(CursorStrokeLineCapProperty, value); }
	public IBrush? BorderBrush { get => GetValue(BorderBrushProperty); set => SetValue(BorderBrushProperty, value); }
	public double BorderThickness { get => GetValue(BorderThicknessProperty); set => SetValue(BorderThicknessProperty, value); }
	public double BorderRadiusX { get => GetValue(BorderRadiusXProperty); set => SetValue(BorderRadiusXProperty, value); }
	public double BorderRadiusY { get => GetValue(BorderRadiusYProperty); set => SetValue(BorderRadiusYProperty, value); }
	public Point XAxisOffset { get => GetValue(XAxisOffsetProperty); set => SetValue(XAxisOffsetProperty, value); }
	public double XAxisOpacity { get => GetValue(XAxisOpacityProperty); set => SetValue(XAxisOpacityProperty, value); }
	public IBrush? XAxisStroke { get => GetValue(XAxisStrokeProperty); set => SetValue(XAxisStrokeProperty, value); }
	public double XAxisStrokeThickness { get => GetValue(XAxisStrokeThicknessProperty); set => SetValue(XAxisStrokeThicknessProperty, value); }
	public double XAxisArrowSize { get => GetValue(XAxisArrowSizeProperty); set => SetValue(XAxisArrowSizeProperty, value); }
	public double XAxisMinViableWidth { get => GetValue(XAxisMinViableWidthProperty); set => SetValue(XAxisMinViableWidthProperty, value); }
	public double XAxisMinViableHeight { get => GetValue(XAxisMinViableHeightProperty); set => SetValue(XAxisMinViableHeightProperty, value); }
	public IBrush? XAxisLabelForeground { get => GetValue(XAxisLabelForegroundProperty); set => SetValue(XAxisLabelForegroundProperty, value); }
	public double XAxisLabelOpacity { get => GetValue(XAxisLabelOpacityProperty); set => SetValue(XAxisLabelOpacityProperty, value); }
	public double XAxisLabelAngle { get => GetValue(XAxisLabelAngleProperty); set => SetValue(XAxisLabelAngleProperty, value); }
	public Point XAxisLabelOffset { get => GetValue(XAxisLabelOffsetProperty); set => SetValue(XAxisLabelOffsetProperty, value); }
	public LabelAlignment XAxisLabelAlignment { get => GetValue(XAxisLabelAlignmentProperty); set => SetValue(XAxisLabelAlignmentProperty, value); }
	public FontFamily XAxisLabelFontFamily { get => GetValue(XAxisLabelFontFamilyProperty); set => SetValue(XAxisLabelFontFamilyProperty, value); }
	public FontStyle XAxisLabelFontStyle { get => GetValue(XAxisLabelFontStyleProperty); set => SetValue(XAxisLabelFontStyleProperty, value); }
	public FontWeight XAxisLabelFontWeight { get => GetValue(XAxisLabelFontWeightProperty); set => SetValue(XAxisLabelFontWeightProperty, value); }
	public double XAxisLabelFontSize { get => GetValue(XAxisLabelFontSizeProperty); set => SetValue(XAxisLabelFontSizeProperty, value); }
	public IBrush? XAxisTitleForeground { get => GetValue(XAxisTitleForegroundProperty); set => SetValue(XAxisTitleForegroundProperty, value); }
	public double XAxisTitleOpacity { get => GetValue(XAxisTitleOpacityProperty); set => SetValue(XAxisTitleOpacityProperty, value); }
	public double XAxisTitleAngle { get => GetValue(XAxisTitleAngleProperty); set => SetValue(XAxisTitleAngleProperty, value); }
	public Point XAxisTitleOffset { get => GetValue(XAxisTitleOffsetProperty); set => SetValue(XAxisTitleOffsetProperty, value); }
	public LabelAlignment XAxisTitleAlignment { get => GetValue(XAxisTitleAlignmentProperty); set => SetValue(XAxisTitleAlignmentProperty, value); }
	public FontFamily XAxisTitleFontFamily { get => GetValue(XAxisTitleFontFamilyProperty); set => SetValue(XAxisTitleFontFamilyProperty, value); }
	public FontStyle XAxisTitleFontStyle { get => GetValue(XAxisTitleFontStyleProperty); set => SetValue(XAxisTitleFontStyleProperty, value); }
	public FontWeight XAxisTitleFontWeight { get => GetValue(XAxisTitleFontWeightProperty); set => SetValue(XAxisTitleFontWeightProperty, value); }
	public double XAxisTitleFontSize { get => GetValue(XAxisTitleFontSizeProperty); set => SetValue(XAxisTitleFontSizeProperty, value); }
	public string? XAxisTitle { get => GetValue(XAxisTitleProperty); set => SetValue(XAxisTitleProperty, value); }
	public Size XAxisTitleSize { get => GetValue(XAxisTitleSizeProperty); set => SetValue(XAxisTitleSizeProperty, value); }
	public Point YAxisOffset { get => GetValue(YAxisOffsetProperty); set => SetValue(YAxisOffsetProperty, value); }
	public double YAxisOpacity { get => GetValue(YAxisOpacityProperty); set => SetValue(YAxisOpacityProperty, value); }
	public IBrush? YAxisStroke { get => GetValue(YAxisStrokeProperty); set => SetValue(YAxisStrokeProperty, value); }
	public double YAxisStrokeThickness { get => GetValue(YAxisStrokeThicknessProperty); set => SetValue(YAxisStrokeThicknessProperty, value); }
	public double YAxisArrowSize { get => GetValue(YAxisArrowSizeProperty); set => SetValue(YAxisArrowSizeProperty, value); }
	public double YAxisMinViableWidth { get => GetValue(YAxisMinViableWidthProperty); set => SetValue(YAxisMinViableWidthProperty, value); }
	public double YAxisMinViableHeight { get => GetValue(YAxisMinViableHeightProperty); set => SetValue(YAxisMinViableHeightProperty, value); }
	public IBrush? YAxisLabelForeground { get => GetValue(YAxisLabelForegroundProperty); set => SetValue(YAxisLabelForegroundProperty, value); }
	public double YAxisLabelOpacity { get => GetValue(YAxisLabelOpacityProperty); set => SetValue(YAxisLabelOpacityProperty, value); }
	public double YAxisLabelAngle { get => GetValue(YAxisLabelAngleProperty); set => SetValue(YAxisLabelAngleProperty, value); }
	public Point YAxisLabelOffset { get => GetValue(YAxisLabelOffsetProperty); set => SetValue(YAxisLabelOffsetProperty, value); }
	public LabelAlignment YAxisLabelAlignment { get => GetValue(YAxisLabelAlignmentProperty); set => SetValue(YAxisLabelAlignmentProperty, value); }
	public FontFamily YAxisLabelFontFamily { get => GetValue(YAxisLabelFontFamilyProperty); set => SetValue(YAxisLabelFontFamilyProperty, value); }
	public FontStyle YAxisLabelFontStyle { get => GetValue(YAxisLabelFontStyleProperty); set => SetValue(YAxisLabelFontStyleProperty, value); }
	public FontWeight YAxisLabelFontWeight { get => GetValue(YAxisLabelFontWeightProperty); set => SetValue(YAxisLabelFontWeightProperty, value); }
	public double YAxisLabelFontSize { get => GetValue(YAxisLabelFontSizeProperty); set => SetValue(YAxisLabelFontSizeProperty, value); }
	public IBrush? YAxisTitleForeground { get => GetValue(YAxisTitleForegroundProperty); set => SetValue(YAxisTitleForegroundProperty, value); }
	public double YAxisTitleOpacity { get => GetValue(YAxisTitleOpacityProperty); set => SetValue(YAxisTitleOpacityProperty, value); }
	public double YAxisTitleAngle { get => GetValue(YAxisTitleAngleProperty); set => SetValue(YAxisTitleAngleProperty, value); }
	public Point YAxisTitleOffset { get => GetValue(YAxisTitleOffsetProperty); set => SetValue(YAxisTitleOffsetProperty, value); }
	public LabelAlignment YAxisTitleAlignment { get => GetValue(YAxisTitleAlignmentProperty); set => SetValue(YAxisTitleAlignmentProperty, value); }
	public FontFamily YAxisTitleFontFamily { get => GetValue(YAxisTitleFontFamilyProperty); set => SetValue(YAxisTitleFontFamilyProperty, value); }
	public FontStyle YAxisTitleFontStyle { get => GetValue(YAxisTitleFontStyleProperty); set => SetValue(YAxisTitleFontStyleProperty, value); }
	public FontWeight YAxisTitleFontWeight { get => GetValue(YAxisTitleFontWeightProperty); set => SetValue(YAxisTitleFontWeightProperty, value); }
	public double YAxisTitleFontSize { get => GetValue(YAxisTitleFontSizeProperty); set => SetValue(YAxisTitleFontSizeProperty, value); }
	public string? YAxisTitle { get => GetValue(YAxisTitleProperty); set => SetValue(YAxisTitleProperty, value); }
	public Size YAxisTitleSize { get => GetValue(YAxisTitleSizeProperty); set => SetValue(YAxisTitleSizeProperty, value); }

	/// <summary>
	/// Pairs of X and Y values: a null list counts as empty and any extra entries are ignored. For
	/// example, 5 X values with 4 Y values give 4.
	/// </summary>
	private int Count => Math.Min(XAxisValues?.Count ?? 0, YAxisValues?.Count ?? 0);

	/// <summary>
	/// Placed at the origin, not at Bounds' position. For example, a 200×100 control with a margin
	/// of 10 gives an area of (10,10) to (190,90).
	/// </summary>
	private Rect Area => new Rect(Bounds.Size).Deflate(AreaMargin);

	/// <summary>
	/// The drawing order matters because later calls paint over earlier ones: background and
	/// border, then fill, line, axes, labels, titles, and the cursor last, on top.
	/// </summary>
	public override void Render(DrawingContext context)
	{
		var area = Area;
		// A transparent brush still counts for hit testing, so presses and drags over empty parts
		// of the chart reach the pointer handlers.
		context.FillRectangle(Brushes.Transparent, new Rect(Bounds.Size));
		if (BorderBrush is { } border && BorderThickness > 0)
		{
			context.DrawRectangle(null, new Pen(border, BorderThickness), new Rect(Bounds.Size), BorderRadiusX, BorderRadiusY);
		}

		// Leaves nothing to plot, or no usable room to plot it in. Count above 0 also guarantees
		// both value lists are non-null for the code that follows.
		if (Count < 1 || area.Width < Math.Max(1, AreaMinViableWidth) || area.Height < Math.Max(1, AreaMinViableHeight))
		{
			return;
		}

		// One screen point for each index below Count. Every later step that draws by index looks
		// up its position in this list.
		var points = Enumerable.Range(0, Count).Select(i => new Point(XOf(i, area), YOf(YAxisValues![i], area))).ToList();
		// The fill is a closed shape: down to the bottom edge under the first point, through every
		// point, and down again under the last. For example, three points at x 10, 100 and 190
		// give a shape spanning x 10 to 190 above the bottom edge.
		var fill = new StreamGeometry();
		using (var g = fill.Open())
		{
			g.BeginFigure(new Point(points[0].X, area.Bottom), true);
			points.ForEach(p => g.LineTo(p));
			g.LineTo(new Point(points[^1].X, area.Bottom));
			g.EndFigure(true);
		}

		// Drawn with no pen, so the fill shape's vertical sides and bottom edge are never stroked.
		context.DrawGeometry(AreaFill, null, fill);
		// A separate open figure that only the top edge gets stroked. Outlining the fill shape
		// instead would also draw its sides and base.
		var line = new StreamGeometry();
		using (var g = line.Open())
		{
			g.BeginFigure(points[0], false);
			// The first point already starts the figure, so only the remaining points are joined
			// to it.
			points.Skip(1).ToList().ForEach(p => g.LineTo(p));
			g.EndFigure(false);
		}

		context.DrawGeometry(null, new Pen(AreaStroke, AreaStrokeThickness, lineCap: AreaStrokeLineCap), line);

		// The X axis runs along the plot area's bottom edge and the Y axis along its left edge,
		// each drawn under its own opacity.
		using (context.PushOpacity(XAxisOpacity))
		{
			context.DrawLine(new Pen(XAxisStroke, XAxisStrokeThickness), area.BottomLeft, area.BottomRight);
		}

		using (context.PushOpacity(YAxisOpacity))
		{
			context.DrawLine(new Pen(YAxisStroke, YAxisStrokeThickness), area.BottomLeft, area.TopLeft);
		}

		// Labels follow the point positions: an X label is centred on its point, 4 pixels below
		// the area, and a Y label ends 6 pixels left of the area, centred on its point's height.
		for (var i = 0; i < Count; i++)
		{
			// ElementAtOrDefault yields null past the end of a label list, and null entries are
			// skipped, so a label list may be shorter than the values.
			if (XAxisLabels?.ElementAtOrDefault(i) is { } xLabel)
			{
				DrawText(context, xLabel, XAxisLabelForeground, XAxisLabelOpacity, XAxisLabelFontFamily, XAxisLabelFontStyle, XAxisLabelFontWeight, XAxisLabelFontSize, new Point(points[i].X, area.Bottom + 4), true);
			}

			if (YAxisLabels?.ElementAtOrDefault(i) is { } yLabel)
			{
				// The text is measured first because its width and height set where it is drawn.
				var text = Text(yLabel, YAxisLabelForeground, YAxisLabelFontFamily, YAxisLabelFontStyle, YAxisLabelFontWeight, YAxisLabelFontSize);
				using (context.PushOpacity(YAxisLabelOpacity))
				{
					context.DrawText(text, new Point(area.Left - text.Width - 6, points[i].Y - text.Height / 2));
				}
			}
		}

		if (XAxisTitle is { } xTitle)
		{
			DrawText(context, xTitle, XAxisTitleForeground, XAxisTitleOpacity, XAxisTitleFontFamily, XAxisTitleFontStyle, XAxisTitleFontWeight, XAxisTitleFontSize, new Point(area.Left + 8, area.Top), false);
		}

		if (YAxisTitle is { } yTitle)
		{
			// The rotation turns the text to run upwards from its origin. The translation puts its
			// right edge 30 pixels left of the area, clamped at the control's left edge, and
			// centres it on the area's height. For example, with the area's left edge at 60 and
			// text 14 high, the text spans x 16 to 30; with the area's top at 10, its height 80
			// and text 40 wide, it spans y 30 to 70.
			var text = Text(yTitle, YAxisTitleForeground, YAxisTitleFontFamily, YAxisTitleFontStyle, YAxisTitleFontWeight, YAxisTitleFontSize);
			using (context.PushOpacity(YAxisTitleOpacity))
			using (context.PushTransform(Matrix.CreateRotation(-Math.PI / 2) * Matrix.CreateTranslation(Math.Max(0, area.Left - 30 - text.Height), area.Top + area.Height / 2 + text.Width / 2)))
			{
				context.DrawText(text, default);
			}
		}

		// The cursor is skipped without a brush. Its position is interpolated from
		// XAxisCurrentValue, so it can sit between two points.
		if (EnableCursor && CursorStroke is { } cursor)
		{
			var x = XOfValue(XAxisCurrentValue, area);
			context.DrawLine(new Pen(cursor, CursorStrokeThickness, lineCap: CursorStrokeLineCap), new Point(x, area.Top), new Point(x, area.Bottom));
		}
	}

	/// <summary>
	/// A press moves the cursor at once. Moves only follow while the left button is held, so plain
	/// hovering changes nothing.
	/// </summary>
	protected override void OnPointerPressed(PointerPressedEventArgs e)
	{
		base.OnPointerPressed(e);
		MoveCursor(e.GetPosition(this).X);
	}

	protected override void OnPointerMoved(PointerEventArgs e)
	{
		base.OnPointerMoved(e);
		if (e.GetCurrentPoint(this).Properties.IsLeftButtonPressed)
		{
			MoveCursor(e.GetPosition(this).X);
		}
	}

	/// <summary>
	/// The cursor needs at least two points, so that there is a segment to interpolate along.
	/// </summary>
	private void MoveCursor(double x)
	{
		if (!EnableCursor || Count < 2)
		{
			return;
		}

		var area = Area;
		// Maps the pointer's X to a fractional index, clamped to the first and last point; each
		// segment takes an equal share of the width. For example, with 5 points and an area 200
		// wide starting at x 10, a pointer at x 135 gives 125 / 200 × 4 = 2.5.
		var position = Math.Clamp((x - area.Left) / area.Width * (Count - 1), 0, Count - 1);
		// Capping at Count - 2 keeps index i + 1 valid when the pointer is at the far right. At
		// position 4.0 with 5 points, i becomes 3 and the fraction 1 lands exactly on the last
		// value.
		var i = Math.Min((int)position, Count - 2);
		// Interpolates linearly between neighbouring X values. SetCurrentValue leaves any binding
		// on the property in place rather than replacing it.
		SetCurrentValue(XAxisCurrentValueProperty, XAxisValues![i] + (position - i) * (XAxisValues[i + 1] - XAxisValues[i]));
	}

	/// <summary>
	/// Evenly spaced placement is left + width × i / (Count - 1), with a single point placed in the
	/// middle. Normal placement is proportional to the value between the smallest and largest X
	/// value: for example, X values 0, 10 and 40 in a width of 200 land at 0, 50 and 200. The
	/// epsilon keeps equal X values from dividing by zero, which puts all of them at the left edge.
	/// </summary>
	private double XOf(int i, Rect area) =>
		XAxisPlotMode == AxisPlotMode.EvenlySpaced || Count < 2
			? area.Left + (Count < 2 ? area.Width / 2 : area.Width * i / (Count - 1))
			: area.Left + area.Width * (XAxisValues![i] - XAxisValues.Min()) / Math.Max(double.Epsilon, XAxisValues.Max() - XAxisValues.Min());

	/// <summary>
	/// Walks the segments until one's right-hand value reaches the target, or the last segment is
	/// reached, and interpolates the screen X inside it. Values below the first X clamp to the
	/// first point and values above the last clamp to the last point. For example, with X values 0,
	/// 10 and 40, a value of 25 falls halfway through the second segment. With a single point the
	/// loop never runs and the cursor sits at that point's X.
	/// </summary>
	private double XOfValue(double value, Rect area)
	{
		for (var i = 1; i < Count; i++)
		{
			var (a, b) = (XAxisValues![i - 1], XAxisValues[i]);
			if (value <= b || i == Count - 1)
			{
				// A zero-length segment gives t = 0 instead of dividing by zero.
				var t = b == a ? 0 : Math.Clamp((value - a) / (b - a), 0, 1);
				return XOf(i - 1, area) + t * (XOf(i, area) - XOf(i - 1, area));
			}
		}

		return XOf(0, area);
	}

	/// <summary>
	/// Scales against the largest of the first Count values, measured up from the bottom edge. For
	/// example, with the bottom at 90, a height of 80 and a largest value of 200, a value of 50
	/// lands at 90 − 80 × 50 / 200 = 70. The epsilon keeps the division finite when the scaled
	/// maximum is 0, as in log mode when no value exceeds 1.
	/// </summary>
	private double YOf(double value, Rect area)
	{
		var max = YAxisValues!.Take(Count).Max();
		Func<double, double> scale = YAxisLogarithmicScale ? v => Math.Log10(Math.Max(1, v)) : v => v;
		return area.Bottom - area.Height * scale(value) / Math.Max(double.Epsilon, scale(max));
	}

	/// <summary>
	/// Without a foreground brush the text is gray. It is always laid out left-to-right in the
	/// current culture.
	/// </summary>
	private static FormattedText Text(string text, IBrush? foreground, FontFamily family, FontStyle style, FontWeight weight, double size) =>
		new(text, System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface(family, style, weight), size, foreground ?? Brushes.Gray);

	/// <summary>
	/// With centered set, the text's horizontal middle sits on at.X. Otherwise its top-left corner
	/// sits at the given point. The opacity covers only this one text.
	/// </summary>
	private static void DrawText(DrawingContext context, string text, IBrush? foreground, double opacity, FontFamily family, FontStyle style, FontWeight weight, double size, Point at, bool centered)
	{
		var formatted = Text(text, foreground, family, style, weight, size);
		using (context.PushOpacity(opacity))
		{
			context.DrawText(formatted, centered ? new Point(at.X - formatted.Width / 2, at.Y) : at);
		}
	}
}
