using System.Collections.ObjectModel;
using System.Windows.Input;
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
		var walletsDir = Path.Combine(Services.DataDir, "Wallets");
		var names = Directory.Exists(walletsDir) ? Directory.GetFiles(walletsDir, "*.json") : [];
		Wallets = new ObservableCollection<WalletViewModel>(names.Order().Select(name => new WalletViewModel(Path.GetFileNameWithoutExtension(name))));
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
