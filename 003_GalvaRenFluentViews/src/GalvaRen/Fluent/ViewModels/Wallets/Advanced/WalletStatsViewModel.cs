/*
 * Shows statistics for one wallet, rebuilt as a new WalletStatsModel on each Transactions emission
 * while the page is shown.
 */
using GalvaRen.Fluent.Models.Wallets;
using GalvaRen.Fluent.ViewModels.Navigation;
using ReactiveUI;

namespace GalvaRen.Fluent.ViewModels.Wallets.Advanced;

/// <summary>
/// The wallet's statistics, counted again whenever the wallet reads the chain.
/// </summary>
public class WalletStatsViewModel : RoutableViewModel
{
	private WalletStatsModel _model;
	private IDisposable? _updates;

	public WalletStatsViewModel(IWalletModel wallet)
	{
		Title = "Wallet Stats";
		Wallet = wallet;
		// An empty model lets the bindings work before the first emission.
		_model = new WalletStatsModel(wallet.Wallet, []);
		NextCommand = ReactiveCommand.Create(() => Navigate().Clear());
	}

	public IWalletModel Wallet { get; }

	public WalletStatsModel Model
	{
		get => _model;
		private set => this.RaiseAndSetIfChanged(ref _model, value);
	}

	public override void OnNavigatedTo(bool isInHistory)
	{
		base.OnNavigatedTo(isInHistory);
		// The subscription is made on arrival and disposed on leaving, so no updates run while the
		// page is away.
		_updates = Wallet.Transactions.Subscribe(transactions => Model = new WalletStatsModel(Wallet.Wallet, transactions));
	}

	public override void OnNavigatedFrom(bool isInHistory)
	{
		base.OnNavigatedFrom(isInHistory);
		_updates?.Dispose();
	}
}
