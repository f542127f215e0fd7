using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;

namespace GalvaRen.Fluent.Controls;

/// <summary>
/// A text box for an amount, with its currency code shown at its right end.
/// </summary>
public class CurrencyEntryBox : TextBox
{
	public static readonly StyledProperty<string?> CurrencyCodeProperty = AvaloniaProperty.Register<CurrencyEntryBox, string?>(nameof(CurrencyCode));

	protected override Type StyleKeyOverride => typeof(TextBox);

	public string? CurrencyCode { get => GetValue(CurrencyCodeProperty); set => SetValue(CurrencyCodeProperty, value); }

	public static readonly StyledProperty<int> MaxDecimalsProperty = AvaloniaProperty.Register<CurrencyEntryBox, int>(nameof(MaxDecimals), 8);

	/// <summary>
	/// Typed characters beyond these decimals, or that aren't part of a number, are refused.
	/// </summary>
	public int MaxDecimals { get => GetValue(MaxDecimalsProperty); set => SetValue(MaxDecimalsProperty, value); }

	protected override void OnTextInput(Avalonia.Input.TextInputEventArgs e)
	{
		var text = (Text ?? "").Remove(SelectionStart <= SelectionEnd ? SelectionStart : SelectionEnd, Math.Abs(SelectionEnd - SelectionStart))
			.Insert(Math.Min(SelectionStart, SelectionEnd), e.Text ?? "");
		var parts = text.Split('.');
		if (!text.All(c => char.IsAsciiDigit(c) || c == '.') || parts.Length > 2 || (parts.Length == 2 && parts[1].Length > MaxDecimals))
		{
			e.Handled = true;
			return;
		}

		base.OnTextInput(e);
	}


	protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
	{
		base.OnPropertyChanged(change);
		if (change.Property == CurrencyCodeProperty)
		{
			InnerRightContent = new TextBlock { Text = CurrencyCode, Opacity = 0.6, Margin = new Thickness(4, 0, 8, 0), VerticalAlignment = VerticalAlignment.Center };
		}
	}
}
