using System.Collections.ObjectModel;
using System.Reactive.Concurrency;
using System.Windows.Input;
using System.Reactive.Linq;
using GalvaRen.Fluent.Models.Wallets;
using GalvaRen.Fluent.ViewModels.Navigation;
using GalvaRen.Fluent.ViewModels.Wallets.CoinJoinPayment;
using GalvaRen.Fluent.ViewModels.Wallets.Home.History;
using GalvaRen.Fluent.ViewModels.Wallets.Home.Tiles;
using GalvaRen.Fluent.ViewModels.Wallets.Settings;
using GalvaRen.Wallets;
using ReactiveUI;

namespace GalvaRen.Fluent.ViewModels.Wallets;

/// <summary>
/// A wallet in the nav bar, and once opened its page: the tiles, the history and the entries to its pages.
/// </summary>
public class WalletViewModel : RoutableViewModel
{
	private IWalletModel? _walletModel;
	private IReadOnlyList<object> _tiles = [];
	private HistoryViewModel? _history;

	public WalletViewModel(string name, WalletType walletType)
	{
		Name = name;
		Title = name;
		WalletType = walletType;
	}

	public string Name { get; }

	public WalletType WalletType { get; }

	public IWalletModel? WalletModel
	{
		get => _walletModel;
		private set => this.RaiseAndSetIfChanged(ref _walletModel, value);
	}

	public bool IsLoggedIn => WalletModel is not null;

	public IReadOnlyList<object> Tiles
	{
		get => _tiles;
		private set => this.RaiseAndSetIfChanged(ref _tiles, value);
	}

	public HistoryViewModel? History
	{
		get => _history;
		private set => this.RaiseAndSetIfChanged(ref _history, value);
	}

	/// <summary>
	/// The entries to the wallet's own pages.
	/// </summary>
	public ObservableCollection<WalletActionViewModel> Actions { get; } = [];

	public CoinJoinStateViewModel CoinJoinStateViewModel { get; } = new();

	public IObservable<bool> IsMusicBoxVisible => this.WhenAnyValue(x => x.WalletModel).Select(m => m is { Wallet.IsWatchOnly: false });

	public static WalletViewModel Create(string name, WalletType walletType) =>
		walletType == WalletType.Hardware ? new HardwareWalletViewModel(name) : new WalletViewModel(name, walletType);

	/// <summary>
	/// Shows the logged-in wallet and keeps it in step with the chain.
	/// </summary>
	public void Open(Wallet wallet)
	{
		var model = new WalletModel(wallet);
		Tiles = [model, new BtcPriceTileViewModel(), new PrivacyControlTileViewModel(model)];
		History = new HistoryViewModel(model);
		WalletModel = model;
		var coinJoin = Services.CoinJoinManager.GetClient(wallet);
		CoinJoinStateViewModel.Open(coinJoin);
		if (wallet.File.CoinJoin.AutoCoinJoin && !wallet.IsWatchOnly)
		{
			coinJoin.Start(Services.CoinJoinManager.AutoStartDelay);
		}

		Observable.Interval(TimeSpan.FromSeconds(3)).StartWith(0).ObserveOn(TaskPoolScheduler.Default).Subscribe(_ => model.Synchronize());
		Actions.Add(new WalletActionViewModel("Coinjoin Settings", ReactiveCommand.Create(() => NavigateTo(new CoinJoinSettingsPageViewModel(model), NavigationTarget.DialogScreen))));
		Actions.Add(new WalletActionViewModel("Coinjoin Payments", ReactiveCommand.Create(() => NavigateTo(new CoinJoinPaymentsViewModel(coinJoin), NavigationTarget.DialogScreen))));
	}
}

public record WalletActionViewModel(string Title, ICommand Command);
