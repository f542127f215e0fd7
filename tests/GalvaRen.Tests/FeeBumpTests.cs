/*
 * Tests fee bumping on a local regtest wallet. It covers replacing a sent transaction at a higher
 * rate, paid from change or from the recipient, and a child transaction that speeds up a received
 * parent. It also covers cancelling a send back to the wallet and the history row's details and
 * speed-up dialog. Each helper funds, builds and finds transactions, so each fact can compare fees
 * and rates before and after the bump is broadcast.
 */
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using GalvaRen.Fluent;
using GalvaRen.Fluent.Models.Wallets;
using GalvaRen.Fluent.ViewModels;
using GalvaRen.Fluent.ViewModels.Login;
using GalvaRen.Fluent.ViewModels.Wallets;
using GalvaRen.Fluent.ViewModels.Wallets.Home.History.Details;
using GalvaRen.Fluent.ViewModels.Wallets.Home.History.Features;
using GalvaRen.Stubs.Chain;
using GalvaRen.Wallets;
using NBitcoin;
using static GalvaRen.Tests.TestWallets;

namespace GalvaRen.Tests;

public class FeeBumpTests
{
	private static readonly Network Regtest = Network.RegTest;
	private static readonly FeeRate Target = new(20m);
	private readonly string _dataDir = Path.Combine(Path.GetTempPath(), "galvaren-bump-" + Guid.NewGuid().ToString("N"));
	private readonly LocalChain _chain;
	private readonly Wallet _wallet;

	public FeeBumpTests()
	{
		_chain = new LocalChain(_dataDir, Regtest);
		var manager = new WalletManager(_dataDir);
		// The key uses no mnemonic passphrase; "pw" is only the wallet password.
		var file = WalletKeys.Create("Bump", new Mnemonic(Wordlist.English, WordCount.Twelve).DeriveExtKey(), "pw", Regtest);
		manager.Add(file);
		_wallet = new Wallet(file, manager, _chain);
		_wallet.Login("pw");
	}

	private BitcoinAddress Address(bool isInternal = false) => _wallet.GetAddress(_wallet.GetNextKey(GalvaRen.Wallets.ScriptType.SegWit, isInternal));

	private WalletTransaction Find(Transaction tx) => _wallet.Transactions.Single(t => t.Id == tx.GetHash());

	/// <summary>
	/// Funds 0.01 BTC and confirms it, then spends all wallet coins to a random address at 2 sat/vB
	/// with change to an internal address. The transaction is broadcast unconfirmed, and the
	/// wallet's record of it is returned.
	/// </summary>
	private WalletTransaction Send(Money amount)
	{
		_chain.Pay(Address(), Money.Coins(0.01m));
		_chain.Mine();
		_wallet.Synchronize();
		var tx = _wallet.CreateTransactionBuilder(_wallet.Coins)
			.Send(new Key().GetAddress(ScriptPubKeyType.Segwit, Regtest), amount)
			.SetChange(Address(isInternal: true))
			.SendEstimatedFees(new FeeRate(2m))
			.BuildTransaction(true);
		_wallet.Broadcast(tx);
		return Find(tx);
	}

	/// <summary>
	/// Satoshis per virtual byte. For example, a 2820 sat fee over 141 vB gives 20.
	/// </summary>
	private static decimal Rate(Money fee, int size) => (decimal)fee.Satoshi / size;

	[Fact]
	public void ReplacementPaysAHigherRateFromTheChangeOrElseFromTheRecipient()
	{
		var original = Send(Money.Coins(0.004m));
		var bump = FeeBumper.SpeedUp(_wallet, original, Target);
		// Sending 0.004 of 0.01 BTC leaves change, so the higher fee comes out of the wallet's own
		// change.
		Assert.True(bump.AreWePayingTheFee);
		_wallet.Broadcast(bump.Transaction, bump.Labels, bump.Kind);

		// Broadcasting the replacement removes the original from the chain.
		Assert.Null(_chain.GetTransaction(original.Id));
		var replacement = Find(bump.Transaction);
		Assert.True(replacement.FeeRate! > original.FeeRate!);
		Assert.True(Rate(replacement.Fee!, replacement.Transaction.GetVirtualSize()) >= 20);
		// The bump cost is exactly the added fee over the original.
		Assert.Equal(original.Fee! + bump.Cost, replacement.Fee);
		Assert.Contains(replacement.Transaction.Outputs, o => o.Value == Money.Coins(0.004m));
		Assert.True(FeeBumper.HasBeenSpedUp(_wallet, replacement));

		var all = Send(Money.Coins(0.01m) - Money.Satoshis(1000));
		var fromRecipient = FeeBumper.SpeedUp(_wallet, all, Target);
		// Sending 0.01 BTC minus 1000 sat is expected to leave the replacement's extra fee to come
		// from the recipient's output.
		Assert.False(fromRecipient.AreWePayingTheFee);
		_wallet.Broadcast(fromRecipient.Transaction, fromRecipient.Labels, fromRecipient.Kind);
		Assert.True(Find(fromRecipient.Transaction).FeeRate! > all.FeeRate!);

		_chain.Mine();
		_wallet.Synchronize();
		// Once the transaction is confirmed, it can no longer be sped up.
		Assert.Throws<InvalidOperationException>(() => FeeBumper.SpeedUp(_wallet, Find(fromRecipient.Transaction), Target));
	}

	[Fact]
	public void ChildPaysForAReceivedParentUpToTheTargetRate()
	{
		// The parent is received at 1 sat/vB. The wallet did not send it, so the bump must be a
		// child spending its output.
		var parent = _chain.Pay(Address(), Money.Coins(0.01m), new FeeRate(1m));
		_wallet.Synchronize();
		var bump = FeeBumper.SpeedUp(_wallet, Find(parent), Target);
		Assert.Equal(FeeBumper.ChildKind, bump.Kind);
		_wallet.Broadcast(bump.Transaction, bump.Labels, bump.Kind);

		var parentFee = FeeBumper.TransactionFee(_wallet, parent)!;
		var childFee = FeeBumper.TransactionFee(_wallet, bump.Transaction)!;
		Assert.Equal(bump.Cost, childFee);
		// Parent and child together must average at least 20 sat/vB over their combined virtual
		// size.
		Assert.True(Rate(parentFee + childFee, parent.GetVirtualSize() + bump.Transaction.GetVirtualSize()) >= 20);
		Assert.True(FeeBumper.HasBeenSpedUp(_wallet, Find(parent)));
		Assert.NotNull(_chain.GetTransaction(bump.Transaction.GetHash()));
	}

	[Fact]
	public void CancellationPaysTheCoinsBackToTheWallet()
	{
		var original = Send(Money.Coins(0.004m));
		var cancel = FeeBumper.Cancel(_wallet, original, Target);
		_wallet.Broadcast(cancel.Transaction, cancel.Labels, cancel.Kind);

		Assert.Null(_chain.GetTransaction(original.Id));
		// The original send is gone and everything returns to the wallet, so only the cancel cost
		// is lost from the 0.01 BTC.
		Assert.Equal(Money.Coins(0.01m) - cancel.Cost, _wallet.Balance);
		// Every output of the cancelling transaction belongs to the wallet.
		Assert.Equal(Find(cancel.Transaction).Transaction.Outputs.Count, Find(cancel.Transaction).OwnOutputs.Count);
		var received = _chain.Pay(Address(), Money.Coins(0.001m));
		_wallet.Synchronize();
		// A received payment is not the wallet's to cancel, so Cancel throws.
		Assert.Throws<InvalidOperationException>(() => FeeBumper.Cancel(_wallet, Find(received), Target));
	}

	[AvaloniaFact]
	public async Task HistoryRowShowsDetailsAndSpeedsUpAReceivedPayment()
	{
		var (main, page) = await OpenNewWalletAsync("Speed");
		var wallet = page.WalletModel!.Wallet;
		var address = wallet.GetAddress(wallet.GetNextKey(GalvaRen.Wallets.ScriptType.SegWit, isInternal: false));
		((LocalChain)Services.Blockchain).Pay(address, Money.Coins(0.01m), new FeeRate(1m));
		page.WalletModel.Synchronize();
		await WaitAsync(() => page.History!.Items.Count == 1);
		var row = Assert.Single(page.History!.Items);
		Assert.True(row.CanBeSpedUp);

		row.ShowDetailsCommand!.Execute(null);
		var details = Assert.IsType<TransactionDetailsViewModel>(main.DialogScreen.CurrentPage);
		// Builds the view through ViewLocator in a shown window, so the details are checked with
		// their view bound.
		new Window { Content = new ViewLocator().Build(details) }.Show();
		Dispatcher.UIThread.RunJobs();
		Assert.Equal(Money.Coins(0.01m), details.Amount.Btc);
		Assert.Equal([address.ToString()], details.DestinationAddresses);
		// The received payment was sent at 1 sat/vB, so the rounded rate shown is 1.
		Assert.Equal(1m, Math.Round(details.FeeRate.SatoshiPerByte));
		details.NextCommand!.Execute(null);

		row.SpeedUpTransactionCommand!.Execute(null);
		var dialog = Assert.IsType<SpeedUpTransactionDialogViewModel>(main.DialogScreen.CurrentPage);
		new Window { Content = new ViewLocator().Build(dialog) }.Show();
		dialog.NextCommand!.Execute(null);
		await WaitAsync(() => page.History.Items.Count == 2);
		Assert.Contains(page.History.Items, i => i.Transaction.Type == TransactionType.CPFP);
		// The speed-up adds a CPFP row, and the original incoming row is marked as sped up.
		Assert.Contains(page.History.Items, i => i.HasBeenSpedUp && i.Transaction.Type == TransactionType.IncomingTransaction);
	}
}
