/*
 * Holds the typed text of three coordinator settings. Each setter validates the text, writes a
 * valid value to Settings, and records or clears that property's error.
 */
using System.Globalization;
using System.Runtime.CompilerServices;
using GalvaRen.Models;
using ReactiveUI;

namespace GalvaRen.Fluent.ViewModels.Settings;

/// <summary>
/// The coordinator settings as typed; a value reaches the settings file only when it is valid.
/// </summary>
public class CoordinatorTabSettingsViewModel : SettingsTabViewModelBase
{
	private string _coordinatorUri = "";
	private string _coinJoinMiningFeeRate = "";
	private string _absoluteMinInputCount = "";

	public CoordinatorTabSettingsViewModel()
	{
		// Reload runs the setters, so the boxes start from the stored values, which are validated
		// like typed text.
		Reload();
	}

	public string CoordinatorUri
	{
		get => _coordinatorUri;
		set => Edit(ref _coordinatorUri, value, CoordinatorConnectionString.IsCoordinatorUri(value) ? null : "Invalid URI.", () => Settings.CoordinatorUri = value);
	}

	public string CoinJoinMiningFeeRate
	{
		get => _coinJoinMiningFeeRate;
		// Example: "0.5" parses but is below 1, so the error is set and the stored rate stays as
		// it was.
		set => Edit(ref _coinJoinMiningFeeRate, value,
			decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out var rate) && rate >= 1 ? null : "Must be a number of at least 1.",
			() => Settings.MaxCoinJoinMiningFeeRate = rate);
	}

	public string AbsoluteMinInputCount
	{
		get => _absoluteMinInputCount;
		// NumberStyles.None rejects signs, spaces and decimals: "3" passes, while "+3", "2.0" and
		// "1" fail.
		set => Edit(ref _absoluteMinInputCount, value,
			int.TryParse(value, NumberStyles.None, CultureInfo.InvariantCulture, out var count) && count >= 2 ? null : "Must be a whole number of at least 2.",
			() => Settings.AbsoluteMinInputCount = count);
	}

	/// <summary>
	/// Shows the values of the settings file again, dropping what was typed.
	/// </summary>
	public void Reload()
	{
		CoordinatorUri = Settings.CoordinatorUri;
		CoinJoinMiningFeeRate = Settings.MaxCoinJoinMiningFeeRate.ToString(CultureInfo.InvariantCulture);
		AbsoluteMinInputCount = Settings.AbsoluteMinInputCount.ToString(CultureInfo.InvariantCulture);
	}

	private void Edit(ref string field, string value, string? error, Action save, [CallerMemberName] string name = "")
	{
		// The text is kept even when it is invalid, so the box shows what was typed. The name
		// comes from the calling property.
		field = value;
		if (error is null)
		{
			save();
		}

		SetError(name, error);
		this.RaisePropertyChanged(name);
	}
}
