/*
 * Stands for one wallet, known at first only by name and type. Open turns it into the live wallet
 * page: it creates the WalletModel, the tiles, the history and the page actions, attaches the
 * wallet's coinjoin client and starts a sync every three seconds. Bindable properties raise change
 * notifications through ReactiveUI, and IsLoggedIn follows WalletModel. Rename validates the new
 * name, renames through the open wallet or the loaded wallet file, and only then updates Name and
 * Title.
 */
using System.Collections.ObjectModel;
using System.Reactive.Concurrency;
using System.Windows.Input;
using System.Reactive.Linq;
using GalvaRen.Fluent.Models.Wallets;
using GalvaRen.Fluent.ViewModels.Navigation;
using GalvaRen.Fluent.ViewModels.Wallets.Advanced;
using GalvaRen.Fluent.ViewModels.Wallets.Advanced.WalletInfo;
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
	private string _name;

	public WalletViewModel(string name, WalletType walletType)
	{
		_name = name;
		Title = name;
		WalletType = walletType;
	}

	public string Name
	{
		get => _name;
		private set => this.RaiseAndSetIfChanged(ref _name, value);
	}

	public WalletType WalletType { get; }

	public IWalletModel? WalletModel
	{
		get => _walletModel;
		private set => this.RaiseAndSetIfChanged(ref _walletModel, value);
	}

	/// <summary>
	/// Computed on each read; WalletModel is set only in Open, so this becomes true there.
	/// </summary>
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

	/// <summary>
	/// Created up front so the view can bind to it before Open hands it the coinjoin client.
	/// </summary>
	public CoinJoinStateViewModel CoinJoinStateViewModel { get; } = new();

	/// <summary>
	/// True only while a model is set and its wallet is not watch-only; the property pattern gives
	/// false for a null model.
	/// </summary>
	public IObservable<bool> IsMusicBoxVisible => this.WhenAnyValue(x => x.WalletModel).Select(m => m is { Wallet.IsWatchOnly: false });

	/// <summary>
	/// Hardware wallets get HardwareWalletViewModel; every other type gets this class.
	/// </summary>
	public static WalletViewModel Create(string name, WalletType walletType) =>
		walletType == WalletType.Hardware ? new HardwareWalletViewModel(name) : new WalletViewModel(name, walletType);

	/// <summary>
	/// Shows the logged-in wallet and keeps it in step with the chain.
	/// </summary>
	public void Open(Wallet wallet)
	{
		// Tiles and History are filled before WalletModel is set, so anything observing
		// WalletModel finds them ready.
		var model = new WalletModel(wallet);
		Tiles = [model, new BtcPriceTileViewModel(), new PrivacyControlTileViewModel(model)];
		History = new HistoryViewModel(model);
		WalletModel = model;
		// Each page is built anew whenever its command runs, not when the action is added.
		Actions.Add(new WalletActionViewModel("Send", ReactiveCommand.Create(() => NavigateTo(new Send.SendViewModel(model), NavigationTarget.DialogScreen))));
		Actions.Add(new WalletActionViewModel("Receive", ReactiveCommand.Create(() => NavigateTo(new Receive.ReceiveViewModel(wallet), NavigationTarget.DialogScreen))));
		Actions.Add(new WalletActionViewModel("Buy", ReactiveCommand.Create(() => NavigateTo(new Buy.BuyViewModel(wallet), NavigationTarget.DialogScreen))));
		Actions.Add(new WalletActionViewModel("Wallet Settings", ReactiveCommand.Create(() => NavigateTo(new WalletSettingsViewModel(this), NavigationTarget.DialogScreen, NavigationMode.Clear))));
		Actions.Add(new WalletActionViewModel("Wallet Info", ReactiveCommand.Create(() => NavigateTo(new WalletInfoViewModel(wallet), NavigationTarget.DialogScreen, NavigationMode.Clear))));
		Actions.Add(new WalletActionViewModel("Wallet Stats", ReactiveCommand.Create(() => NavigateTo(new WalletStatsViewModel(model), NavigationTarget.DialogScreen, NavigationMode.Clear))));
		Actions.Add(new WalletActionViewModel("Rename", ReactiveCommand.Create(() => NavigateTo(new WalletRenameViewModel(this), NavigationTarget.CompactDialogScreen, NavigationMode.Clear))));
		// The manager keeps one client per wallet and creates it on the first call.
		var coinJoin = Services.CoinJoinManager.GetClient(wallet);
		CoinJoinStateViewModel.Open(coinJoin);
		// Automatic coinjoin starts only for wallets that can sign, and only after the manager's
		// AutoStartDelay, which defaults to three minutes.
		if (wallet.File.CoinJoin.AutoCoinJoin && !wallet.IsWatchOnly)
		{
			coinJoin.Start(Services.CoinJoinManager.AutoStartDelay);
		}

		// The first sync runs at once through StartWith(0), then one runs every 3 seconds,
		// delivered on the task pool rather than the UI thread.
		Observable.Interval(TimeSpan.FromSeconds(3)).StartWith(0).ObserveOn(TaskPoolScheduler.Default).Subscribe(_ => model.Synchronize());
		// These two actions need the coinjoin client, so they come after it is fetched and follow
		// the others in the list.
		Actions.Add(new WalletActionViewModel("Coinjoin Payments", ReactiveCommand.Create(() => NavigateTo(new CoinJoinPaymentsViewModel(coinJoin), NavigationTarget.DialogScreen))));
		Actions.Add(new WalletActionViewModel("Excluded Coins", ReactiveCommand.Create(() => NavigateTo(new ExcludedCoinsViewModel(wallet, coinJoin), NavigationTarget.DialogScreen))));
	}

	/// <summary>
	/// Renames the wallet and its file; returns why not when the name can't be had.
	/// </summary>
	public string? Rename(string newName)
	{
		// A message from ValidateName is returned as it is, and nothing is renamed.
		if (Services.WalletManager.ValidateName(newName, Name) is { } error)
		{
			return error;
		}

		try
		{
			// An open wallet is renamed through its Wallet; a closed one is loaded by its current
			// name first.
			if (WalletModel is { } model)
			{
				model.Wallet.Rename(newName);
			}
			else
			{
				Services.WalletManager.Rename(Services.WalletManager.Load(Name), newName);
			}
		}
		catch (Exception ex) when (ex is IOException or InvalidOperationException or UnauthorizedAccessException)
		{
			// Only I/O, access and invalid-operation failures become a returned message; other
			// exceptions propagate.
			return ex.Message;
		}

		// Name and Title change only after the rename succeeds, and both take the trimmed name,
		// e.g. " Savings " becomes "Savings".
		Name = Title = newName.Trim();
		return null;
	}
}

/// <summary>
/// A labelled command listed among the wallet's page entries.
/// </summary>
public record WalletActionViewModel(string Title, ICommand Command);
