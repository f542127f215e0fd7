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


	protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
	{
		base.OnPropertyChanged(change);
		if (change.Property == CurrencyCodeProperty)
		{
			InnerRightContent = new TextBlock { Text = CurrencyCode, Opacity = 0.6, Margin = new Thickness(4, 0, 8, 0), VerticalAlignment = VerticalAlignment.Center };
		}
	}
}
