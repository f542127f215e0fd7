// Stands in for the Bitcoin network and the block/filter backend: a local chain in the data folder that
// checks broadcast transactions as a node would (structure, unspent inputs, scripts, fee, RBF), confirms
// them in blocks mined every BlockInterval, and serves the transactions touching given scripts.
using GalvaRen.Blockchain;
using GalvaRen.Logging;
using NBitcoin;

namespace GalvaRen.Stubs.Chain;

public sealed class LocalChain : IBlockchain, IDisposable
{
	/// <summary>
	/// Blocks come every 30 seconds by default, far faster than Bitcoin's ten-minute target, and on
	/// a fixed clock rather than by proof of work.
	/// </summary>
	public static readonly TimeSpan DefaultBlockInterval = TimeSpan.FromSeconds(30);

	private const int MaxBlocksMinedForPayment = 500;

	private readonly ChainFile _file;
	private readonly Dictionary<uint256, Known> _known = [];
	private readonly List<Known> _ordered = [];
	private readonly Dictionary<OutPoint, uint256> _spentBy = [];
	private int _indexVersion = -1;
	private Timer? _timer;

	public LocalChain(string dataDir, Network network, TimeSpan? blockInterval = null)
	{
		Network = network;
		BlockInterval = blockInterval ?? DefaultBlockInterval;
		_file = new ChainFile(Path.Combine(dataDir, "Chain", network.Name, "chain.json"), network);
	}

	public Network Network { get; }

	public TimeSpan BlockInterval { get; }

	public string FilePath => _file.Path;

	public int TipHeight => Run(data => data.Blocks.Count - 1);

	public BitcoinAddress FaucetAddress => Run(data => BitcoinAddress.Create(data.FaucetAddress, Network));

	/// <summary>
	/// Mines a block whenever the last one is BlockInterval old, until disposed.
	/// </summary>
	public void Start() => _timer ??= new Timer(_ => Tick(), null, TimeSpan.Zero, TimeSpan.FromSeconds(1));

	public void Dispose()
	{
		_timer?.Dispose();
		_timer = null;
	}

	public bool MineDue() => Run(data =>
	{
		if (DateTimeOffset.UtcNow - data.Blocks[^1].Time < BlockInterval)
		{
			return false;
		}
		MineBlock(data);
		return true;
	});

	/// <summary>
	/// Mines count blocks, the first confirming the mempool; returns the new tip height.
	/// </summary>
	public int Mine(int count = 1) => Run(data =>
	{
		for (var i = 0; i < count; i++)
		{
			MineBlock(data);
		}
		return data.Blocks.Count - 1;
	});

	public void Broadcast(Transaction transaction) => Run(data => Accept(data, transaction));

	/// <summary>
	/// Pays amount to address from the faucet as another party would (mining blocks first while the faucet
	/// lacks mature coins), with change back to the faucet; the payment waits in the mempool.
	/// </summary>
	public Transaction Pay(BitcoinAddress address, Money amount, FeeRate? feeRate = null) => Run(data =>
	{
		if (address.Network != Network)
		{
			throw new InvalidOperationException($"{address} is no {Network.Name} address.");
		}
		if (amount <= Money.Zero)
		{
			throw new InvalidOperationException("The amount must be positive.");
		}
		var key = Key.Parse(data.FaucetKey, Network);
		// No real-network party does this: while the faucet lacks mature coins it mines blocks
		// paying itself, up to 500 in one call, so a payment below one block reward on a chain
		// holding only its first block first mines 99 more blocks, until the coinbase maturity of
		// 100 is reached.
		for (var mined = 0; ; mined++)
		{
			Index(data);
			var builder = Network.CreateTransactionBuilder()
				.AddCoins(FaucetCoins(data, key.PubKey.WitHash.ScriptPubKey))
				.AddKeys(key)
				.Send(address, amount)
				.SetChange(key.PubKey.WitHash)
				.SendEstimatedFees(feeRate ?? new FeeRate(2m))
				.SetOptInRBF(true);
			Transaction transaction;
			try
			{
				transaction = builder.BuildTransaction(true);
			}
			catch (NotEnoughFundsException) when (mined < MaxBlocksMinedForPayment)
			{
				MineBlock(data);
				continue;
			}
			catch (NotEnoughFundsException)
			{
				throw new InvalidOperationException($"The faucet can't pay {amount} BTC even after mining {mined} blocks.");
			}
			Accept(data, transaction);
			return transaction;
		}
	});

	public ChainTransaction? GetTransaction(uint256 txId) => Run(data =>
	{
		Index(data);
		return _known.TryGetValue(txId, out var known) ? known.ToChainTransaction() : null;
	});

	public IReadOnlyList<ChainTransaction> GetTransactions(IReadOnlyCollection<Script> scripts) => Run(data =>
	{
		Index(data);
		var wanted = scripts.ToHashSet();
		return _ordered
			.Where(k => k.Transaction.Outputs.Any(o => wanted.Contains(o.ScriptPubKey))
				|| k.Transaction.Inputs.Any(i => Output(i.PrevOut) is { } spent && wanted.Contains(spent.ScriptPubKey)))
			.Select(k => k.ToChainTransaction())
			.ToList();
	});

	private T Run<T>(Func<ChainData, T> action) => _file.Use(data => action(data ?? Create()));

	private void Run(Action<ChainData> action) => Run(data =>
	{
		action(data);
		return 0;
	});

	private ChainData Create()
	{
		var key = new Key();
		var data = new ChainData
		{
			Network = Network.Name,
			FaucetKey = key.GetWif(Network).ToString(),
			FaucetAddress = key.PubKey.GetAddress(ScriptPubKeyType.Segwit, Network).ToString(),
		};
		MineBlock(data);
		return data;
	}

	private void Tick()
	{
		try
		{
			MineDue();
		}
		catch (Exception ex)
		{
			Logger.LogWarning($"Local chain: {ex.Message}");
		}
	}

	/// <summary>
	/// Node policy is applied only in part: the 1 sat/vB floor holds, but standardness rules such
	/// as dust outputs or nonstandard scripts, and mempool size and ancestor limits, are not
	/// checked.
	/// </summary>
	private void Accept(ChainData data, Transaction tx)
	{
		Index(data);
		var txId = tx.GetHash();
		if (_known.TryGetValue(txId, out var known))
		{
			if (known.Height is null)
			{
				return;
			}
			throw new InvalidOperationException($"Transaction {txId} is already confirmed in block {known.Height}.");
		}
		if (tx.IsCoinBase)
		{
			throw new InvalidOperationException("A coinbase transaction can't be broadcast.");
		}
		if (tx.Check() is var check and not TransactionCheckResult.Success)
		{
			throw new InvalidOperationException($"The transaction is malformed ({check}).");
		}
		var height = data.Blocks.Count;
		if (!tx.IsFinal(DateTimeOffset.UtcNow, height))
		{
			throw new InvalidOperationException($"The transaction's lock time {tx.LockTime} lies in the future.");
		}

		var conflicts = new HashSet<uint256>();
		foreach (var input in tx.Inputs)
		{
			if (_spentBy.TryGetValue(input.PrevOut, out var spender))
			{
				if (_known[spender].Height is { } spentHeight)
				{
					throw new InvalidOperationException($"Input {input.PrevOut} is already spent by {spender}, confirmed in block {spentHeight}.");
				}
				conflicts.Add(spender);
			}
		}
		var replaced = WithDescendants(data, conflicts);

		var spentOutputs = new List<TxOut>();
		foreach (var input in tx.Inputs)
		{
			if (replaced.Contains(input.PrevOut.Hash))
			{
				throw new InvalidOperationException($"Input {input.PrevOut} spends an output of a transaction it would replace.");
			}
			var output = Output(input.PrevOut) ?? throw new InvalidOperationException($"Input {input.PrevOut} spends an output that doesn't exist.");
			var source = _known[input.PrevOut.Hash];
			if (source.Transaction.IsCoinBase && height - source.Height < Network.Consensus.CoinbaseMaturity)
			{
				throw new InvalidOperationException($"Input {input.PrevOut} spends a coinbase output before it matures.");
			}
			spentOutputs.Add(output);
		}
		if (tx.CreateValidator(spentOutputs.ToArray()).ValidateInputs().FirstOrDefault(r => r.Error is { } e && e != ScriptError.OK) is { } failed)
		{
			throw new InvalidOperationException($"Input {failed.InputIndex} fails script verification ({failed.Error}).");
		}
		var fee = spentOutputs.Select(o => o.Value).Sum() - tx.TotalOut;
		var size = tx.GetVirtualSize();
		if (fee < Money.Zero)
		{
			throw new InvalidOperationException("The outputs pay more than the inputs hold.");
		}
		if (fee.Satoshi < size)
		{
			throw new InvalidOperationException($"The fee of {fee.Satoshi} sat is below 1 sat/vB for {size} vB.");
		}
		if (conflicts.Count > 0)
		{
			CheckReplacement(fee, size, conflicts, replaced);
		}

		data.Mempool.RemoveAll(e => replaced.Contains(e.Transaction.GetHash()));
		data.Mempool.Add(ChainEntry.From(tx, DateTimeOffset.UtcNow, Network));
		_file.Save(data);
	}

	/// <summary>
	/// Only three replacement rules are checked: signalling, a higher fee rate than each direct
	/// conflict, and the absolute fee. BIP125's limit of 100 evicted transactions and its bar on
	/// new unconfirmed inputs are not checked.
	/// </summary>
	private void CheckReplacement(Money fee, int size, HashSet<uint256> conflicts, HashSet<uint256> replaced)
	{
		foreach (var id in conflicts)
		{
			var original = _known[id].Transaction;
			if (!original.Inputs.Any(i => i.Sequence.Value < 0xfffffffe))
			{
				throw new InvalidOperationException($"Double spend: {id} in the mempool spends the same coins and doesn't signal replaceability.");
			}
			if (new FeeRate(fee, size) <= new FeeRate(Fee(original), original.GetVirtualSize()))
			{
				throw new InvalidOperationException($"A replacement must pay a higher fee rate than {id}.");
			}
		}
		var replacedFee = replaced.Select(id => Fee(_known[id].Transaction)).Sum();
		if (fee - replacedFee < Money.Satoshis(size))
		{
			throw new InvalidOperationException(
				$"A replacement must pay the {replacedFee.Satoshi} sat of the transactions it replaces plus 1 sat/vB for its {size} vB; it pays {fee.Satoshi} sat.");
		}
	}

	private static HashSet<uint256> WithDescendants(ChainData data, HashSet<uint256> roots)
	{
		var all = roots.ToHashSet();
		foreach (var entry in data.Mempool)
		{
			if (entry.Transaction.Inputs.Any(i => all.Contains(i.PrevOut.Hash)))
			{
				all.Add(entry.Transaction.GetHash());
			}
		}
		return all;
	}

	/// <summary>
	/// A block here holds only a height, a time and its transactions, with no header, Merkle root
	/// or proof of work. Its coinbase has one output and no witness commitment. The whole mempool
	/// goes into it with no weight limit, unlike real blocks, which are capped at 4 million weight
	/// units.
	/// </summary>
	private void MineBlock(ChainData data)
	{
		Index(data);
		var height = data.Blocks.Count;
		var now = DateTimeOffset.UtcNow;
		var time = height == 0 || now > data.Blocks[^1].Time ? now : data.Blocks[^1].Time.AddSeconds(1);
		var fees = data.Mempool.Select(e => Fee(e.Transaction)).Sum();
		var coinbase = Network.CreateTransaction();
		coinbase.Inputs.Add(new TxIn(new Script(Op.GetPushOp(height), Op.GetPushOp(RandomUtils.GetBytes(8)))));
		coinbase.Outputs.Add(Network.GetReward(height) + fees, BitcoinAddress.Create(data.FaucetAddress, Network));
		data.Blocks.Add(new ChainBlock { Height = height, Time = time, Transactions = [ChainEntry.From(coinbase, time, Network), .. data.Mempool] });
		data.Mempool = [];
		_file.Save(data);
	}

	private IEnumerable<Coin> FaucetCoins(ChainData data, Script faucet)
	{
		var spendHeight = data.Blocks.Count;
		return _ordered
			.Where(k => !k.Transaction.IsCoinBase || spendHeight - k.Height >= Network.Consensus.CoinbaseMaturity)
			.SelectMany(k => k.Transaction.Outputs.AsCoins())
			.Where(c => c.ScriptPubKey == faucet && !_spentBy.ContainsKey(c.Outpoint))
			.ToList();
	}

	private TxOut? Output(OutPoint outPoint) =>
		_known.TryGetValue(outPoint.Hash, out var known) && outPoint.N < known.Transaction.Outputs.Count ? known.Transaction.Outputs[(int)outPoint.N] : null;

	private Money Fee(Transaction tx) => tx.Inputs.Select(i => Output(i.PrevOut)!.Value).Sum() - tx.TotalOut;

	private void Index(ChainData data)
	{
		if (_indexVersion == _file.Version && _file.Data == data)
		{
			return;
		}
		_known.Clear();
		_ordered.Clear();
		_spentBy.Clear();
		foreach (var (entry, height) in data.Blocks.SelectMany(b => b.Transactions.Select(e => (e, (int?)b.Height))).Concat(data.Mempool.Select(e => (e, (int?)null))))
		{
			var known = new Known(entry.Transaction, height, entry.FirstSeen);
			_known[entry.Transaction.GetHash()] = known;
			_ordered.Add(known);
			if (!entry.Transaction.IsCoinBase)
			{
				foreach (var input in entry.Transaction.Inputs)
				{
					_spentBy[input.PrevOut] = entry.Transaction.GetHash();
				}
			}
		}
		_indexVersion = _file.Version;
	}

	private sealed record Known(Transaction Transaction, int? Height, DateTimeOffset FirstSeen)
	{
		public ChainTransaction ToChainTransaction() => new(Transaction.Clone(), Height, FirstSeen);
	}
}
