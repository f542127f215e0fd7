using NBitcoin;

namespace GalvaRen.Wallets;

/// <summary>
/// A signed transaction that speeds up or cancels an unconfirmed one. Cost is what it adds to the fees
/// already paid (for a cancellation: its whole fee); AreWePayingTheFee is false when the recipient's
/// output pays it. Kind is what the history calls the transaction (see Wallet.Broadcast).
/// </summary>
public record FeeBump(Transaction Transaction, Money Cost, bool AreWePayingTheFee, string Kind, IReadOnlyList<string> Labels);

/// <summary>
/// Fee bumps of unconfirmed transactions: replace-by-fee where the wallet sent the transaction, a child
/// paying for its parent where the wallet received it, and cancellation by a replacement paying the wallet.
/// </summary>
public static class FeeBumper
{
	public const string SpeedUpKind = "SpeedUp";
	public const string ChildKind = "CPFP";
	public const string CancellationKind = "Cancellation";

	private static readonly Money Dust = Money.Satoshis(546);

	public static bool CanSpeedUp(Wallet wallet, WalletTransaction transaction) =>
		!wallet.IsWatchOnly && !transaction.IsConfirmed && (transaction.IsOwnInputs || UnspentOutputs(wallet, transaction).Count > 0);

	public static bool CanCancel(Wallet wallet, WalletTransaction transaction) =>
		!wallet.IsWatchOnly && !transaction.IsConfirmed && transaction.IsOwnInputs;

	/// <summary>
	/// Whether the transaction replaced another to go faster or has a child paying for it.
	/// </summary>
	public static bool HasBeenSpedUp(Wallet wallet, WalletTransaction transaction) =>
		wallet.File.TransactionKinds.GetValueOrDefault(transaction.Id.ToString()) == SpeedUpKind
		|| wallet.Transactions.Any(t => wallet.File.TransactionKinds.GetValueOrDefault(t.Id.ToString()) == ChildKind
			&& t.Transaction.Inputs.Any(i => i.PrevOut.Hash == transaction.Id));

	/// <summary>
	/// Throws InvalidOperationException when the transaction can't be sped up.
	/// </summary>
	public static FeeBump SpeedUp(Wallet wallet, WalletTransaction transaction, FeeRate target)
	{
		if (!CanSpeedUp(wallet, transaction))
		{
			throw new InvalidOperationException("Only an unconfirmed transaction with coins of this wallet can be sped up.");
		}

		return transaction.IsOwnInputs ? Replace(wallet, transaction, target) : PayForParent(wallet, transaction, target);
	}

	/// <summary>
	/// A replacement of a transaction the wallet sent that spends the same coins back to a new change address of the wallet.
	/// </summary>
	public static FeeBump Cancel(Wallet wallet, WalletTransaction transaction, FeeRate target)
	{
		if (!CanCancel(wallet, transaction))
		{
			throw new InvalidOperationException("Only an unconfirmed transaction the wallet sent can be cancelled.");
		}

		var coins = OwnCoins(wallet, transaction);
		var cancellation = wallet.Network.CreateTransaction();
		foreach (var input in transaction.Transaction.Inputs)
		{
			cancellation.Inputs.Add(new TxIn(input.PrevOut) { Sequence = new Sequence(0xfffffffd) });
		}

		var key = wallet.GetNextKey(wallet.File.PreferredScriptType, isInternal: true);
		var total = coins.Select(c => c.Amount).Sum();
		cancellation.Outputs.Add(total, wallet.GetScript(key));
		var fee = Sign(wallet, coins, cancellation, size => ReplacementFee(wallet, transaction, target, size), fee => cancellation.Outputs[0].Value = total - fee);
		if (cancellation.Outputs[0].Value < Dust)
		{
			throw new InvalidOperationException("The coins of this transaction can't pay the fee of a cancellation.");
		}

		return new FeeBump(cancellation, fee, true, CancellationKind, transaction.Labels);
	}

	private static FeeBump Replace(Wallet wallet, WalletTransaction transaction, FeeRate target)
	{
		var coins = OwnCoins(wallet, transaction);
		var replacement = transaction.Transaction.Clone();
		var original = replacement.Outputs.Select(o => o.Value).ToList();
		var oldFee = transaction.Fee!;
		var keys = wallet.File.Keys.ToDictionary(wallet.GetScript);
		var change = replacement.Outputs.AsIndexedOutputs()
			.Where(o => keys.ContainsKey(o.TxOut.ScriptPubKey))
			.OrderByDescending(o => keys[o.TxOut.ScriptPubKey].IsInternal).ThenByDescending(o => o.TxOut.Value)
			.FirstOrDefault();
		var recipient = replacement.Outputs.AsIndexedOutputs()
			.Where(o => !keys.ContainsKey(o.TxOut.ScriptPubKey))
			.OrderByDescending(o => o.TxOut.Value)
			.FirstOrDefault();
		var required = ReplacementFee(wallet, transaction, target, transaction.Transaction.GetVirtualSize());
		var payer = change is not null && original[(int)change.N] - (required - oldFee) >= Dust ? change : recipient;
		if (payer is null || original[(int)payer.N] - (required - oldFee) < Dust)
		{
			throw new InvalidOperationException("Neither the change nor the recipient's amount can pay a higher fee.");
		}

		var fee = Sign(wallet, coins, replacement, size => ReplacementFee(wallet, transaction, target, size), fee => replacement.Outputs[(int)payer.N].Value = original[(int)payer.N] - (fee - oldFee));
		return new FeeBump(replacement, fee - oldFee, payer == change, SpeedUpKind, transaction.Labels);
	}

	private static FeeBump PayForParent(Wallet wallet, WalletTransaction parent, FeeRate target)
	{
		var coins = UnspentOutputs(wallet, parent);
		var parentFee = TransactionFee(wallet, parent.Transaction) ?? Money.Zero;
		var parentSize = parent.Transaction.GetVirtualSize();
		var child = wallet.Network.CreateTransaction();
		foreach (var coin in coins)
		{
			child.Inputs.Add(new TxIn(coin.Coin.Outpoint) { Sequence = new Sequence(0xfffffffd) });
		}

		var total = coins.Select(c => c.Amount).Sum();
		child.Outputs.Add(total, wallet.GetScript(wallet.GetNextKey(wallet.File.PreferredScriptType, isInternal: true)));
		var fee = Sign(wallet, coins, child, size => Money.Max(target.GetFee(parentSize + size) - parentFee, Money.Satoshis(size)), fee => child.Outputs[0].Value = total - fee);
		if (child.Outputs[0].Value < Dust)
		{
			throw new InvalidOperationException("The coins this transaction pays the wallet are too small to pay for speeding it up.");
		}

		return new FeeBump(child, fee, true, ChildKind, parent.Labels);
	}

	/// <summary>
	/// What a replacement of vsize bytes must pay: the target rate, a rate above the original's, and the
	/// fees of the original and its known descendants plus 1 sat/vB of its own size.
	/// </summary>
	private static Money ReplacementFee(Wallet wallet, WalletTransaction original, FeeRate target, int size)
	{
		var replaced = original.Fee! + Descendants(wallet, original.Id).Select(t => TransactionFee(wallet, t.Transaction) ?? Money.Zero).Sum();
		var aboveOriginal = Money.Satoshis((original.Fee!.Satoshi * size / original.Transaction.GetVirtualSize()) + 1);
		return Money.Max(Money.Max(target.GetFee(size), aboveOriginal), replaced + Money.Satoshis(size));
	}

	/// <summary>
	/// Signs the transaction with the fee its size asks for, again until the signed size keeps that fee.
	/// </summary>
	private static Money Sign(Wallet wallet, IReadOnlyList<WalletCoin> coins, Transaction transaction, Func<int, Money> feeFor, Action<Money> setFee)
	{
		var builder = wallet.CreateTransactionBuilder(coins);
		var fee = feeFor(transaction.GetVirtualSize());
		for (var i = 0; i < 5; i++)
		{
			setFee(fee);
			foreach (var input in transaction.Inputs)
			{
				input.ScriptSig = Script.Empty;
				input.WitScript = WitScript.Empty;
			}

			builder.SignTransactionInPlace(transaction);
			var needed = feeFor(transaction.GetVirtualSize());
			if (needed <= fee)
			{
				return fee;
			}

			fee = needed;
		}

		throw new InvalidOperationException("The transaction's size doesn't settle while signing.");
	}

	private static List<WalletCoin> OwnCoins(Wallet wallet, WalletTransaction transaction) =>
		transaction.Transaction.Inputs.Select(i => wallet.AllCoins[i.PrevOut]).ToList();

	private static List<WalletCoin> UnspentOutputs(Wallet wallet, WalletTransaction transaction) =>
		wallet.Coins.Where(c => c.Coin.Outpoint.Hash == transaction.Id).ToList();

	private static IEnumerable<WalletTransaction> Descendants(Wallet wallet, uint256 id)
	{
		var found = new HashSet<uint256> { id };
		foreach (var transaction in wallet.Transactions.Where(t => !t.IsConfirmed).OrderBy(t => t.FirstSeen))
		{
			if (transaction.Id != id && transaction.Transaction.Inputs.Any(i => found.Contains(i.PrevOut.Hash)))
			{
				found.Add(transaction.Id);
				yield return transaction;
			}
		}
	}

	/// <summary>
	/// The output an input spends, from the wallet's coins or else from the chain; null when neither knows it.
	/// </summary>
	public static TxOut? GetSpentOutput(Wallet wallet, OutPoint outPoint) =>
		wallet.AllCoins.TryGetValue(outPoint, out var coin) ? coin.Coin.TxOut
		: wallet.Chain.GetTransaction(outPoint.Hash)?.Transaction is { } source && outPoint.N < source.Outputs.Count ? source.Outputs[(int)outPoint.N]
		: null;

	/// <summary>
	/// The fee of any transaction whose spent outputs the wallet or the chain knows; null otherwise.
	/// </summary>
	public static Money? TransactionFee(Wallet wallet, Transaction transaction)
	{
		var spent = transaction.Inputs.Select(i => GetSpentOutput(wallet, i.PrevOut)).ToList();
		return spent.All(o => o is not null) ? spent.Select(o => o!.Value).Sum() - transaction.TotalOut : null;
	}
}
