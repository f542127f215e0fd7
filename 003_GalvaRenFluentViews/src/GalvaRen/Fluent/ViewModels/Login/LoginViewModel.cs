/*
 * Loads the wallet file once, at construction. Next builds a Wallet, logs in with the typed
 * password off the UI thread, hands the wallet to its page, and makes that page the only one on
 * the stack. A wrong password shows an error; OkCommand then clears the password and the error for
 * another try.
 */
using System.Security.Cryptography;
using System.Windows.Input;
using GalvaRen.Fluent.ViewModels.Navigation;
using GalvaRen.Fluent.ViewModels.Wallets;
using GalvaRen.Wallets;
using ReactiveUI;

namespace GalvaRen.Fluent.ViewModels.Login;

/// <summary>
/// Opens a wallet: the password decrypts its key, then the wallet page shows.
/// </summary>
public class LoginViewModel : RoutableViewModel
{
	private string _password = "";
	private string? _errorMessage;

	public LoginViewModel(WalletViewModel walletViewModel)
	{
		var file = Services.WalletManager.Load(walletViewModel.Name);
		WalletName = walletViewModel.Name;
		WalletType = walletViewModel.WalletType;
		// A file without an encrypted master key needs no password.
		IsPasswordNeeded = file.EncryptedMasterKey is not null;

		NextCommand = ReactiveCommand.CreateFromTask(async () =>
		{
			IsBusy = true;
			try
			{
				var wallet = new Wallet(file, Services.WalletManager, Services.Blockchain);
				await Task.Run(() => wallet.Login(Password));
				walletViewModel.Open(wallet);
				// Clear mode drops this login page from the stack, so Back can't return to it.
				Navigate().To(walletViewModel, NavigationMode.Clear);
			}
			catch (CryptographicException)
			{
				// Only a CryptographicException counts as a wrong password; other exceptions are
				// not caught here.
				ErrorMessage = "The password is incorrect! Please try again.";
			}
			finally
			{
				IsBusy = false;
			}
		});
		OkCommand = ReactiveCommand.Create(() =>
		{
			Password = "";
			ErrorMessage = null;
		});
	}

	public string WalletName { get; }

	public WalletType WalletType { get; }

	public bool IsPasswordNeeded { get; }

	public string Password
	{
		get => _password;
		set => this.RaiseAndSetIfChanged(ref _password, value);
	}

	public string? ErrorMessage
	{
		get => _errorMessage;
		private set => this.RaiseAndSetIfChanged(ref _errorMessage, value);
	}

	public ICommand OkCommand { get; }
}
