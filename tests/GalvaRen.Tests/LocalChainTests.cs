/*
 * Exercises the local chain directly. It covers a payment made through the command-line entry
 * point, mining, and the broadcast rules for bad signatures, double spends and fee-based
 * replacement. The command and the chain object share one data directory, so a payment made by the
 * command is seen through a chain created before it. Helpers fund the key's segwit address in a
 * mined block and sweep a coin back to that same address at a chosen fee rate.
 */
using GalvaRen.Stubs.Chain;
using NBitcoin;

namespace GalvaRen.Tests;

public class LocalChainTests
{
	private static readonly Network Regtest = Network.RegTest;
	/// <summary>
	/// xUnit builds a new class instance for each test, so every test gets its own directory and
	/// key.
	/// </summary>
	private readonly string _dataDir = Path.Combine(Path.GetTempPath(), "galvaren-chain-" + Guid.NewGuid().ToString("N"));
	private readonly Key _key = new();

	private BitcoinAddress Address => _key.PubKey.GetAddress(ScriptPubKeyType.Segwit, Regtest);

	[Fact]
	public void CommandPaymentReachesTheWalletAndConfirms()
	{
		var chain = new LocalChain(_dataDir, Regtest);
		// Exit code 0 is success; output and error text are discarded.
		Assert.Equal(0, ChainCommand.Run(["pay", $"--datadir={_dataDir}", "--network=regtest", Address.ToString(), "0.5"], TextWriter.Null, TextWriter.Null));

		var payment = Assert.Single(chain.GetTransactions([Address.ScriptPubKey]));
		// A null height marks the payment as unconfirmed.
		Assert.Null(payment.Height);
		Assert.Contains(payment.Transaction.Outputs, o => o.ScriptPubKey == Address.ScriptPubKey && o.Value == Money.Coins(0.5m));
		var tip = chain.TipHeight;

		Assert.Equal(0, ChainCommand.Run(["mine", $"--datadir={_dataDir}", "--network=regtest"], TextWriter.Null, TextWriter.Null));
		// Mining one block raises the tip by one and confirms the payment at that new height.
		Assert.Equal(tip + 1, chain.TipHeight);
		Assert.Equal(tip + 1, chain.GetTransaction(payment.Transaction.GetHash())!.Height);
	}

	[Fact]
	public void BroadcastRefusesDoubleSpendAndBadSignature()
	{
		var chain = new LocalChain(_dataDir, Regtest);
		var coin = Received(chain, Money.Coins(1m));

		var tampered = Spend(coin, 2m, rbf: false);
		// The output value is lowered after signing, so the signature no longer matches and script
		// verification rejects it.
		tampered.Outputs[0].Value -= Money.Satoshis(1000);
		Assert.Contains("script verification", Assert.Throws<InvalidOperationException>(() => chain.Broadcast(tampered)).Message);

		chain.Broadcast(Spend(coin, 2m, rbf: false));
		// A second spend of the same coin without the opt-in replacement flag is refused, even at
		// 10 sat/vB.
		Assert.Contains("Double spend", Assert.Throws<InvalidOperationException>(() => chain.Broadcast(Spend(coin, 10m, rbf: false))).Message);
	}

	[Fact]
	public void HigherFeeReplacementReplacesTheOriginalAndItsChild()
	{
		var chain = new LocalChain(_dataDir, Regtest);
		var coin = Received(chain, Money.Coins(1m));
		var original = Spend(coin, 2m, rbf: true);
		chain.Broadcast(original);
		// The child spends the original's only output, since Spend sends everything to one
		// address.
		var child = Spend(original.Outputs.AsCoins().First(), 2m, rbf: true);
		chain.Broadcast(child);

		// A 2.5 sat/vB replacement of the original is refused, while the 10 sat/vB one below is
		// accepted and evicts both the original and its child.
		Assert.Throws<InvalidOperationException>(() => chain.Broadcast(Spend(coin, 2.5m, rbf: true)));
		var replacement = Spend(coin, 10m, rbf: true);
		chain.Broadcast(replacement);

		Assert.Null(chain.GetTransaction(original.GetHash()));
		Assert.Null(chain.GetTransaction(child.GetHash()));
		// The mined funding payment has a height, so the only unconfirmed transaction left at the
		// address is the replacement.
		Assert.Equal(replacement.GetHash(), Assert.Single(chain.GetTransactions([Address.ScriptPubKey]), t => t.Height is null).Transaction.GetHash());
	}

	/// <summary>
	/// Pays the amount to the test key's address, mines it, and returns that output as a spendable
	/// coin.
	/// </summary>
	private Coin Received(LocalChain chain, Money amount)
	{
		var payment = chain.Pay(Address, amount);
		chain.Mine();
		return payment.Outputs.AsCoins().Single(c => c.ScriptPubKey == Address.ScriptPubKey);
	}

	/// <summary>
	/// Sweeps the whole coin back to the same address, less the fee estimated at the given rate;
	/// BuildTransaction(true) signs with the test key.
	/// </summary>
	private Transaction Spend(ICoin coin, decimal satPerVByte, bool rbf) =>
		Regtest.CreateTransactionBuilder()
			.AddCoins(coin)
			.AddKeys(_key)
			.SendAll(Address)
			.SendEstimatedFees(new FeeRate(satPerVByte))
			.SetOptInRBF(rbf)
			.BuildTransaction(true);
}
