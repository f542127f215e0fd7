/*
 * Holds what a detail row shows (an icon geometry, a label, the content and the value to copy) as
 * styled properties for a template to bind; the class itself draws nothing. Whenever
 * CopyableContent is replaced, OnPropertyChanged turns it into the string CopyText, which outside
 * code can read but not set. A style added in the constructor makes every TextBlock inside the row
 * wrap.
 */
using System.Collections;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Styling;

namespace GalvaRen.Fluent.Controls;

/// <summary>
/// A labelled detail row with an icon and a button that copies CopyableContent.
/// </summary>
public class PreviewItem : ContentControl
{
	public static readonly StyledProperty<Geometry?> IconProperty = AvaloniaProperty.Register<PreviewItem, Geometry?>(nameof(Icon));
	public static readonly StyledProperty<object?> LabelProperty = AvaloniaProperty.Register<PreviewItem, object?>(nameof(Label));
	public static readonly StyledProperty<object?> CopyableContentProperty = AvaloniaProperty.Register<PreviewItem, object?>(nameof(CopyableContent));
	public static readonly StyledProperty<bool> PrivacyModeEnabledProperty = AvaloniaProperty.Register<PreviewItem, bool>(nameof(PrivacyModeEnabled));
	/// <summary>
	/// Defaults to true, so the copy button is on unless turned off; PrivacyModeEnabled defaults to
	/// false.
	/// </summary>
	public static readonly StyledProperty<bool> IsCopyButtonEnabledProperty = AvaloniaProperty.Register<PreviewItem, bool>(nameof(IsCopyButtonEnabled), true);
	/// <summary>
	/// Registered with only a getter, so bindings can read CopyText but never write it; the private
	/// setter raises the change.
	/// </summary>
	public static readonly DirectProperty<PreviewItem, string?> CopyTextProperty = AvaloniaProperty.RegisterDirect<PreviewItem, string?>(nameof(CopyText), o => o.CopyText);

	private string? _copyText;

	public PreviewItem()
	{
		// Keys, addresses and ids are longer than a row: their text wraps.
		Styles.Add(new Style(x => x.OfType<TextBlock>()) { Setters = { new Setter(TextBlock.TextWrappingProperty, TextWrapping.Wrap) } });
	}

	public Geometry? Icon { get => GetValue(IconProperty); set => SetValue(IconProperty, value); }

	public object? Label { get => GetValue(LabelProperty); set => SetValue(LabelProperty, value); }

	public object? CopyableContent { get => GetValue(CopyableContentProperty); set => SetValue(CopyableContentProperty, value); }

	public bool PrivacyModeEnabled { get => GetValue(PrivacyModeEnabledProperty); set => SetValue(PrivacyModeEnabledProperty, value); }

	public bool IsCopyButtonEnabled { get => GetValue(IsCopyButtonEnabledProperty); set => SetValue(IsCopyButtonEnabledProperty, value); }

	/// <summary>
	/// CopyableContent as text; a list is joined with commas.
	/// </summary>
	public string? CopyText { get => _copyText; private set => SetAndRaise(CopyTextProperty, ref _copyText, value); }

	protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
	{
		base.OnPropertyChanged(change);
		// Only a new CopyableContent value recomputes the text; adding to a list already held
		// there does not.
		if (change.Property == CopyableContentProperty)
		{
			// The string case must come before IEnumerable, as a string is a sequence of chars:
			// "abc" would otherwise become "a, b, c". A list of "x" and "y" gives "x, y", and null
			// stays null.
			CopyText = CopyableContent switch
			{
				null => null,
				string text => text,
				IEnumerable items => string.Join(", ", items.Cast<object>()),
				var other => other.ToString()
			};
		}
	}
}
