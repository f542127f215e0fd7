/*
 * Sets up the main window's state. It creates the shared navigation state and exposes its four
 * stacks, restores and saves the window state, and creates the nav bar, status icon and search
 * bar. It derives whether the main content is usable from the three dialog stacks, and tracks
 * whether any coinjoin is active. At start, it opens adding a wallet when there are none and then
 * the release highlights for a new version.
 */
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using Avalonia.Controls;
using GalvaRen.Fluent.ViewModels.AddWallet;
using GalvaRen.Fluent.ViewModels.Dialogs.ReleaseHighlights;
using GalvaRen.Fluent.ViewModels.NavBar;
using GalvaRen.Fluent.ViewModels.Navigation;
using GalvaRen.Fluent.ViewModels.SearchBar;
using GalvaRen.Fluent.ViewModels.StatusIcon;
using GalvaRen.Fluent.ViewModels.Wallets;
using NBitcoin;
using ReactiveUI;

namespace GalvaRen.Fluent.ViewModels;

public class MainViewModel : ViewModelBase
{
	private WindowState _windowState;
	private bool _isCoinJoinActive;
	private bool _isOobeBackgroundVisible;

	public MainViewModel()
	{
		// The static instance must be replaced first, because every later NavigateTo, including
		// the ones below, goes through NavigationState.Instance.
		var navigation = NavigationState.Instance = new NavigationState();
		MainScreen = navigation.HomeScreen;
		DialogScreen = navigation.DialogScreen;
		FullScreen = navigation.FullScreen;
		CompactDialogScreen = navigation.CompactDialogScreen;

		// A saved state that doesn't parse, or that is Minimized, starts as Normal, so the window
		// doesn't reopen minimized.
		_windowState = Enum.TryParse<WindowState>(Services.UiConfig.WindowState, out var state) && state != WindowState.Minimized ? state : WindowState.Normal;
		// Skip(1) drops the value emitted at subscription, so startup doesn't rewrite the config;
		// a minimized state is never saved.
		this.WhenAnyValue(x => x.WindowState)
			.Skip(1)
			.Where(x => x != WindowState.Minimized)
			.Subscribe(x =>
			{
				Services.UiConfig.WindowState = x.ToString();
				Services.UiConfig.Save();
			});

		NavBar = new NavBarViewModel();
		StatusIcon = new StatusIconViewModel();
		SearchBar = new SearchBarViewModel(SearchItemProvider.GetItems());
		CurrentWallet = NavBar.WhenAnyValue(x => x.SelectedWallet);

		// True only while all three dialog stacks are closed; one open dialog on any of them gives
		// false.
		IsMainContentEnabled = DialogScreen.WhenAnyValue(x => x.IsDialogOpen)
			.CombineLatest(FullScreen.WhenAnyValue(x => x.IsDialogOpen), CompactDialogScreen.WhenAnyValue(x => x.IsDialogOpen), (a, b, c) => !(a || b || c));

		// The first-run backdrop shows behind a dialog while the data folder holds no wallet.
		IsMainContentEnabled
			.CombineLatest(NavBar.Wallets.WhenAnyValue(x => x.Count), (enabled, wallets) => !enabled && wallets == 0)
			.Subscribe(x => IsOobeBackgroundVisible = x);

		// The flag is set through the main thread scheduler, so bindings see the change on the UI
		// thread whatever thread raises the event.
		Services.CoinJoinManager.StateChanged += (_, _) => RxApp.MainThreadScheduler.Schedule(() => IsCoinJoinActive = Services.CoinJoinManager.IsAnyActive);

		// Null on the main network, which leaves no badge; any other network shows its name.
		NetworkBadgeName = Services.Network == Network.Main ? null : Services.Network.Name;

		// A first start begins with adding a wallet; the release highlights show over it.
		if (NavBar.Wallets.Count == 0)
		{
			RoutableViewModel.NavigateTo(new AddWalletPageViewModel(), NavigationTarget.DialogScreen);
		}

		// This runs after the add-wallet page opens, so the highlights go on the same dialog stack
		// above it and closing them returns there.
		ReleaseHighlightsDialogViewModel.ShowOnNewVersion();
	}

	public WindowState WindowState
	{
		get => _windowState;
		set => this.RaiseAndSetIfChanged(ref _windowState, value);
	}

	public NavBarViewModel NavBar { get; }

	public StatusIconViewModel StatusIcon { get; }

	public SearchBarViewModel SearchBar { get; }

	public NavigationStack MainScreen { get; }

	public DialogScreenViewModel DialogScreen { get; }

	public DialogScreenViewModel FullScreen { get; }

	public DialogScreenViewModel CompactDialogScreen { get; }

	public IObservable<WalletViewModel?> CurrentWallet { get; }

	public IObservable<bool> IsMainContentEnabled { get; }

	public bool IsCoinJoinActive
	{
		get => _isCoinJoinActive;
		set => this.RaiseAndSetIfChanged(ref _isCoinJoinActive, value);
	}

	public bool IsOobeBackgroundVisible
	{
		get => _isOobeBackgroundVisible;
		private set => this.RaiseAndSetIfChanged(ref _isOobeBackgroundVisible, value);
	}

	public string? NetworkBadgeName { get; }
}
