/*
 * Declares the styled properties for a page frame and holds no logic of its own. Every value here
 * takes effect only through whatever binds to or styles these properties.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;

namespace GalvaRen.Fluent.Controls;

/// <summary>
/// The frame of a page: header with back button, title and caption, the content, and the button row.
/// </summary>
public class ContentArea : ContentControl
{
	/// <summary>
	/// Title and Caption are typed as object, so each can hold plain text or a control.
	/// </summary>
	public static readonly StyledProperty<object?> TitleProperty = AvaloniaProperty.Register<ContentArea, object?>(nameof(Title));
	public static readonly StyledProperty<object?> CaptionProperty = AvaloniaProperty.Register<ContentArea, object?>(nameof(Caption));
	/// <summary>
	/// This flag and the other three Enable flags default to false, since they are registered
	/// without a default value.
	/// </summary>
	public static readonly StyledProperty<bool> EnableBackProperty = AvaloniaProperty.Register<ContentArea, bool>(nameof(EnableBack));
	public static readonly StyledProperty<bool> EnableCancelProperty = AvaloniaProperty.Register<ContentArea, bool>(nameof(EnableCancel));
	public static readonly StyledProperty<bool> EnableNextProperty = AvaloniaProperty.Register<ContentArea, bool>(nameof(EnableNext));
	public static readonly StyledProperty<bool> EnableSkipProperty = AvaloniaProperty.Register<ContentArea, bool>(nameof(EnableSkip));
	/// <summary>
	/// FocusNext and FocusCancel are plain flags that default to false; nothing in this class moves
	/// the focus.
	/// </summary>
	public static readonly StyledProperty<bool> FocusNextProperty = AvaloniaProperty.Register<ContentArea, bool>(nameof(FocusNext));
	public static readonly StyledProperty<bool> FocusCancelProperty = AvaloniaProperty.Register<ContentArea, bool>(nameof(FocusCancel));
	/// <summary>
	/// The default button contents are the strings "Continue", "Cancel" and "Skip"; setting any of
	/// them to a control replaces the text.
	/// </summary>
	public static readonly StyledProperty<object?> NextContentProperty = AvaloniaProperty.Register<ContentArea, object?>(nameof(NextContent), "Continue");
	public static readonly StyledProperty<object?> CancelContentProperty = AvaloniaProperty.Register<ContentArea, object?>(nameof(CancelContent), "Cancel");
	public static readonly StyledProperty<object?> SkipContentProperty = AvaloniaProperty.Register<ContentArea, object?>(nameof(SkipContent), "Skip");
	/// <summary>
	/// TopContent and BottomContent default to null and, like Title, can hold any object.
	/// </summary>
	public static readonly StyledProperty<object?> TopContentProperty = AvaloniaProperty.Register<ContentArea, object?>(nameof(TopContent));
	public static readonly StyledProperty<object?> BottomContentProperty = AvaloniaProperty.Register<ContentArea, object?>(nameof(BottomContent));
	/// <summary>
	/// IsBusy defaults to false and is not read anywhere in this class.
	/// </summary>
	public static readonly StyledProperty<bool> IsBusyProperty = AvaloniaProperty.Register<ContentArea, bool>(nameof(IsBusy));
	/// <summary>
	/// An IBrush, so a solid colour or a gradient can be given; the value is null unless set.
	/// </summary>
	public static readonly StyledProperty<IBrush?> HeaderBackgroundProperty = AvaloniaProperty.Register<ContentArea, IBrush?>(nameof(HeaderBackground));

	/// <summary>
	/// Each wrapper goes through GetValue and SetValue, so styles, bindings and animations can set
	/// the same value that code sets through the property.
	/// </summary>
	public object? Title { get => GetValue(TitleProperty); set => SetValue(TitleProperty, value); }

	public object? Caption { get => GetValue(CaptionProperty); set => SetValue(CaptionProperty, value); }

	public bool EnableBack { get => GetValue(EnableBackProperty); set => SetValue(EnableBackProperty, value); }

	public bool EnableCancel { get => GetValue(EnableCancelProperty); set => SetValue(EnableCancelProperty, value); }

	public bool EnableNext { get => GetValue(EnableNextProperty); set => SetValue(EnableNextProperty, value); }

	public bool EnableSkip { get => GetValue(EnableSkipProperty); set => SetValue(EnableSkipProperty, value); }

	public bool FocusNext { get => GetValue(FocusNextProperty); set => SetValue(FocusNextProperty, value); }

	public bool FocusCancel { get => GetValue(FocusCancelProperty); set => SetValue(FocusCancelProperty, value); }

	public object? NextContent { get => GetValue(NextContentProperty); set => SetValue(NextContentProperty, value); }

	public object? CancelContent { get => GetValue(CancelContentProperty); set => SetValue(CancelContentProperty, value); }

	public object? SkipContent { get => GetValue(SkipContentProperty); set => SetValue(SkipContentProperty, value); }

	public object? TopContent { get => GetValue(TopContentProperty); set => SetValue(TopContentProperty, value); }

	public object? BottomContent { get => GetValue(BottomContentProperty); set => SetValue(BottomContentProperty, value); }

	public bool IsBusy { get => GetValue(IsBusyProperty); set => SetValue(IsBusyProperty, value); }

	public IBrush? HeaderBackground { get => GetValue(HeaderBackgroundProperty); set => SetValue(HeaderBackgroundProperty, value); }
}
