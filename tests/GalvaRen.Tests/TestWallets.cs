using Avalonia.Threading;
using GalvaRen.Fluent;
using GalvaRen.Fluent.ViewModels;
using GalvaRen.Fluent.ViewModels.Login;
using GalvaRen.Fluent.ViewModels.Wallets;
using GalvaRen.Wallets;
using NBitcoin;

namespace GalvaRen.Tests;

/// <summary>
/// What the wallet-page tests share: waiting for the UI, and a new wallet opened as a user would.
/// </summary>
internal static class TestWallets
{
	public static async Task WaitAsync(Func<bool> condition, int tries = 200)
	{
		for (var i = 0; i < tries && !condition(); i++)
		{
			await Task.Delay(20);
			Dispatcher.UIThread.RunJobs();
		}
	}

	/// <summary>
	/// Adds a wallet with the password "pw", selects it in a new main view model and logs in.
	/// </summary>
	public static async Task<(MainViewModel Main, WalletViewModel Page)> OpenNewWalletAsync(string namePrefix)
	{
		var name = $"{namePrefix} {Guid.NewGuid():N}";
		Services.WalletManager.Add(WalletKeys.Create(name, new Mnemonic(Wordlist.English, WordCount.Twelve).DeriveExtKey("pw"), "pw", Services.Network));
		var main = new MainViewModel();
		main.NavBar.SelectedWallet = main.NavBar.Wallets.Single(w => w.Name == name);
		var login = Assert.IsType<LoginViewModel>(main.MainScreen.CurrentPage);
		login.Password = "pw";
		login.NextCommand!.Execute(null);
		await WaitAsync(() => main.MainScreen.CurrentPage is WalletViewModel);
		return (main, Assert.IsType<WalletViewModel>(main.MainScreen.CurrentPage));
	}
}
