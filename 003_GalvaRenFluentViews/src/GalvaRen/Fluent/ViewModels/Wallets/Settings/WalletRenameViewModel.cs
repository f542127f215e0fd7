/*
 * Edits a new wallet name with live checking and applies it on Next. Each edit is checked by the
 * wallet manager against the current name. Next tries the rename, shows any error it returns and
 * leaves the page only on success.
 */
using System.Reactive.Linq;
using GalvaRen.Fluent.ViewModels.Navigation;
using ReactiveUI;

namespace GalvaRen.Fluent.ViewModels.Wallets.Settings;

/// <summary>
/// Renames the wallet; Save keeps the name unless it is empty or another wallet's.
/// </summary>
public class WalletRenameViewModel : RoutableViewModel
{
	private string _newWalletName;

	public WalletRenameViewModel(WalletViewModel wallet)
	{
		Title = "Rename Wallet";
		EnableCancel = true;
		_newWalletName = wallet.Name;
		// Skip(1) keeps the starting name from being checked.
		this.WhenAnyValue(x => x.NewWalletName).Skip(1).Subscribe(name => SetError(nameof(NewWalletName), Services.WalletManager.ValidateName(name, wallet.Name)));
		NextCommand = ReactiveCommand.Create(() =>
		{
			var error = wallet.Rename(NewWalletName);
			SetError(nameof(NewWalletName), error);
			if (error is null)
			{
				Navigate().Clear();
			}
		});
	}

	public string NewWalletName
	{
		get => _newWalletName;
		set => this.RaiseAndSetIfChanged(ref _newWalletName, value);
	}
}
