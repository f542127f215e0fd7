/*
 * Overview: Closes the dialog by writing false to IsDialogOpen when the user presses the
 * template's overlay panel or hits Escape anywhere in the window. This happens only when the
 * dialog is open, active, not busy and cancel-enabled, and the trigger that fired is enabled. The
 * overlay handler is hooked when the template is applied. The Escape handler is added to the
 * top-level when the control joins the visual tree and removed when it leaves. On each resize the
 * control sets the :fullscreen and :compact pseudo-classes that its styles react to.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;

namespace GalvaRen.Fluent.Controls;

/// <summary>
/// Hosts a dialog page over a dimmed overlay; pressing the overlay or Escape cancels it where the page allows.
/// </summary>
public class Dialog : ContentControl
{
	/// <summary>
	/// Binds two-way by default, so when CancelIf closes the dialog the false value flows back to
	/// the bound source.
	/// </summary>
	public static readonly StyledProperty<bool> IsDialogOpenProperty = AvaloniaProperty.Register<Dialog, bool>(nameof(IsDialogOpen), defaultBindingMode: Avalonia.Data.BindingMode.TwoWay);
	public static readonly StyledProperty<bool> ShowAlertProperty = AvaloniaProperty.Register<Dialog, bool>(nameof(ShowAlert), defaultBindingMode: Avalonia.Data.BindingMode.TwoWay);
	/// <summary>
	/// CancelIf requires IsActive and IsCancelEnabled to be true and IsBusy to be false. Because
	/// all three default to false, nothing can cancel the dialog until IsActive and IsCancelEnabled
	/// are set.
	/// </summary>
	public static readonly StyledProperty<bool> IsActiveProperty = AvaloniaProperty.Register<Dialog, bool>(nameof(IsActive));
	public static readonly StyledProperty<bool> IsBusyProperty = AvaloniaProperty.Register<Dialog, bool>(nameof(IsBusy));
	public static readonly StyledProperty<bool> IsBackEnabledProperty = AvaloniaProperty.Register<Dialog, bool>(nameof(IsBackEnabled));
	public static readonly StyledProperty<bool> IsCancelEnabledProperty = AvaloniaProperty.Register<Dialog, bool>(nameof(IsCancelEnabled));
	/// <summary>
	/// Both triggers default to true. So, unless turned off, an overlay press or Escape cancels the
	/// dialog as soon as CancelIf's other conditions hold.
	/// </summary>
	public static readonly StyledProperty<bool> EnableCancelOnPressedProperty = AvaloniaProperty.Register<Dialog, bool>(nameof(EnableCancelOnPressed), true);
	public static readonly StyledProperty<bool> EnableCancelOnEscapeProperty = AvaloniaProperty.Register<Dialog, bool>(nameof(EnableCancelOnEscape), true);
	/// <summary>
	/// Left at NaN, either width or height threshold makes OnSizeChanged set :compact.
	/// </summary>
	public static readonly StyledProperty<double> IncreasedWidthThresholdProperty = AvaloniaProperty.Register<Dialog, double>(nameof(IncreasedWidthThreshold), double.NaN);
	public static readonly StyledProperty<double> IncreasedHeightThresholdProperty = AvaloniaProperty.Register<Dialog, double>(nameof(IncreasedHeightThreshold), double.NaN);
	/// <summary>
	/// NaN compares false with every height, so by default the dialog is never :fullscreen. With a
	/// threshold of 500, a height of 400 sets :fullscreen.
	/// </summary>
	public static readonly StyledProperty<double> FullScreenHeightThresholdProperty = AvaloniaProperty.Register<Dialog, double>(nameof(FullScreenHeightThreshold), double.NaN);
	public static readonly StyledProperty<double> MaxContentWidthProperty = AvaloniaProperty.Register<Dialog, double>(nameof(MaxContentWidth), double.PositiveInfinity);
	public static readonly StyledProperty<double> MaxContentHeightProperty = AvaloniaProperty.Register<Dialog, double>(nameof(MaxContentHeight), double.PositiveInfinity);

	public bool IsDialogOpen { get => GetValue(IsDialogOpenProperty); set => SetValue(IsDialogOpenProperty, value); }

	public bool ShowAlert { get => GetValue(ShowAlertProperty); set => SetValue(ShowAlertProperty, value); }

	public bool IsActive { get => GetValue(IsActiveProperty); set => SetValue(IsActiveProperty, value); }

	public bool IsBusy { get => GetValue(IsBusyProperty); set => SetValue(IsBusyProperty, value); }

	public bool IsBackEnabled { get => GetValue(IsBackEnabledProperty); set => SetValue(IsBackEnabledProperty, value); }

	public bool IsCancelEnabled { get => GetValue(IsCancelEnabledProperty); set => SetValue(IsCancelEnabledProperty, value); }

	public bool EnableCancelOnPressed { get => GetValue(EnableCancelOnPressedProperty); set => SetValue(EnableCancelOnPressedProperty, value); }

	public bool EnableCancelOnEscape { get => GetValue(EnableCancelOnEscapeProperty); set => SetValue(EnableCancelOnEscapeProperty, value); }

	public double IncreasedWidthThreshold { get => GetValue(IncreasedWidthThresholdProperty); set => SetValue(IncreasedWidthThresholdProperty, value); }

	public double IncreasedHeightThreshold { get => GetValue(IncreasedHeightThresholdProperty); set => SetValue(IncreasedHeightThresholdProperty, value); }

	public double FullScreenHeightThreshold { get => GetValue(FullScreenHeightThresholdProperty); set => SetValue(FullScreenHeightThresholdProperty, value); }

	public double MaxContentWidth { get => GetValue(MaxContentWidthProperty); set => SetValue(MaxContentWidthProperty, value); }

	public double MaxContentHeight { get => GetValue(MaxContentHeightProperty); set => SetValue(MaxContentHeightProperty, value); }

	/// <summary>
	/// The template must contain a Panel named PART_Overlay; if it doesn't, the null-forgiving Find
	/// throws. A re-applied template subscribes on its new panel.
	/// </summary>
	protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
	{
		base.OnApplyTemplate(e);
		// The event arguments are ignored, so a press with any pointer button on the overlay
		// counts.
		e.NameScope.Find<Panel>("PART_Overlay")!.PointerPressed += (_, _) => CancelIf(EnableCancelOnPressed);
	}

	protected override void OnAttachedToVisualTree(VisualTreeAttachmentEventArgs e)
	{
		base.OnAttachedToVisualTree(e);
		// Tunnel routing gives the top-level the key before the focused control inside the dialog
		// does. So Escape still cancels while a text box has focus, and marking it handled keeps
		// that control from seeing it.
		TopLevel.GetTopLevel(this)?.AddHandler(KeyDownEvent, OnTopLevelKeyDown, RoutingStrategies.Tunnel);
	}

	protected override void OnDetachedFromVisualTree(VisualTreeAttachmentEventArgs e)
	{
		base.OnDetachedFromVisualTree(e);
		// Unhooking here stops a dialog that has left the visual tree from reacting to Escape. It
		// also drops the top-level's reference to this control through the handler.
		TopLevel.GetTopLevel(this)?.RemoveHandler(KeyDownEvent, OnTopLevelKeyDown);
	}

	protected override void OnSizeChanged(SizeChangedEventArgs e)
	{
		base.OnSizeChanged(e);
		// These pseudo-classes are recomputed only on a size change. Changing a threshold property
		// alone does not refresh them.
		PseudoClasses.Set(":fullscreen", e.NewSize.Height < FullScreenHeightThreshold);
		// A dialog given no size thresholds is a compact one that takes the size of its content.
		PseudoClasses.Set(":compact", double.IsNaN(IncreasedWidthThreshold) || double.IsNaN(IncreasedHeightThreshold));
	}

	private void OnTopLevelKeyDown(object? sender, KeyEventArgs e)
	{
		// IsDialogOpen is checked first, so a closed dialog lets Escape pass untouched. When
		// CancelIf refuses, the key stays unhandled for other handlers to use.
		if (e.Key == Key.Escape && IsDialogOpen && CancelIf(EnableCancelOnEscape))
		{
			e.Handled = true;
		}
	}

	/// <summary>
	/// Returns true only when it actually closed the dialog. Escape is marked handled only in that
	/// case, while the overlay handler ignores the result.
	/// </summary>
	private bool CancelIf(bool enabled)
	{
		// Any one of these failing blocks the cancel: the trigger is disabled, the dialog is
		// already closed, cancel is not enabled, work is in progress, or the dialog isn't active.
		if (!enabled || !IsDialogOpen || !IsCancelEnabled || IsBusy || !IsActive)
		{
			return false;
		}

		IsDialogOpen = false;
		return true;
	}
}
