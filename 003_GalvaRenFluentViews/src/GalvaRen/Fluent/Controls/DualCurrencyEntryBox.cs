/*
 * Overview: Keeps the typed Text and the two-way AmountBtc in step. Typed text is parsed and, when
 * reversed, divided by ConversionRate to get BTC; a new amount or a change of direction rewrites
 * the text. The _updating flag stops each of these writes from bouncing back. A grey side label,
 * created once and hosted in InnerRightContent, shows the currency being typed, plus the
 * approximate value in the other currency once there is an amount and a positive rate.
 */
using System.Globalization;
using System.Windows.Input;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Layout;
using ReactiveUI;

namespace GalvaRen.Fluent.Controls;

/// <summary>
/// An amount entered in BTC (or, reversed, in the conversion currency), with the other currency's value shown beside it.
/// </summary>
public class DualCurrencyEntryBox : TextBox
{
	public static readonly StyledProperty<decimal?> AmountBtcProperty = AvaloniaProperty.Register<DualCurrencyEntryBox, decimal?>(nameof(AmountBtc), defaultBindingMode: BindingMode.TwoWay);
	public static readonly StyledProperty<decimal> ConversionRateProperty = AvaloniaProperty.Register<DualCurrencyEntryBox, decimal>(nameof(ConversionRate));
	public static readonly StyledProperty<string> CurrencyCodeProperty = AvaloniaProperty.Register<DualCurrencyEntryBox, string>(nameof(CurrencyCode), "BTC");
	public static readonly StyledProperty<string> ConversionCurrencyCodeProperty = AvaloniaProperty.Register<DualCurrencyEntryBox, string>(nameof(ConversionCurrencyCode), "USD");
	public static readonly StyledProperty<bool> IsConversionReversedProperty = AvaloniaProperty.Register<DualCurrencyEntryBox, bool>(nameof(IsConversionReversed), defaultBindingMode: BindingMode.TwoWay);
	public static readonly StyledProperty<bool> ValidatePasteBalanceProperty = AvaloniaProperty.Register<DualCurrencyEntryBox, bool>(nameof(ValidatePasteBalance));

	private readonly TextBlock _conversion = new() { Opacity = 0.6, Margin = new Thickness(4, 0, 8, 0), VerticalAlignment = VerticalAlignment.Center };
	/// <summary>
	/// Set while this control writes Text or AmountBtc itself. Without it, setting AmountBtc from
	/// typed text would reformat that text mid-typing, turning "1." into "1".
	/// </summary>
	private bool _updating;

	public DualCurrencyEntryBox()
	{
		InnerRightContent = _conversion;
		FocusCommand = ReactiveCommand.Create(() => { Focus(); });
		// Called here so the label shows "BTC" from the start, before any property changes.
		UpdateConversion();
	}

	protected override Type StyleKeyOverride => typeof(TextBox);

	public decimal? AmountBtc { get => GetValue(AmountBtcProperty); set => SetValue(AmountBtcProperty, value); }

	public decimal ConversionRate { get => GetValue(ConversionRateProperty); set => SetValue(ConversionRateProperty, value); }

	public string CurrencyCode { get => GetValue(CurrencyCodeProperty); set => SetValue(CurrencyCodeProperty, value); }

	public string ConversionCurrencyCode { get => GetValue(ConversionCurrencyCodeProperty); set => SetValue(ConversionCurrencyCodeProperty, value); }

	public bool IsConversionReversed { get => GetValue(IsConversionReversedProperty); set => SetValue(IsConversionReversedProperty, value); }

	public bool ValidatePasteBalance { get => GetValue(ValidatePasteBalanceProperty); set => SetValue(ValidatePasteBalanceProperty, value); }

	public ICommand FocusCommand { get; }

	protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
	{
		base.OnPropertyChanged(change);
		if (_updating)
		{
			return;
		}

		// The nested property change raised by the write below returns early. Only this outer call
		// reaches UpdateConversion.
		_updating = true;
		if (change.Property == TextProperty)
		{
			// Only digits and a '.' point are accepted, with no sign or group separators, so "-1"
			// or "1,5" give null.
			var entered = decimal.TryParse(Text, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out var value) ? value : (decimal?)null;
			// Reversed input is converted to BTC and rounded to 8 places: 100 at a rate of 50000
			// gives 0.002. A rate of 0 or less gives null.
			AmountBtc = IsConversionReversed ? (ConversionRate > 0 && entered is { } usd ? Math.Round(usd / ConversionRate, 8) : null) : entered;
		}
		else if (change.Property == AmountBtcProperty || change.Property == IsConversionReversedProperty)
		{
			// Reversed shows the converted value rounded to 2 places: 0.0123 BTC at a rate of
			// 61234.5 gives 753.18435, shown as 753.18.
			Text = AmountBtc is not { } btc ? "" : IsConversionReversed ? Math.Round(btc * ConversionRate, 2).ToString(CultureInfo.InvariantCulture) : btc.ToString(CultureInfo.InvariantCulture);
		}

		_updating = false;
		// Runs after any property change outside the guard, including ConversionRate or currency
		// code changes, so the label stays current.
		UpdateConversion();
	}

	private void UpdateConversion()
	{
		// With no amount, or no positive rate, the label shows only the code of the currency being
		// typed.
		if (AmountBtc is not { } btc || ConversionRate <= 0)
		{
			_conversion.Text = IsConversionReversed ? ConversionCurrencyCode : CurrencyCode;
			return;
		}

		// Forward shows the converted value with N2 grouping, such as 1,234.50. Reversed shows the
		// unrounded BTC amount.
		_conversion.Text = IsConversionReversed
			? $"{ConversionCurrencyCode}  ≈ {btc} {CurrencyCode}"
			: $"{CurrencyCode}  ≈ {Math.Round(btc * ConversionRate, 2).ToString("N2", CultureInfo.InvariantCulture)} {ConversionCurrencyCode}";
	}
}
