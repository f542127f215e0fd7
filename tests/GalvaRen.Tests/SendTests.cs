/*
 * Drives a payment through the send dialogs of a logged-in wallet that holds three coins: 0.3, 0.2
 * and 0.05 BTC. On the way it checks refusals for a wrong-network address, an amount too large and
 * a fee rate too low. It chooses a single coin by hand, sets 3 sat/vB, signs with the password,
 * and then verifies on the chain, in the wallet and in the receiving wallet. A second case loads a
 * raw transaction: malformed hex opens an error dialog, and valid hex is broadcast. Show builds
 * each page's view, so bindings run as they would in the app.
 */
using System.Reactive.Linq;
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using GalvaRen.Fluent;
using GalvaRen.Fluent.ViewModels;
using GalvaRen.Fluent.ViewModels.Dialogs;
using GalvaRen.Fluent.ViewModels.Login;
using GalvaRen.Fluent.ViewModels.Navigation;
using GalvaRen.Fluent.ViewModels.TransactionBroadcasting;
using GalvaRen.Fluent.ViewModels.Wallets;
using GalvaRen.Fluent.ViewModels.Wallets.Send;
using GalvaRen.Stubs.Chain;
using GalvaRen.Wallets;
using NBitcoin;
using ScriptType = GalvaRen.Wallets.ScriptType;

namespace GalvaRen.Tests;

public class SendTests
{
	/// <summary>
	/// Polls up to 300 times, 20 ms apart (about six seconds), running queued UI work between
	/// checks; it returns without error on timeout.
	/// </summary>
	private static async Task WaitAsync(Func<bool> condition)
	{
		for (var i = 0; i < 300 && !condition(); i++)
		{
			await Task.Delay(20);
			Dispatcher.UIThread.RunJobs();
		}
	}

	/// <summary>
	/// Shows the page's view, so that its markup loads and binds.
	/// </summary>
	private static void Show(object page)
	{
		new Avalonia.Controls.Window { Content = new ViewLocator().Build(page), DataContext = page }.Show();
		Dispatcher.UIThread.RunJobs();
	}

	/// <summary>
	/// Creates, registers and logs in a software wallet with password "pw" under a unique name.
	/// </summary>
	private static Wallet NewWallet(out string name)
	{
		name = $"Send {Guid.NewGuid():N}";
		var file = WalletKeys.Create(name, new Mnemonic(Wordlist.English, WordCount.Twelve).DeriveExtKey("pw"), "pw", Services.Network);
		Services.WalletManager.Add(file);
		var wallet = new Wallet(file, Services.WalletManager, Services.Blockchain);
		wallet.Login("pw");
		return wallet;
	}

	[AvaloniaFact]
	public async Task PaymentFromTheSendPagesPaysTheAmountAtTheTypedRateFromTheChosenCoins()
	{
		var chain = (LocalChain)Services.Blockchain;
		// A second wallet receives the payment, so its balance can be checked at the end.
		var receiver = NewWallet(out _);
		var destination = receiver.GetAddress(receiver.GetNextKey(ScriptType.SegWit, isInternal: false));
		NewWallet(out var name);
		var main = new MainViewModel();
		main.NavBar.SelectedWallet = main.NavBar.Wallets.Single(w => w.Name == name);
		var login = Assert.IsType<LoginViewModel>(main.MainScreen.CurrentPage);
		login.Password = "pw";
		login.NextCommand!.Execute(null);
		await WaitAsync(() => main.MainScreen.CurrentPage is WalletViewModel);
		var page = (WalletViewModel)main.MainScreen.CurrentPage!;
		var wallet = page.WalletModel!.Wallet;
		var keys = Enumerable.Range(0, 2).Select(_ => wallet.GetNextKey(ScriptType.SegWit, isInternal: false)).ToList();
		chain.Pay(wallet.GetAddress(keys[0]), Money.Coins(0.3m));
		keys[0].IsUsed = true;
		chain.Pay(wallet.GetAddress(wallet.GetNextKey(ScriptType.SegWit, isInternal: false)), Money.Coins(0.2m));
		chain.Pay(wallet.GetAddress(wallet.GetNextKey(ScriptType.SegWit, isInternal: false)), Money.Coins(0.05m));
		chain.Mine();
		page.WalletModel.Synchronize();
		// Waits until the wallet has seen all three mined coins.
		await WaitAsync(() => wallet.Coins.Count == 3);

		page.Actions.Single(a => a.Title == "Send").Command.Execute(null);
		var send = Assert.IsType<SendViewModel>(main.DialogScreen.CurrentPage);
		Show(send);
		// An address from the other network and 0.6 BTC, more than the 0.55 held, are both
		// refused, and the page stays open.
		send.To = new Key().PubKey.GetAddress(ScriptPubKeyType.Segwit, wallet.Network == Network.Main ? Network.TestNet : Network.Main).ToString();
		send.AmountBtc = "0.6";
		send.NextCommand!.Execute(null);
		Assert.Equal($"This is no {wallet.Network.Name} address.", send.GetErrors(nameof(send.To)).Cast<string>().Single());
		Assert.Contains("more than", send.GetErrors(nameof(send.AmountBtc)).Cast<string>().Single());
		Assert.IsType<SendViewModel>(main.DialogScreen.CurrentPage);

		send.To = destination.ToString();
		send.AmountBtc = "0.1";
		// The USD amount is 0.1 times the exchange rate, with two decimals in invariant culture.
		Assert.Equal((0.1m * Services.UsdExchangeRate.Value).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture), send.AmountUsd);
		send.Label = "Bob";
		// Selects only the coins worth btc, checks the selected sum, confirms, waits for the coin
		// text to change, then presses Next.
		async Task ChooseCoinAndContinueAsync(decimal btc)
		{
			send.ManualControlCommand.Execute().Subscribe();
			var coins = Assert.IsType<ManualControlDialogViewModel>(main.DialogScreen.CurrentPage);
			Show(coins);
			foreach (var coin in coins.CoinList.Coins)
			{
				coin.IsSelected = coin.Coin.Amount == Money.Coins(btc);
			}

			Assert.Equal(Money.Coins(btc), (await coins.SelectedAmount.FirstAsync()).Btc);
			var chosenBefore = send.SelectedCoinsText;
			coins.NextCommand!.Execute(null);
			await WaitAsync(() => send.SelectedCoinsText != chosenBefore);
			send.NextCommand.Execute(null);
		}

		// Too few coins chosen: refused. More chosen: the amount is checked afresh and the payment goes on.
		await ChooseCoinAndContinueAsync(0.05m);
		// The 0.05 coin alone cannot pay 0.1, so the amount is refused against the chosen coins.
		Assert.Contains("more than the 0.05", send.GetErrors(nameof(send.AmountBtc)).Cast<string>().Single());
		Assert.IsType<SendViewModel>(main.DialogScreen.CurrentPage);
		await ChooseCoinAndContinueAsync(0.2m);

		var fee = Assert.IsType<SendFeeViewModel>(main.DialogScreen.CurrentPage);
		Show(fee);
		fee.AdvancedOptionsCommand.Execute().Subscribe();
		var custom = Assert.IsType<CustomFeeRateDialogViewModel>(main.DialogScreen.CurrentPage);
		Show(custom);
		// 0.5 sat/vB is refused; 3 is accepted and closes the custom fee view.
		custom.CustomFee = "0.5";
		custom.NextCommand!.Execute(null);
		Assert.NotEmpty(custom.GetErrors(nameof(custom.CustomFee)));
		custom.CustomFee = "3";
		custom.NextCommand.Execute(null);
		await WaitAsync(() => !fee.CustomFeeViewModel.IsCustomFeeVisible);
		Assert.Equal(3m, fee.CustomFeeViewModel.FeeRate);
		fee.NextCommand!.Execute(null);

		await WaitAsync(() => main.DialogScreen.CurrentPage is TransactionPreviewViewModel);
		var preview = Assert.IsType<TransactionPreviewViewModel>(main.DialogScreen.CurrentPage);
		Show(preview);
		preview.Password = "pw";
		// The password is needed to sign before broadcasting.
		preview.NextCommand!.Execute(null);
		await WaitAsync(() => main.DialogScreen.CurrentPage is SendSuccessViewModel);
		Show(Assert.IsType<SendSuccessViewModel>(main.DialogScreen.CurrentPage));

		var tx = preview.Payment.Transaction;
		var sent = chain.GetTransaction(tx.GetHash())!.Transaction;
		Assert.Equal(Money.Coins(0.2m), Assert.Single(preview.Payment.SpentCoins).Amount);
		Assert.Equal(Money.Coins(0.1m), sent.Outputs.Single(o => o.ScriptPubKey == destination.ScriptPubKey).Value);
		// Fee rate = (0.2 input − total out) / virtual size; allowing ±0.1 around 3 absorbs the
		// difference between the estimated and actual size.
		var feeRate = new FeeRate(Money.Coins(0.2m) - sent.TotalOut, sent.GetVirtualSize()).SatoshiPerByte;
		Assert.InRange(feeRate, 2.9m, 3.1m);
		var change = sent.Outputs.Single(o => o.ScriptPubKey != destination.ScriptPubKey);
		// The change goes to an internal key of the wallet.
		Assert.Contains(wallet.Coins, c => c.Coin.TxOut.ScriptPubKey == change.ScriptPubKey && c.Key.IsInternal);
		// Start 0.55, minus 0.1 paid, minus the fee: 0.45 − fee.
		Assert.Equal(Money.Coins(0.45m) - (Money.Coins(0.2m) - sent.TotalOut), wallet.Balance);
		Assert.Contains("Bob", wallet.Transactions.Single(t => t.Id == sent.GetHash()).Labels);
		receiver.Synchronize();
		Assert.Equal(Money.Coins(0.1m), receiver.Balance);
	}

	[AvaloniaFact]
	public async Task LoadTransactionRefusesMalformedInputAndBroadcastsARawTransaction()
	{
		var chain = (LocalChain)Services.Blockchain;
		var wallet = NewWallet(out _);
		chain.Pay(wallet.GetAddress(wallet.GetNextKey(ScriptType.SegWit, isInternal: false)), Money.Coins(0.05m));
		chain.Mine();
		wallet.Synchronize();
		var main = new MainViewModel();
		var page = new LoadTransactionViewModel();
		// Clear mode puts the load page alone on the dialog stack.
		RoutableViewModel.NavigateTo(page, NavigationTarget.DialogScreen, NavigationMode.Clear);
		Show(page);

		// The error dialog for bad hex opens before LoadAsync completes, so it is confirmed first
		// and the task awaited after.
		var loading = page.LoadAsync("02000000deadbeef");
		var error = Assert.IsType<ShowErrorDialogViewModel>(main.CompactDialogScreen.CurrentPage);
		error.NextCommand!.Execute(null);
		await loading;
		Assert.Same(page, main.DialogScreen.CurrentPage);

		// Build signs by default, so loading its hex broadcasts a valid transaction and ends on
		// the success page.
		var payment = PaymentBuilder.Build(wallet, chain.FaucetAddress, Money.Coins(0.01m), new FeeRate(2m));
		await page.LoadAsync(payment.Transaction.ToHex());
		Assert.NotNull(chain.GetTransaction(payment.Transaction.GetHash()));
		Assert.IsType<SuccessViewModel>(main.DialogScreen.CurrentPage);
	}
}
