/*
 * Takes the wallet's name and checks it on each edit after the first value, and again on Next. It
 * then stores the name trimmed and opens the page chosen by options.AfterName.
 */
using System.Reactive.Linq;
using GalvaRen.Fluent.ViewModels.Navigation;
using GalvaRen.Wallets;
using ReactiveUI;

namespace GalvaRen.Fluent.ViewModels.AddWallet;

public class WalletNamePageViewModel : RoutableViewModel
{
	public const int WalletNameMaxLength = WalletManager.MaxNameLength;

	private string _walletName = "";

	public WalletNamePageViewModel(WalletCreationOptions options)
	{
		Title = "Wallet Name";
		EnableBack = true;
		EnableCancel = true;
		// Skip(1) keeps the empty starting name from showing "required" before anything is typed.
		this.WhenAnyValue(x => x.WalletName).Skip(1).Subscribe(name => SetError(nameof(WalletName), Validate(name)));
		NextCommand = ReactiveCommand.Create(() =>
		{
			var error = Validate(WalletName);
			SetError(nameof(WalletName), error);
			if (error is null)
			{
				options.WalletName = WalletName.Trim();
				Navigate().To(options.AfterName(options));
			}
		});
	}

	public string WalletName
	{
		get => _walletName;
		set => this.RaiseAndSetIfChanged(ref _walletName, value);
	}

	/// <summary>
	/// The checks run in order and only the first failure is shown. The length check uses the
	/// trimmed name, while the existence check uses the untrimmed one.
	/// </summary>
	private static string? Validate(string name) =>
		string.IsNullOrWhiteSpace(name) ? "The name is required."
		: name.Trim().Length > WalletNameMaxLength ? $"The name can be at most {WalletNameMaxLength} characters."
		: name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 ? "The name contains a character that can't be used."
		: Services.WalletManager.Exists(name) ? "A wallet with this name already exists."
		: null;
}
