// Stands in for the coinjoin coordinator: rounds run in this process with stand-in peers, each with its
// own key and a coin the chain stand-in's faucet pays. A round passes through input registration,
// connection confirmation, output registration and signing; the peers register their inputs when input
// registration closes, register outputs of standard amounts (the amounts others registered first) and sign
// after the client; the signed coinjoin is broadcast to the chain stand-in, which checks every script.
using GalvaRen.Blockchain;
using GalvaRen.CoinJoin;
using GalvaRen.Stubs.Chain;
using NBitcoin;

namespace GalvaRen.Stubs.CoinJoin;

public sealed class LocalCoordinator(LocalChain chain, IFeeRateProvider feeRates, int minInputCount = 21) : ICoordinator
{
	private readonly object _lock = new();
	private readonly Dictionary<uint256, Round> _rounds = [];
	private Round? _open;

	public string Version => "2.0.0-local";

	public IReadOnlyList<string> CompatibleVersions { get; } = ["2"];

	public RoundState GetRound()
	{
		lock (_lock)
		{
			if (_open is not { Phase: RoundPhase.InputRegistration })
			{
				_open = new Round(new uint256(RandomUtils.GetBytes(32)), GetFeeRate());
				_rounds[_open.Id] = _open;
			}

			return _open.ToState(minInputCount);
		}
	}

	public RoundState GetRoundState(uint256 roundId)
	{
		lock (_lock)
		{
			return Get(roundId).ToState(minInputCount);
		}
	}

	/// <summary>
	/// The coin is taken with no ownership proof, where a WabiSabi coordinator asks for a proof
	/// signed with the coin's key.
	/// </summary>
	public Guid RegisterInput(uint256 roundId, Coin coin)
	{
		lock (_lock)
		{
			var round = Get(roundId, RoundPhase.InputRegistration);
			if (round.Inputs.FirstOrDefault(a => a.Coin.Outpoint == coin.Outpoint) is { } registered)
			{
				return registered.Id;
			}

			var source = chain.GetTransaction(coin.Outpoint.Hash)?.Transaction;
			if (source is null || coin.Outpoint.N >= source.Outputs.Count || source.Outputs[(int)coin.Outpoint.N].Value != coin.Amount || source.Outputs[(int)coin.Outpoint.N].ScriptPubKey != coin.ScriptPubKey)
			{
				throw new InvalidOperationException($"Input {coin.Outpoint} is not on the chain.");
			}
			if (chain.GetTransactions([coin.ScriptPubKey]).Any(t => t.Transaction.Inputs.Any(i => i.PrevOut == coin.Outpoint)))
			{
				throw new InvalidOperationException($"Input {coin.Outpoint} is already spent.");
			}
			if (coin.Amount < Denominations.MinimumAmount)
			{
				throw new InvalidOperationException($"Input {coin.Outpoint} is below the minimum of {Denominations.MinimumAmount} BTC.");
			}

			var alice = new Alice(Guid.NewGuid(), coin, null);
			round.Inputs.Add(alice);
			return alice.Id;
		}
	}

	/// <summary>
	/// Input registration closes on the first call for the round, from whichever client makes it,
	/// rather than at the end of a timed phase, and the peers join only then.
	/// </summary>
	public void ConfirmConnection(uint256 roundId, IReadOnlyList<Guid> inputIds)
	{
		lock (_lock)
		{
			var round = Get(roundId, RoundPhase.InputRegistration);
			round.Phase = RoundPhase.ConnectionConfirmation;
			round.Inputs.RemoveAll(a => !inputIds.Contains(a.Id));
			if (round.Inputs.Count == 0)
			{
				Fail(round, "No input confirmed its connection.");
			}

			try
			{
				AddPeers(round);
			}
			catch (Exception ex)
			{
				Fail(round, $"The stand-in peers could not be funded: {ex.Message}");
			}

			round.Phase = RoundPhase.OutputRegistration;
		}
	}

	/// <summary>
	/// Outputs come in plainly, with no credentials, where a WabiSabi coordinator takes an output
	/// only against anonymous credentials covering its value; here amounts are weighed against the
	/// inputs only once, when the transaction is built.
	/// </summary>
	public void RegisterOutput(uint256 roundId, TxOut output)
	{
		lock (_lock)
		{
			var round = Get(roundId, RoundPhase.OutputRegistration);
			if (output.Value < Denominations.MinimumAmount)
			{
				throw new InvalidOperationException($"Outputs must be at least {Denominations.MinimumAmount} BTC.");
			}
			if (output.ScriptPubKey.GetDestinationAddress(chain.Network) is null)
			{
				throw new InvalidOperationException("The output's script is not a standard address.");
			}

			round.Outputs.Add(output);
		}
	}

	public void ReadyToSign(uint256 roundId, IReadOnlyList<Guid> inputIds)
	{
		lock (_lock)
		{
			var round = Get(roundId, RoundPhase.OutputRegistration);
			round.Ready.UnionWith(inputIds);
			if (round.Inputs.Where(a => a.PeerKey is null).All(a => round.Ready.Contains(a.Id)))
			{
				BuildTransaction(round);
			}
		}
	}

	public UnsignedCoinJoin GetTransaction(uint256 roundId)
	{
		lock (_lock)
		{
			var round = Get(roundId, RoundPhase.TransactionSigning);
			return new UnsignedCoinJoin(round.Transaction!.Clone(), round.Transaction!.Inputs.Select(i => round.Inputs.Single(a => a.Coin.Outpoint == i.PrevOut).Coin).ToList());
		}
	}

	public void Sign(uint256 roundId, Transaction signed)
	{
		lock (_lock)
		{
			var round = Get(roundId, RoundPhase.TransactionSigning);
			var tx = round.Transaction!;
			if (signed.GetHash() != tx.GetHash())
			{
				throw new InvalidOperationException("The signed transaction is not the round's transaction.");
			}

			for (var i = 0; i < tx.Inputs.Count; i++)
			{
				var alice = round.Inputs.Single(a => a.Coin.Outpoint == tx.Inputs[i].PrevOut);
				if (alice.PeerKey is null && signed.Inputs[i].WitScript != WitScript.Empty)
				{
					tx.Inputs[i].WitScript = signed.Inputs[i].WitScript;
					round.Signed.Add(alice.Id);
				}
			}

			if (round.Inputs.Where(a => a.PeerKey is null).All(a => round.Signed.Contains(a.Id)))
			{
				// The peers' inputs are signed in this process with keys it holds, so the round
				// never waits for other participants to sign.
				var peers = round.Inputs.Where(a => a.PeerKey is not null).ToList();
				chain.Network.CreateTransactionBuilder()
					.AddCoins(round.Inputs.Select(a => a.Coin))
					.AddKeys(peers.Select(a => a.PeerKey!).ToArray())
					.SignTransactionInPlace(tx);
				try
				{
					chain.Broadcast(tx);
				}
				catch (InvalidOperationException ex)
				{
					Fail(round, $"The chain refused the coinjoin: {ex.Message}");
				}

				round.TransactionId = tx.GetHash();
				round.Phase = RoundPhase.Ended;
			}
		}
	}

	private Round Get(uint256 roundId, RoundPhase? phase = null)
	{
		var round = _rounds.GetValueOrDefault(roundId) ?? throw new InvalidOperationException($"Round {roundId} doesn't exist.");
		if (phase is { } wanted && round.Phase != wanted)
		{
			throw new InvalidOperationException(round.FailureReason ?? $"Round {roundId} is in {round.Phase}, not {wanted}.");
		}

		return round;
	}

	private static void Fail(Round round, string reason)
	{
		round.Phase = RoundPhase.Ended;
		round.FailureReason = reason;
		throw new InvalidOperationException(reason);
	}

	private FeeRate GetFeeRate()
	{
		var estimates = feeRates.GetFeeEstimates();
		return estimates.Where(e => e.Key >= 6).OrderBy(e => e.Key).Select(e => e.Value).FirstOrDefault() ?? estimates.Values.FirstOrDefault() ?? new FeeRate(2m);
	}

	/// <summary>
	/// The peers come in as input registration closes: enough of them for the round's minimum input count,
	/// about half with as much as the participants so far, each funded from the faucet through one split.
	/// </summary>
	private void AddPeers(Round round)
	{
		var total = round.Inputs.Select(a => a.Coin.Amount).Sum();
		var count = Math.Max(minInputCount - round.Inputs.Count, 3);
		var amounts = Enumerable.Range(0, count)
			.Select(i => Money.Max(Money.Satoshis((long)(total.Satoshi * (i % 2 == 0 ? 1 + Random.Shared.NextDouble() / 5 : 0.05 + Random.Shared.NextDouble() * 0.95))), Money.Coins(0.0001m)))
			.ToList();
		var treasury = new Key();
		var treasuryScript = treasury.PubKey.WitHash.ScriptPubKey;
		var funding = chain.Pay(treasury.PubKey.WitHash.GetAddress(chain.Network), amounts.Sum() + Money.Coins(0.001m));
		var peerKeys = amounts.Select(_ => new Key()).ToList();
		var builder = chain.Network.CreateTransactionBuilder()
			.AddCoins(funding.Outputs.AsCoins().Where(c => c.ScriptPubKey == treasuryScript))
			.AddKeys(treasury)
			.SetChange(treasuryScript)
			.SendEstimatedFees(new FeeRate(2m));
		for (var i = 0; i < count; i++)
		{
			builder.Send(peerKeys[i].PubKey.WitHash.ScriptPubKey, amounts[i]);
		}

		var split = builder.BuildTransaction(true);
		chain.Broadcast(split);
		foreach (var (coin, key) in peerKeys.Select(k => (split.Outputs.AsCoins().First(c => c.ScriptPubKey == k.PubKey.WitHash.ScriptPubKey), k)))
		{
			round.Inputs.Add(new Alice(Guid.NewGuid(), coin, key));
		}
	}

	/// <summary>
	/// The peers register their outputs (the amounts registered so far first, then standard amounts) and the
	/// transaction is put together: every input and output in random order.
	/// </summary>
	private void BuildTransaction(Round round)
	{
		var registered = round.Outputs.Select(o => o.Value).ToList();
		foreach (var peer in round.Inputs.Where(a => a.PeerKey is not null))
		{
			var script = new Key().PubKey.WitHash.ScriptPubKey;
			var effective = peer.Coin.Amount - round.FeeRate.GetFee(Denominations.InputVirtualSize(peer.Coin.ScriptPubKey));
			var values = Denominations.Decompose(effective, round.FeeRate, Denominations.OutputVirtualSize(script), registered, out _);
			round.Outputs.AddRange(values.Select(v => new TxOut(v, new Key().PubKey.WitHash.ScriptPubKey)));
		}

		var tx = chain.Network.CreateTransaction();
		foreach (var alice in round.Inputs.OrderBy(_ => Random.Shared.Next()))
		{
			tx.Inputs.Add(new TxIn(alice.Coin.Outpoint));
		}
		foreach (var output in round.Outputs.OrderByDescending(o => o.Value).ThenBy(_ => Random.Shared.Next()))
		{
			tx.Outputs.Add(output);
		}

		if (round.Inputs.Select(a => a.Coin.Amount).Sum() < tx.TotalOut)
		{
			Fail(round, "The outputs pay more than the inputs hold.");
		}
		if (round.Inputs.Count < minInputCount)
		{
			Fail(round, $"Only {round.Inputs.Count} inputs; the round needs {minInputCount}.");
		}

		round.Transaction = tx;
		round.Phase = RoundPhase.TransactionSigning;
	}

	private sealed record Alice(Guid Id, Coin Coin, Key? PeerKey);

	private sealed class Round(uint256 id, FeeRate feeRate)
	{
		public uint256 Id { get; } = id;

		public FeeRate FeeRate { get; } = feeRate;

		public RoundPhase Phase { get; set; }

		public List<Alice> Inputs { get; } = [];

		public List<TxOut> Outputs { get; } = [];

		public HashSet<Guid> Ready { get; } = [];

		public HashSet<Guid> Signed { get; } = [];

		public Transaction? Transaction { get; set; }

		public uint256? TransactionId { get; set; }

		public string? FailureReason { get; set; }

		public RoundState ToState(int minInputCount) => new(Id, Phase, FeeRate, minInputCount, TransactionId, FailureReason);
	}
}
