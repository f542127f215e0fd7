/*
 * Checks a typed custom fee rate on Next and closes with it, or with null when the box is empty.
 * Each error stays shown until the text is edited.
 */
using System.Globalization;
using System.Reactive.Linq;
using GalvaRen.Fluent.ViewModels.Dialogs.Base;
using ReactiveUI;

namespace GalvaRen.Fluent.ViewModels.Wallets.Send;

/// <summary>
/// A typed fee rate in sat/vByte, at least the 1 sat/vByte the network relays; empty goes back to the chart.
/// </summary>
public class CustomFeeRateDialogViewModel : DialogViewModelBase<decimal?>
{
	private string _customFee;

	public CustomFeeRateDialogViewModel(decimal? current)
	{
		Title = "Advanced";
		EnableBack = false;
		EnableCancel = true;
		// Invariant culture matches the parsing done in Next.
		_customFee = current?.ToString(CultureInfo.InvariantCulture) ?? "";
		// Skip(1) ignores the initial value, so only edits clear the error.
		this.WhenAnyValue(x => x.CustomFee).Skip(1).Subscribe(_ => SetError(nameof(CustomFee), null));
		NextCommand = ReactiveCommand.Create(() =>
		{
			if (string.IsNullOrWhiteSpace(CustomFee))
			{
				Close(DialogResultKind.Normal, null);
			}
			else if (!decimal.TryParse(CustomFee.Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out var rate))
			{
				SetError(nameof(CustomFee), "Enter a fee rate in sat/vByte.");
			}
			else if (rate < 1)
			{
				SetError(nameof(CustomFee), "The fee rate must be at least 1 sat/vByte.");
			}
			else if (rate > 10_000)
			{
				SetError(nameof(CustomFee), "The fee rate is too high.");
			}
			else
			{
				// Accepted rates run from 1 to 10,000 inclusive and are rounded to two decimals,
				// to even: 2.345 becomes 2.34.
				Close(DialogResultKind.Normal, Math.Round(rate, 2));
			}
		});
	}

	public string CustomFee
	{
		get => _customFee;
		set => this.RaiseAndSetIfChanged(ref _customFee, value);
	}
}
