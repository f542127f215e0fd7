/*
 * Recomputes the display text whenever Amount changes. Text comes from the BTC amount with its
 * trailing zeros kept. UsdText comes from the amount's USD observable, and that subscription is
 * replaced on each change.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using GalvaRen.Fluent.Models.Wallets;
using NBitcoin;

namespace GalvaRen.Fluent.Controls;

/// <summary>
/// An amount in BTC; the WithSign class shows its sign, WithUsd its value in USD too.
/// </summary>
public class AmountControl : TemplatedControl
{
	public static readonly StyledProperty<Amount?> AmountProperty = AvaloniaProperty.Register<AmountControl, Amount?>(nameof(Amount));
	public static readonly DirectProperty<AmountControl, string> TextProperty = AvaloniaProperty.RegisterDirect<AmountControl, string>(nameof(Text), o => o.Text);
	public static readonly DirectProperty<AmountControl, string> UsdTextProperty = AvaloniaProperty.RegisterDirect<AmountControl, string>(nameof(UsdText), o => o.UsdText);

	private string _text = "";
	private string _usdText = "";
	private IDisposable? _usdSubscription;

	public Amount? Amount { get => GetValue(AmountProperty); set => SetValue(AmountProperty, value); }

	public string Text { get => _text; private set => SetAndRaise(TextProperty, ref _text, value); }

	public string UsdText { get => _usdText; private set => SetAndRaise(UsdTextProperty, ref _usdText, value); }

	protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
	{
		base.OnPropertyChanged(change);
		if (change.Property == AmountProperty)
		{
			var btc = Amount?.Btc ?? Money.Zero;
			// Only positive amounts get "+". The class is read only when Amount changes, so adding
			// WithSign later does not update Text.
			var sign = Classes.Contains("WithSign") && btc > Money.Zero ? "+" : "";
			// fplus is false, so the library adds no plus sign of its own; a null Amount is shown
			// as zero.
			Text = $"{sign}{btc.ToString(fplus: false, trimExcessZero: false)} BTC";
			_usdSubscription?.Dispose();
			// The old USD subscription is disposed, so values for a previous amount no longer
			// overwrite UsdText. With a null Amount, UsdText keeps its last value.
			_usdSubscription = Amount?.UsdValue.Subscribe(usd => UsdText = $"≈{usd:N2} USD");
		}
	}
}
