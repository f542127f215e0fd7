/*
 * Logs into a newly added wallet through the login page, pays it on the local chain, and checks
 * its history, balance and confirmations. A wrong password must first set an error message that
 * OkCommand clears. The right password must then switch the main screen to the wallet page.
 * Payments reach the wallet only after WalletModel.Synchronize, and the page updates later, so
 * each step is polled with WaitAsync.
 */
using System.Reactive.Linq;
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using GalvaRen.Fluent;
using GalvaRen.Fluent.ViewModels;
using GalvaRen.Fluent.ViewModels.Login;
using GalvaRen.Fluent.ViewModels.Wallets;
using GalvaRen.Stubs.Chain;
using GalvaRen.Wallets;
using NBitcoin;
using static GalvaRen.Tests.TestWallets;

namespace GalvaRen.Tests;

public class WalletTests
{
	[AvaloniaFact]
	public async Task LoginOpensTheWalletWhoseHistoryShowsItsPayments()
	{
		var name = $"Funded {Guid.NewGuid():N}";
		var network = Services.Network;
		Services.WalletManager.Add(WalletKeys.Create(name, new Mnemonic(Wordlist.English, WordCount.Twelve).DeriveExtKey("pw"), "pw", network));
		var main = new MainViewModel();
		main.NavBar.SelectedWallet = main.NavBar.Wallets.Single(w => w.Name == name);
		var login = Assert.IsType<LoginViewModel>(main.MainScreen.CurrentPage);

		login.Password = "wrong";
		login.NextCommand!.Execute(null);
		// The failed login is reported through ErrorMessage once the command has run, so the test
		// waits for it.
		await WaitAsync(() => login.ErrorMessage is not null);
		Assert.NotNull(login.ErrorMessage);
		// OkCommand clears the error, so the retry starts without one.
		login.OkCommand.Execute(null);
		Assert.Null(login.ErrorMessage);

		login.Password = "pw";
		login.NextCommand.Execute(null);
		await WaitAsync(() => main.MainScreen.CurrentPage is WalletViewModel);
		var page = Assert.IsType<WalletViewModel>(main.MainScreen.CurrentPage);
		var wallet = page.WalletModel!.Wallet;

		var chain = (LocalChain)Services.Blockchain;
		// Both payments go to one address, giving two transactions but one used address.
		var address = wallet.GetAddress(wallet.GetNextKey(GalvaRen.Wallets.ScriptType.SegWit, isInternal: false));
		chain.Pay(address, Money.Coins(0.01m));
		chain.Pay(address, Money.Coins(0.02m));
		// One Mine confirms both payments, so each history item has 1 confirmation; the second
		// Mine raises both to 2.
		chain.Mine();
		page.WalletModel.Synchronize();
		await WaitAsync(() => page.History!.Items.Count == 2);

		// FirstAsync takes the current balance from the Balances observable: 0.01 + 0.02 = 0.03.
		Assert.Equal(Money.Coins(0.03m), (await page.WalletModel.Balances.FirstAsync()).Btc);
		Assert.Equal(2, page.History!.Items.Count);
		Assert.All(page.History.Items, item => Assert.Equal(1, item.Transaction.WalletTransaction.Confirmations));
		chain.Mine();
		page.WalletModel.Synchronize();
		await WaitAsync(() => page.History.Items.All(i => i.Transaction.WalletTransaction.Confirmations == 2));
		Assert.All(page.History.Items, item => Assert.Equal(2, item.Transaction.WalletTransaction.Confirmations));
	}
}
