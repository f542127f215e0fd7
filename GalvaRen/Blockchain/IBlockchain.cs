using NBitcoin;

namespace GalvaRen.Blockchain;

/// <summary>
/// The Bitcoin network as the wallet sees it: broadcast, the chain tip, and the transactions that
/// touch the wallet's scripts.
/// </summary>
public interface IBlockchain
{
	Network Network { get; }

	int TipHeight { get; }

	/// <summary>
	/// Throws InvalidOperationException with the reason when the network refuses the transaction.
	/// </summary>
	void Broadcast(Transaction transaction);

	ChainTransaction? GetTransaction(uint256 txId);

	/// <summary>
	/// Every transaction, confirmed or in the mempool, with an output paying one of the scripts or
	/// an input spending such an output.
	/// </summary>
	IReadOnlyList<ChainTransaction> GetTransactions(IReadOnlyCollection<Script> scripts);
}

/// <summary>
/// A transaction as the chain knows it; Height is null while it waits in the mempool.
/// </summary>
public record ChainTransaction(Transaction Transaction, int? Height, DateTimeOffset FirstSeen);

public interface IFeeRateProvider
{
	/// <summary>
	/// Fee rates by confirmation target in blocks.
	/// </summary>
	IReadOnlyDictionary<int, FeeRate> GetFeeEstimates();
}

public interface IExchangeRateProvider
{
	decimal GetUsdPerBtc();
}
