/*
 * Tests coinjoin rounds run against a local regtest chain and a local coordinator. CoinJoinTests
 * builds the wallet and client directly in a fresh temporary data directory for each test
 * instance. It checks registered inputs, queued payments, anonymity scores, fees, excluded coins
 * and settings limits. CoinJoinPageTests drives the same features through the shared Services and
 * view models, polling the UI thread until state changes.
 */
using System.Reactive.Linq;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using Avalonia.VisualTree;
using GalvaRen.CoinJoin;
using GalvaRen.Fluent;
using GalvaRen.Fluent.Models.Wallets;
using GalvaRen.Fluent.ViewModels;
using GalvaRen.Fluent.ViewModels.Login;
using GalvaRen.Fluent.ViewModels.Wallets;
using GalvaRen.Fluent.ViewModels.Wallets.CoinJoinPayment;
using GalvaRen.Fluent.ViewModels.Wallets.Home.History.Details;
using GalvaRen.Fluent.ViewModels.Wallets.Home.Tiles;
using GalvaRen.Fluent.ViewModels.Wallets.Settings;
using GalvaRen.Fluent.Views.Wallets.Coinjoins.Columns;
using GalvaRen.Models;
using GalvaRen.Stubs.Chain;
using GalvaRen.Stubs.CoinJoin;
using GalvaRen.Wallets;
using NBitcoin;
using static GalvaRen.Tests.TestWallets;

namespace GalvaRen.Tests;

public class CoinJoinTests
{
	private static readonly Network Regtest = Network.RegTest;
	/// <summary>
	/// A new GUID directory per instance gives each test its own chain and wallet files, since
	/// xUnit builds a new instance for each test.
	/// </summary>
	private readonly string _dataDir = Path.Combine(Path.GetTempPath(), "galvaren-coinjoin-" + Guid.NewGuid().ToString("N"));
	private readonly LocalChain _chain;
	private readonly WalletManager _manager;
	private readonly Wallet _wallet;
	private readonly CoinJoinClient _client;
	/// <summary>
	/// Not readonly: the client reads it through the lambda passed at construction. Reassigning it
	/// between RunRound calls changes the limits the next round sees.
	/// </summary>
	private PersistentConfig _config = new();

	public CoinJoinTests()
	{
		_chain = new LocalChain(_dataDir, Regtest);
		_manager = new WalletManager(_dataDir);
		var file = WalletKeys.Create("cj", new Mnemonic(Wordlist.English, WordCount.Twelve).DeriveExtKey("pw"), "pw", Regtest);
		_manager.Add(file);
		_wallet = new Wallet(file, _manager, _chain);
		_wallet.Login("pw");
		_client = new CoinJoinClient(_wallet, new LocalCoordinator(_chain, new FeeRateProvider(_dataDir, "StandIn")), () => _config);
	}

	/// <summary>
	/// Pays each amount to a new receive address, syncing after each, then mines one block so all
	/// coins are confirmed. For example, Fund(0.1m, 0.05m) returns two confirmed coins.
	/// </summary>
	private WalletCoin[] Fund(params decimal[] amounts)
	{
		foreach (var amount in amounts)
		{
			_chain.Pay(_wallet.GetAddress(_wallet.GetNextKey(GalvaRen.Wallets.ScriptType.SegWit, isInternal: false)), Money.Coins(amount));
			_wallet.Synchronize();
		}

		_chain.Mine();
		_wallet.Synchronize();
		return _wallet.Coins.ToArray();
	}

	[Fact]
	public void RoundRegistersTheCoinsPaysTheQueuedPaymentAndRaisesTheScores()
	{
		var coins = Fund(0.1m, 0.05m);
		var destination = new Key().PubKey.GetAddress(ScriptPubKeyType.Segwit, Regtest);
		var payment = _client.AddPayment(destination, Money.Coins(0.01m));

		// RunRound returns the coinjoin's transaction id, or null when no round ran.
		var txId = _client.RunRound();

		var coinjoin = _chain.GetTransaction(txId!)!.Transaction;
		Assert.All(coins, c => Assert.Contains(coinjoin.Inputs, i => i.PrevOut == c.Coin.Outpoint));
		// The joined transaction must have at least 21 inputs, far more than the two funded coins.
		Assert.True(coinjoin.Inputs.Count >= 21);
		Assert.Contains(coinjoin.Outputs, o => o.ScriptPubKey == destination.ScriptPubKey && o.Value == Money.Coins(0.01m));
		Assert.Equal((CoinJoinPaymentState.Completed, txId), (payment.State, payment.TransactionId));
		Assert.All(_wallet.Coins, c => Assert.True(c.AnonymityScore > 1));
		Assert.All(_wallet.Coins, c => Assert.Equal(txId, c.Coin.Outpoint.Hash));
		// The wallet had 0.15 BTC and paid 0.01 BTC out, so 0.14 BTC minus the remaining balance
		// is the total fee.
		var fee = Money.Coins(0.14m) - _wallet.Balance;
		Assert.InRange(fee.Satoshi, 1, 20_000);
	}

	[Fact]
	public void CoinsPaidToTheOutputWalletScoreAsInTheJoiningWalletAndShowAsACoinjoinWithTheJoiningCoinsCost()
	{
		var joining = Fund(0.1m, 0.05m).Select(c => c.Amount).Sum();
		var file = WalletKeys.Create("saver", new Mnemonic(Wordlist.English, WordCount.Twelve).DeriveExtKey("pw"), "pw", Regtest);
		_manager.Add(file);
		var saver = new Wallet(file, _manager, _chain);
		// Setting OutputWallet sends the round's outputs to the saver wallet instead of the
		// joining one.
		_client.OutputWallet = saver;

		var txId = _client.RunRound()!;

		var own = _wallet.GetKeys().Select(_wallet.GetScript).Concat(saver.GetKeys().Select(saver.GetScript)).ToHashSet();
		// Recomputes scores over the joining wallet's history, oldest first, with unconfirmed
		// transactions sorted last through int.MaxValue. Scripts of both wallets count as own. The
		// saver's coins must carry exactly these scores.
		var kept = AnonymityScores.Compute(_wallet.Transactions.OrderBy(t => t.Height ?? int.MaxValue).Select(t => t.Transaction), own.Contains, new Dictionary<OutPoint, double>());
		// The saver wallet is reopened from its saved file, so the scores checked come from
		// loading it, not from the instance used in the round.
		var reopened = new Wallet(_manager.Load("saver"), _manager, _chain);
		var model = new WalletModel(reopened);
		reopened.Synchronize();
		Assert.NotEmpty(reopened.Coins);
		Assert.All(reopened.Coins, c => Assert.Equal(kept[c.Coin.Outpoint], c.AnonymityScore));
		Assert.All(reopened.Coins, c => Assert.True(c.AnonymityScore > 1));
		var received = reopened.Coins.Select(c => c.Amount).Sum();
		Assert.Equal(TransactionType.Coinjoin, model.Transactions.FirstAsync().Wait().Single(t => t.Id == txId.ToString()).Type);

		_chain.Mine();
		foreach (var wallet in new[] { reopened, new Wallet(_manager.Load("cj"), _manager, _chain) })
		{
			var walletModel = new WalletModel(wallet);
			wallet.Synchronize();
			var details = new CoinJoinsDetailsViewModel(walletModel, walletModel.Transactions.FirstAsync().Wait().Single(t => t.Id == txId.ToString()));
			// Both wallets must show the same coinjoin cost: the joined amount minus what the
			// saver received.
			Assert.Equal(joining - received, details.CoinJoinFeeAmount.Btc);
		}

		Assert.InRange((joining - received).Satoshi, 1, 20_000);
	}

	[Fact]
	public void ExcludedCoinsRedCoinIsolationAndTheSettingsLimitsHold()
	{
		var coins = Fund(0.3m, 0.2m, 0.1m);
		var largest = coins.MaxBy(c => c.Amount)!;
		_wallet.File.CoinJoin.ExcludedCoins.Add(largest.Coin.Outpoint.ToString());
		_wallet.File.CoinJoin.RedCoinIsolation = true;

		var selected = Assert.Single(_client.SelectCoins(new FeeRate(10m)));
		// Of the 0.3, 0.2 and 0.1 coins, the 0.3 one is excluded and only the 0.2 coin is
		// selected.
		Assert.Equal(Money.Coins(0.2m), selected.Amount);

		_config = new PersistentConfig { AbsoluteMinInputCount = 50 };
		// A minimum of 50 inputs makes the round refuse to run. It returns null and explains why
		// in StatusText.
		Assert.Null(_client.RunRound());
		Assert.Contains("at least 50", _client.StatusText);
		_config = new PersistentConfig { MaxCoinJoinMiningFeeRate = 1 };
		// A maximum mining fee rate of 1 is below the current rate, so this round is refused too.
		Assert.Null(_client.RunRound());
		Assert.Contains("above the maximum", _client.StatusText);

		_config = new PersistentConfig();
		var txId = _client.RunRound();
		Assert.NotNull(txId);
		Assert.Single(_wallet.Coins, c => c.AnonymityScore == 1 && c.Coin.Outpoint == largest.Coin.Outpoint);
		// After the round, both the excluded coin and the 0.1 coin keep a score of 1.
		Assert.Single(_wallet.Coins, c => c.AnonymityScore == 1 && c.Amount == Money.Coins(0.1m));
		Assert.DoesNotContain(_chain.GetTransaction(txId!)!.Transaction.Inputs, i => i.PrevOut == largest.Coin.Outpoint);
	}

	[Fact]
	public void ACoinExcludedOnTheExcludedCoinsPageIsSavedAndToggledBackIn()
	{
		var coin = Fund(0.2m, 0.1m).MaxBy(c => c.Amount)!;
		var page = new ExcludedCoinsViewModel(_wallet, _client);
		page.CoinList.Coins.Single(c => c.Coin == coin).IsSelected = true;
		page.NextCommand!.Execute(null);
		// Selecting the coin and pressing Next writes its outpoint string to the wallet file and
		// drops it from selection.
		Assert.Equal([coin.Coin.Outpoint.ToString()], _manager.Load("cj").CoinJoin.ExcludedCoins);
		Assert.DoesNotContain(coin, _client.SelectCoins(new FeeRate(10m)));

		page = new ExcludedCoinsViewModel(_wallet, _client);
		// A new page reads the saved exclusion back as a selection. Toggling it off and saving
		// empties the list.
		Assert.True(page.HasSelection);
		page.ToggleSelectionCommand.Execute(null);
		page.NextCommand!.Execute(null);
		Assert.Empty(_manager.Load("cj").CoinJoin.ExcludedCoins);
		Assert.Contains(coin, _client.SelectCoins(new FeeRate(10m)));
	}
}

public class CoinJoinPageTests
{
	/// <summary>
	/// Polls up to tries times with 20 ms gaps, running UI jobs each time. It does not fail on
	/// timeout; the asserts that follow do.
	/// </summary>
	private static async Task WaitAsync(Func<bool> condition, int tries = 500)
	{
		for (var i = 0; i < tries && !condition(); i++)
		{
			await Task.Delay(20);
			Dispatcher.UIThread.RunJobs();
		}
	}

	[AvaloniaFact]
	public async Task PlayRunsARoundWhoseCoinsShowAndAQueuedPaymentWaitsForTheNext()
	{
		var (main, page) = await OpenNewWalletAsync("Coinjoin");
		var wallet = page.WalletModel!.Wallet;
		var chain = (LocalChain)Services.Blockchain;
		chain.Pay(wallet.GetAddress(wallet.GetNextKey(GalvaRen.Wallets.ScriptType.SegWit, isInternal: false)), Money.Coins(0.05m));
		chain.Mine();
		page.WalletModel.Synchronize();

		page.Actions.Single(a => a.Title == "Coinjoin Payments").Command.Execute(null);
		var payments = Assert.IsType<CoinJoinPaymentsViewModel>(main.DialogScreen.CurrentPage);
		payments.AddPaymentCommand.Execute(null);
		var add = Assert.IsType<AddCoinJoinPaymentViewModel>(main.DialogScreen.CurrentPage);
		add.To = "not an address";
		Assert.True(add.HasErrors);
		add.To = new Key().PubKey.GetAddress(ScriptPubKeyType.Segwit, Services.Network).ToString();
		add.AmountBtc = 0.1m;
		add.NextCommand!.Execute(null);
		// Adding the payment returns to the payments page once the payment is pending.
		await WaitAsync(() => payments.HasPendingPayments);
		Assert.Same(payments, main.DialogScreen.CurrentPage);

		page.CoinJoinStateViewModel.PlayCommand.Execute(null);
		// Allows up to 1500 tries, about 30 seconds, for a round to finish and show in the
		// history.
		await WaitAsync(() => page.History!.Items.Any(i => i.Transaction.Type == TransactionType.Coinjoin), 1500);

		Assert.True(main.IsCoinJoinActive);
		Assert.Contains(page.History!.Items, i => i.Transaction.Type == TransactionType.Coinjoin);
		Assert.True(((PrivacyControlTileViewModel)page.Tiles[2]).HasPrivateBalance);
		// The queued 0.1 BTC payment is still pending after this round.
		Assert.True(payments.HasPendingPayments);
		page.History.Items.First(i => i.Transaction.Type == TransactionType.Coinjoin).ShowDetailsCommand!.Execute(null);
		var details = Assert.IsType<CoinJoinsDetailsViewModel>(main.DialogScreen.CurrentPage);
		Assert.Contains(details.OutputList.Coins, c => c.AnonymityScore > 1);
		var window = new Window { Content = details };
		window.Show();
		Dispatcher.UIThread.RunJobs();
		// The details are rendered in a window, so the anonymity score column is checked on real
		// visuals.
		Assert.Contains(window.GetVisualDescendants().OfType<AnonymityScoreColumnView>(), v => v.IsVisible);

		page.CoinJoinStateViewModel.StopCommand.Execute(null);
		await WaitAsync(() => !page.CoinJoinStateViewModel.IsRunning);
		Assert.Equal(("Coinjoin is stopped", false), (page.CoinJoinStateViewModel.StatusText, page.CoinJoinStateViewModel.IsRunning));
	}

	[AvaloniaFact]
	public async Task TurningAutoStartOffDropsTheWaitingStartOnStartsItAgainAndAPlayedRoundIsLeft()
	{
		var (_, page) = await OpenNewWalletAsync("Auto");
		var client = Services.CoinJoinManager.GetClient(page.WalletModel!.Wallet);
		var state = page.CoinJoinStateViewModel;
		var settings = new WalletCoinJoinSettingsViewModel(page.WalletModel);
		// A new wallet with auto coinjoin on waits to start, which this waits for before changing
		// the setting.
		await WaitAsync(() => client.IsAutoWaiting);

		settings.AutoCoinJoin = false;
		settings.SetAutoCoinJoinCommand.Execute(null);
		await WaitAsync(() => state.StatusText == "Coinjoin is stopped");
		Assert.Equal((CoinJoinStatus.Stopped, false, "Coinjoin is stopped"), (client.Status, client.IsAutoWaiting, state.StatusText));

		settings.AutoCoinJoin = true;
		settings.SetAutoCoinJoinCommand.Execute(null);
		await WaitAsync(() => client.IsAutoWaiting);
		Assert.Equal((CoinJoinStatus.Waiting, "Coinjoin will start shortly"), (client.Status, state.StatusText));

		state.PlayCommand.Execute(null);
		settings.AutoCoinJoin = false;
		settings.SetAutoCoinJoinCommand.Execute(null);
		// Turning auto coinjoin off after Play leaves the started round active. Stop ends it so no
		// round outlives the test.
		Assert.True(client.IsActive);
		client.Stop();
	}
}
