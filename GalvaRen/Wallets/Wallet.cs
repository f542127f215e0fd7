using GalvaRen.Blockchain;
using GalvaRen.CoinJoin;
using NBitcoin;

namespace GalvaRen.Wallets;

/// <summary>
/// An opened wallet: its keys, and its coins and transactions as found on the chain.
/// </summary>
public class Wallet
{
	private readonly object _lock = new();
	private readonly WalletManager _manager;
	private ExtKey? _masterKey;

	public Wallet(WalletFile file, WalletManager manager, IBlockchain chain)
	{
		File = file;
		_manager = manager;
		Chain = chain;
	}

	public WalletFile File { get; }

	public IBlockchain Chain { get; }

	public Network Network => Chain.Network;

	public bool IsWatchOnly => File.EncryptedMasterKey is null;

	public bool IsLoggedIn { get; private set; }

	public IReadOnlyList<WalletCoin> Coins { get; private set; } = [];

	public IReadOnlyList<WalletTransaction> Transactions { get; private set; } = [];

	public Money Balance => Coins.Select(c => c.Amount).Sum();

	public event EventHandler? Synchronized;

	/// <summary>
	/// Throws CryptographicException when the password is wrong; a watch-only wallet needs none.
	/// </summary>
	public void Login(string password)
	{
		_masterKey = IsWatchOnly ? null : WalletKeys.GetMasterKey(File, password);
		IsLoggedIn = true;
	}

	public Script GetScript(AddressKey key) => GetPubKey(key).GetScriptPubKey(key.ScriptType == ScriptType.SegWit ? ScriptPubKeyType.Segwit : ScriptPubKeyType.TaprootBIP86);

	public BitcoinAddress GetAddress(AddressKey key) => GetScript(key).GetDestinationAddress(Network)!;

	public PubKey GetPubKey(AddressKey key) => new(key.PubKey);

	public KeyPath GetKeyPath(AddressKey key) =>
		new KeyPath(File.AccountKeys.Single(a => a.ScriptType == key.ScriptType).KeyPath).Derive((uint)(key.IsInternal ? 1 : 0)).Derive((uint)key.Index);

	public Key GetPrivateKey(AddressKey key) =>
		(_masterKey ?? throw new InvalidOperationException("The wallet has no private key to sign with.")).Derive(GetKeyPath(key)).PrivateKey;

	/// <summary>
	/// The first unused, unhidden key of the kind not yet given out with labels, derived if there is none yet.
	/// </summary>
	public AddressKey GetNextKey(ScriptType scriptType, bool isInternal)
	{
		lock (_lock)
		{
			return File.Keys.Where(k => k.ScriptType == scriptType && k.IsInternal == isInternal && !k.IsUsed && !k.IsHidden && k.Labels.Count == 0).MinBy(k => k.Index)
				?? DeriveKey(scriptType, isInternal);
		}
	}

	public void Save()
	{
		lock (_lock)
		{
			File.Save();
		}
	}

	/// <summary>
	/// The keys derived so far, taken while no synchronisation adds any.
	/// </summary>
	public IReadOnlyList<AddressKey> GetKeys()
	{
		lock (_lock)
		{
			return File.Keys.ToList();
		}
	}

	/// <summary>
	/// Every output that ever paid the wallet, spent or not.
	/// </summary>
	public IReadOnlyDictionary<OutPoint, WalletCoin> AllCoins { get; private set; } = new Dictionary<OutPoint, WalletCoin>();

	/// <summary>
	/// A transaction builder for spending the wallet's coins: the coins added, signing keys where the wallet holds them, replace-by-fee on.
	/// </summary>
	public TransactionBuilder CreateTransactionBuilder(IEnumerable<WalletCoin> coins)
	{
		var builder = Network.CreateTransactionBuilder();
		builder.OptInRBF = true;
		foreach (var coin in coins)
		{
			builder.AddCoins(coin.Coin);
			if (!IsWatchOnly)
			{
				builder.AddKeys(GetPrivateKey(coin.Key));
			}
		}

		return builder;
	}

	/// <summary>
	/// Sends a signed transaction to the network, keeps its labels and kind, and reads the wallet again.
	/// </summary>
	public void Broadcast(Transaction transaction, IEnumerable<string>? labels = null, string? kind = null)
	{
		Chain.Broadcast(transaction);
		var id = transaction.GetHash().ToString();
		if (labels?.ToList() is { Count: > 0 } list)
		{
			File.TransactionLabels[id] = list;
		}

		if (kind is not null)
		{
			File.TransactionKinds[id] = kind;
		}

		Synchronize();
	}

	public void Synchronize()
	{
		lock (_lock)
		{
			SynchronizeLocked();
		}

		Synchronized?.Invoke(this, EventArgs.Empty);
	}

	/// <summary>
	/// Renames the wallet and its file, between two synchronizations so that no save goes to the old file.
	/// </summary>
	public void Rename(string newName)
	{
		lock (_lock)
		{
			_manager.Rename(File, newName);
		}
	}

	/// <summary>
	/// Forgets which keys were used and what was read, and reads the wallet's transactions from the chain again.
	/// </summary>
	public void Resync()
	{
		lock (_lock)
		{
			File.Keys.ForEach(k => k.IsUsed = false);
			AllCoins = new Dictionary<OutPoint, WalletCoin>();
			Coins = [];
			Transactions = [];
			SynchronizeLocked();
		}

		Synchronized?.Invoke(this, EventArgs.Empty);
	}

	/// <summary>
	/// Whether the recovery words, with the password as passphrase, give this wallet's master key.
	/// </summary>
	public bool IsRecoveredBy(Mnemonic mnemonic, string password) =>
		mnemonic.DeriveExtKey(password).GetPublicKey().GetHDFingerPrint().ToString() == File.MasterFingerprint;

	private void SynchronizeLocked()
	{
		EnsureGap();
		while (true)
		{
			var scripts = File.Keys.ToDictionary(GetScript);
			var chainTransactions = Chain.GetTransactions(scripts.Keys);
			var newlyUsed = chainTransactions.SelectMany(t => t.Transaction.Outputs).Select(o => scripts.GetValueOrDefault(o.ScriptPubKey)).OfType<AddressKey>().Where(k => !k.IsUsed).ToList();
			newlyUsed.ForEach(k => k.IsUsed = true);
			if (newlyUsed.Count == 0 || !EnsureGap())
			{
				Build(chainTransactions, scripts);
				break;
			}
		}

		File.Save();
	}

	private void Build(IReadOnlyList<ChainTransaction> chainTransactions, Dictionary<Script, AddressKey> scripts)
	{
		var byId = chainTransactions.ToDictionary(t => t.Transaction.GetHash());
		var spent = chainTransactions.SelectMany(t => t.Transaction.Inputs.Select(i => i.PrevOut)).ToHashSet();
		var scores = AnonymityScores.Compute(chainTransactions.Select(t => t.Transaction), scripts.ContainsKey, File.CoinJoinInputScores.ToDictionary(e => OutPoint.Parse(e.Key), e => e.Value));
		var outputs = chainTransactions
			.SelectMany(t => t.Transaction.Outputs.AsIndexedOutputs().Where(o => scripts.ContainsKey(o.TxOut.ScriptPubKey)).Select(o => (Tx: t, Output: o)))
			.Select(x => new WalletCoin(new Coin(x.Output), scripts[x.Output.TxOut.ScriptPubKey], x.Tx.Height, spent.Contains(new OutPoint(x.Tx.Transaction, x.Output.N))) { AnonymityScore = scores[new OutPoint(x.Tx.Transaction, x.Output.N)] })
			.ToDictionary(c => c.Coin.Outpoint);
		AllCoins = outputs;
		Coins = outputs.Values.Where(c => !c.IsSpent).ToList();

		Transactions = chainTransactions
			.Select(t =>
			{
				var tx = t.Transaction;
				var ownInputs = tx.Inputs.Select(i => outputs.GetValueOrDefault(i.PrevOut)).ToList();
				var ownOutputs = tx.Outputs.AsIndexedOutputs().Where(o => scripts.ContainsKey(o.TxOut.ScriptPubKey)).ToList();
				var received = ownOutputs.Select(o => o.TxOut.Value).Sum();
				var sent = ownInputs.OfType<WalletCoin>().Select(c => c.Amount).Sum();
				var fee = ownInputs.All(c => c is not null) ? sent - tx.TotalOut : null;
				var labels = ownOutputs.SelectMany(o => scripts[o.TxOut.ScriptPubKey].Labels)
					.Concat(File.TransactionLabels.GetValueOrDefault(tx.GetHash().ToString(), []))
					.Distinct().ToList();
				return new WalletTransaction(t, received - sent, fee, labels, ownInputs.Count(c => c is not null), ownOutputs.Select(o => o.N).ToList(),
					Chain.TipHeight, tx.Inputs.Select(i => byId.GetValueOrDefault(i.PrevOut.Hash)?.Transaction.Outputs[i.PrevOut.N]).ToList());
			})
			.OrderByDescending(t => t.Height ?? int.MaxValue).ThenByDescending(t => t.FirstSeen)
			.ToList();
	}

	/// <summary>
	/// Derives keys until every kind has MinGapLimit unused keys after its last used one; true when it derived any.
	/// </summary>
	private bool EnsureGap()
	{
		var derived = false;
		foreach (var scriptType in File.AccountKeys.Select(a => a.ScriptType))
		{
			foreach (var isInternal in new[] { false, true })
			{
				var keys = File.Keys.Where(k => k.ScriptType == scriptType && k.IsInternal == isInternal).ToList();
				var lastUsed = keys.Where(k => k.IsUsed).Select(k => k.Index).DefaultIfEmpty(-1).Max();
				for (var i = keys.Count; i <= lastUsed + File.MinGapLimit; i++)
				{
					DeriveKey(scriptType, isInternal);
					derived = true;
				}
			}
		}

		return derived;
	}

	private AddressKey DeriveKey(ScriptType scriptType, bool isInternal)
	{
		var account = ExtPubKey.Parse(File.AccountKeys.Single(a => a.ScriptType == scriptType).ExtPubKey, Network);
		var index = File.Keys.Count(k => k.ScriptType == scriptType && k.IsInternal == isInternal);
		var key = new AddressKey
		{
			ScriptType = scriptType,
			IsInternal = isInternal,
			Index = index,
			PubKey = account.Derive((uint)(isInternal ? 1 : 0)).Derive((uint)index).PubKey.ToHex(),
		};
		File.Keys.Add(key);
		return key;
	}
}

/// <summary>
/// An output that pays the wallet; IsSpent once a transaction the chain knows spends it.
/// </summary>
public record WalletCoin(Coin Coin, AddressKey Key, int? Height, bool IsSpent)
{
	public Money Amount => Coin.Amount;

	public bool IsConfirmed => Height is not null;

	public double AnonymityScore { get; init; } = 1;
}

/// <summary>
/// A transaction that touches the wallet: Amount is what it added to the balance (negative when it
/// took away), Fee is known when every input was the wallet's.
/// </summary>
public record WalletTransaction(
	ChainTransaction ChainTransaction,
	Money Amount,
	Money? Fee,
	IReadOnlyList<string> Labels,
	int OwnInputCount,
	IReadOnlyList<uint> OwnOutputs,
	int TipHeight,
	IReadOnlyList<TxOut?> SpentOutputs)
{
	public Transaction Transaction => ChainTransaction.Transaction;

	public bool IsOwnInputs => OwnInputCount == Transaction.Inputs.Count;

	public uint256 Id => Transaction.GetHash();

	public int? Height => ChainTransaction.Height;

	public DateTimeOffset FirstSeen => ChainTransaction.FirstSeen;

	public int Confirmations => Height is { } height ? TipHeight - height + 1 : 0;

	public bool IsConfirmed => Height is not null;

	public FeeRate? FeeRate => Fee is null ? null : new FeeRate(Fee, Transaction.GetVirtualSize());
}
