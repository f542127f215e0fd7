/*
 * The first page of adding a wallet, where each command pushes a page onto the navigation stack.
 * The create command and both recover commands go first to the naming page with a fresh
 * WalletCreationOptions. Its AfterName picks the page that follows the name: the backup type by
 * default, or one of the recovery pages.
 */
using System.Windows.Input;
using GalvaRen.Fluent.ViewModels.AddWallet.HardwareWallet;
using GalvaRen.Fluent.ViewModels.Navigation;
using ReactiveUI;

namespace GalvaRen.Fluent.ViewModels.AddWallet;

/// <summary>
/// The way in to adding a wallet: create a new one, recover one, or use a hardware wallet.
/// </summary>
public class AddWalletPageViewModel : RoutableViewModel
{
	public AddWalletPageViewModel()
	{
		Title = "Add Wallet";
		EnableCancel = true;
		CreateWalletCommand = ReactiveCommand.Create(() => Navigate().To(new WalletNamePageViewModel(new WalletCreationOptions())));
		RecoverWalletCommand = ReactiveCommand.Create(() => Navigate().To(new WalletNamePageViewModel(new WalletCreationOptions { AfterName = options => new RecoverWalletViewModel(options) })));
		RecoverMultiShareWalletCommand = ReactiveCommand.Create(() => Navigate().To(new WalletNamePageViewModel(new WalletCreationOptions { AfterName = options => new RecoverMultiShareWalletViewModel(options) })));
		// The hardware path skips naming here; the detection page sets up its own naming step.
		ConnectHardwareWalletCommand = ReactiveCommand.Create(() => Navigate().To(new ConnectHardwareWalletViewModel()));
	}

	public ICommand CreateWalletCommand { get; }

	public ICommand RecoverWalletCommand { get; }

	public ICommand RecoverMultiShareWalletCommand { get; }

	public ICommand ConnectHardwareWalletCommand { get; }
}
