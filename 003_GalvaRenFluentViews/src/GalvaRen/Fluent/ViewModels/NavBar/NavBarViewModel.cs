/*
 * Lists one WalletViewModel per wallet name the wallet manager reports, loading each file to read
 * its type, and appends one for each wallet added later. Selecting a wallet replaces the home
 * stack with the wallet page or, before login, a login page. Two fixed actions open adding a
 * wallet and the settings.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using GalvaRen.Fluent.ViewModels.AddWallet;
using GalvaRen.Fluent.ViewModels.Login;
using GalvaRen.Fluent.ViewModels.Navigation;
using GalvaRen.Fluent.ViewModels.Settings;
using GalvaRen.Fluent.ViewModels.Wallets;
using ReactiveUI;

namespace GalvaRen.Fluent.ViewModels.NavBar;

/// <summary>
/// The left bar: the wallets found in the data folder, and the entries that open the program's pages.
/// </summary>
public class NavBarViewModel : ViewModelBase
{
	private WalletViewModel? _selectedWallet;

	public NavBarViewModel()
	{
		Wallets = new ObservableCollection<WalletViewModel>(Services.WalletManager.GetWalletNames().Select(name => WalletViewModel.Create(name, Services.WalletManager.Load(name).Type)));
		// Later wallets are appended at the end of the list.
		Services.WalletManager.WalletAdded += (_, wallet) => Wallets.Add(WalletViewModel.Create(wallet.Name, wallet.Type));

		// A wallet opens with its login page until its password has been given.
		this.WhenAnyValue(x => x.SelectedWallet).WhereNotNull().Subscribe(wallet =>
			RoutableViewModel.NavigateTo(wallet.IsLoggedIn ? wallet : new LoginViewModel(wallet), NavigationTarget.HomeScreen, NavigationMode.Clear));
		// Adding a wallet opens on the dialog stack, over the current page.
		Actions.Add(new NavBarItemViewModel("Add Wallet", "add_circle_regular", ReactiveCommand.Create(() => RoutableViewModel.NavigateTo(new AddWalletPageViewModel(), NavigationTarget.DialogScreen))));
		Actions.Add(new NavBarItemViewModel("Settings", "settings_regular", ReactiveCommand.Create(() => SettingsPageViewModel.Open())));
	}

	public ObservableCollection<WalletViewModel> Wallets { get; }

	public ObservableCollection<NavBarItemViewModel> Actions { get; } = [];

	public WalletViewModel? SelectedWallet
	{
		get => _selectedWallet;
		set => this.RaiseAndSetIfChanged(ref _selectedWallet, value);
	}
}

public record NavBarItemViewModel(string Title, string Icon, ICommand Command);
