/*
 * Binds a wallet's coinjoin settings to the settings tab and writes each change straight into the
 * CoinJoin section of the wallet file. The chosen profile isn't stored as such. A profile counts
 * as selected when the anonymity target, red-coin isolation and fee time frame all equal its
 * values. Save names the profile by that match and otherwise falls back to a custom profile built
 * from the current values. The output wallets are this wallet plus every other non-watch-only
 * wallet that has a coinjoin client, and they can only be changed while the client isn't active.
 */
using System.Globalization;
using System.Windows.Input;
using GalvaRen.CoinJoin;
using GalvaRen.Fluent.Models.Wallets;
using GalvaRen.Fluent.ViewModels.CoinJoinProfiles;
using GalvaRen.Wallets;
using ReactiveUI;

namespace GalvaRen.Fluent.ViewModels.Wallets.Settings;

/// <summary>
/// The Coinjoin tab of the wallet settings: the profile (or the values a custom one sets), auto-start, the
/// wallet the outputs go to and the stop threshold, kept in the wallet file.
/// </summary>
public class WalletCoinJoinSettingsViewModel : ViewModelBase
{
	private readonly CoinJoinSettings _settings;
	private readonly Wallet _wallet;
	private readonly CoinJoinClient _client;
	private bool _redCoinIsolation;
	private string _anonScoreTarget;
	private bool _autoCoinJoin;
	private IWalletModel _selectedOutputWallet;
	private string _coinJoinStopThreshold;

	public WalletCoinJoinSettingsViewModel(IWalletModel wallet)
	{
		_wallet = wallet.Wallet;
		_settings = _wallet.File.CoinJoin;
		_client = Services.CoinJoinManager.GetClient(_wallet);
		_redCoinIsolation = _settings.RedCoinIsolation;
		// The fields are set directly so that the setters, which save, don't run during
		// construction.
		_anonScoreTarget = _settings.AnonScoreTarget.ToString(CultureInfo.InvariantCulture);
		_autoCoinJoin = _settings.AutoCoinJoin;
		_coinJoinStopThreshold = _settings.StopThreshold.ToString(CultureInfo.InvariantCulture);

		Wallets = [wallet, .. Services.CoinJoinManager.Clients.Where(c => c.Wallet != _wallet && !c.Wallet.IsWatchOnly).Select(c => new WalletModel(c.Wallet))];
		// Falls back to this wallet when the client's output wallet isn't in the list.
		_selectedOutputWallet = Wallets.FirstOrDefault(w => w.Wallet == _client.OutputWallet) ?? wallet;

		SelectPrivacyProfileCommand = ReactiveCommand.Create(() => SelectProfile(new PrivateCoinJoinProfileViewModel()));
		SelectDefaultProfileCommand = ReactiveCommand.Create(() => SelectProfile(new SpeedyCoinJoinProfileViewModel()));
		SelectEconomicProfileCommand = ReactiveCommand.Create(() => SelectProfile(new EconomicCoinJoinProfileViewModel()));
		SetRedCoinIsolationCommand = ReactiveCommand.Create(() => Save());
		SetAutoCoinJoinCommand = ReactiveCommand.Create(SetAutoCoinJoin);
	}

	public ICommand SelectPrivacyProfileCommand { get; }

	public ICommand SelectDefaultProfileCommand { get; }

	public ICommand SelectEconomicProfileCommand { get; }

	public ICommand SetRedCoinIsolationCommand { get; }

	public ICommand SetAutoCoinJoinCommand { get; }

	/// <summary>
	/// Each read builds a fresh profile only to compare its values with the settings.
	/// </summary>
	public bool IsPrivacyProfileSelected => Matches(new PrivateCoinJoinProfileViewModel());

	public bool IsDefaultProfileSelected => Matches(new SpeedyCoinJoinProfileViewModel());

	public bool IsEconomicProfileSelected => Matches(new EconomicCoinJoinProfileViewModel());

	public bool RedCoinIsolation
	{
		get => _redCoinIsolation;
		set
		{
			this.RaiseAndSetIfChanged(ref _redCoinIsolation, value);
			_settings.RedCoinIsolation = value;
			Save();
		}
	}

	/// <summary>
	/// 2 to 300; a custom value makes the profile a custom one.
	/// </summary>
	public string AnonScoreTarget
	{
		get => _anonScoreTarget;
		set
		{
			this.RaiseAndSetIfChanged(ref _anonScoreTarget, value);
			// NumberStyles.None rejects signs, spaces and decimal points, so only plain digits
			// parse. An invalid value sets the error and leaves the stored target unchanged.
			var valid = int.TryParse(value, NumberStyles.None, CultureInfo.InvariantCulture, out var target) && target is >= 2 and <= 300;
			SetError(nameof(AnonScoreTarget), valid ? null : "Choose between 2 and 300.");
			if (valid)
			{
				_settings.AnonScoreTarget = target;
				Save();
			}
		}
	}

	public bool AutoCoinJoin
	{
		get => _autoCoinJoin;
		set
		{
			this.RaiseAndSetIfChanged(ref _autoCoinJoin, value);
			_settings.AutoCoinJoin = value;
			Save();
		}
	}

	public IReadOnlyList<IWalletModel> Wallets { get; }

	public bool IsOutputWalletSelectionEnabled => !_client.IsActive;

	public IWalletModel SelectedOutputWallet
	{
		get => _selectedOutputWallet;
		set
		{
			// A null choice, or one made while the client is active, is ignored: the field keeps
			// its value and no change notice is raised.
			if (value is not null && IsOutputWalletSelectionEnabled)
			{
				this.RaiseAndSetIfChanged(ref _selectedOutputWallet, value);
				// The output wallet is set on the client, not in the wallet file's settings.
				_client.OutputWallet = value.Wallet;
			}
		}
	}

	/// <summary>
	/// BTC; coinjoins stop while the confirmed balance is below it.
	/// </summary>
	public string CoinJoinStopThreshold
	{
		get => _coinJoinStopThreshold;
		set
		{
			this.RaiseAndSetIfChanged(ref _coinJoinStopThreshold, value);
			// AllowDecimalPoint permits no sign: "0.5" is valid, while "-1" and values above 21
			// million are not.
			var valid = decimal.TryParse(value, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out var btc) && btc <= 21_000_000m;
			SetError(nameof(CoinJoinStopThreshold), valid ? null : "Enter an amount in BTC.");
			if (valid)
			{
				_settings.StopThreshold = btc;
				Save();
			}
		}
	}

	/// <summary>
	/// Tuple equality needs all three values to match. A target no profile uses therefore selects
	/// none of them.
	/// </summary>
	private bool Matches(CoinJoinProfileViewModelBase profile) =>
		(_settings.AnonScoreTarget, _settings.RedCoinIsolation, _settings.FeeRateMedianTimeFrameHours) == (profile.AnonScoreTarget, profile.RedCoinIsolation, profile.FeeRateMedianTimeFrameHours);

	private void SelectProfile(CoinJoinProfileViewModelBase profile)
	{
		// The fee time frame is set first, so the setters below, which each save, already see the
		// profile's full values.
		_settings.FeeRateMedianTimeFrameHours = profile.FeeRateMedianTimeFrameHours;
		RedCoinIsolation = profile.RedCoinIsolation;
		// Going through the setter updates the text field and checks and saves the value as if it
		// were typed.
		AnonScoreTarget = profile.AnonScoreTarget.ToString(CultureInfo.InvariantCulture);
		Save();
	}

	/// <summary>
	/// Off drops a start that waits to come by itself; on starts that wait while coinjoin is stopped.
	/// </summary>
	private void SetAutoCoinJoin()
	{
		if (!AutoCoinJoin && _client.IsAutoWaiting)
		{
			_client.Stop();
		}
		else if (AutoCoinJoin && _client.Status == CoinJoinStatus.Stopped)
		{
			// Starts after the manager's auto-start delay rather than at once.
			_client.Start(Services.CoinJoinManager.AutoStartDelay);
		}

		Save();
	}

	private void Save()
	{
		// The three named profiles are checked in order, and the first one whose values match
		// supplies the name.
		_settings.ProfileName = new CoinJoinProfileViewModelBase[] { new PrivateCoinJoinProfileViewModel(), new SpeedyCoinJoinProfileViewModel(), new EconomicCoinJoinProfileViewModel() }
			.FirstOrDefault(Matches)?.Title ?? new ManualCoinJoinProfileViewModel(_settings.AnonScoreTarget, _settings.RedCoinIsolation, _settings.FeeRateMedianTimeFrameHours).Title;
		_wallet.Save();
		// The selection flags are derived from the settings, so they are raised again after every
		// save.
		this.RaisePropertyChanged(nameof(IsPrivacyProfileSelected));
		this.RaisePropertyChanged(nameof(IsDefaultProfileSelected));
		this.RaisePropertyChanged(nameof(IsEconomicProfileSelected));
	}
}
