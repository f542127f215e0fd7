/*
 * Checks a typed password by deriving the wallet's master key off the UI thread. On success it
 * closes with the password; on a CryptographicException it stays open with an error that the next
 * edit clears.
 */
using System.Security.Cryptography;
using GalvaRen.Fluent.ViewModels.Dialogs.Base;
using GalvaRen.Wallets;
using ReactiveUI;

namespace GalvaRen.Fluent.ViewModels.Dialogs;

/// <summary>
/// Asks for the wallet's password and hands it back once it opens the wallet's key.
/// </summary>
public class PasswordAuthDialogViewModel : DialogViewModelBase<string>
{
	private string _password = "";

	public PasswordAuthDialogViewModel(WalletFile wallet, string caption)
	{
		Title = "Enter your password";
		Caption = caption;
		EnableCancel = true;
		this.WhenAnyValue(x => x.Password).Subscribe(_ => SetError(nameof(Password), null));
		NextCommand = ReactiveCommand.CreateFromTask(async () =>
		{
			IsBusy = true;
			try
			{
				// The derived key is discarded here; the call only tests the password.
				await Task.Run(() => WalletKeys.GetMasterKey(wallet, Password));
				Close(DialogResultKind.Normal, Password);
			}
			catch (CryptographicException)
			{
				SetError(nameof(Password), "The password is incorrect.");
			}
			finally
			{
				// This runs on success and on failure, so the busy state is reset either way.
				IsBusy = false;
			}
		});
	}

	public string Password
	{
		get => _password;
		set => this.RaiseAndSetIfChanged(ref _password, value);
	}
}
