/*
 * Joins coinjoin rounds for a wallet in the background. Start runs RunAsync on the task pool;
 * every RoundInterval, while Status is Waiting, it synchronizes the wallet and calls RunRound.
 * RunRound checks the round with CheckRound, picks coins with SelectCoins, takes pending payments,
 * and hands them to Participate, which goes through the coordinator's phases in order and records
 * the result. _lock guards the payment list, the fee-rate history, the loop and most Status
 * changes. StateChanged fires on every status text, phase or payment change.
 */
using GalvaRen.Logging;
using GalvaRen.Models;
using GalvaRen.Wallets;
using NBitcoin;

namespace GalvaRen.CoinJoin;

public enum CoinJoinStatus
{
	Stopped,
	Paused,
	Waiting,
	InRound
}

public enum CoinJoinPaymentState
{
	Pending,
	InProgress,
	Completed
}

/// <summary>
/// A payment to be made as an output of a coinjoin round; kept in memory only.
/// </summary>
public class CoinJoinPayment(BitcoinAddress destination, Money amount)
{
	public BitcoinAddress Destination { get; } = destination;

	public Money Amount { get; } = amount;

	public CoinJoinPaymentState State { get; internal set; }

	public uint256? TransactionId { get; internal set; }
}

/// <summary>
/// The wallet's coinjoin client: while started it joins the coordinator's rounds with the coins that
/// aren't private yet (as the wallet's coinjoin settings choose them), registers outputs of standard
/// amounts to fresh addresses of the output wallet (and the queued payments), and signs its inputs.
/// </summary>
public class CoinJoinClient
{
	public const int MaxInputsPerRound = 10;
	public const int MaxPaymentsPerRound = 4;
	public const string CoinJoinKind = "Coinjoin";

	private readonly object _lock = new();
	private readonly ICoordinator _coordinator;
	private readonly Func<PersistentConfig> _config;
	/// <summary>
	/// Each round's fee rate as CheckRound sees it, with the time seen; entries older than 31 days
	/// are pruned there.
	/// </summary>
	private readonly List<(DateTimeOffset Time, FeeRate Rate)> _feeRates = [];
	private readonly List<CoinJoinPayment> _payments = [];
	/// <summary>
	/// The running loop's cancellation source; null when no loop runs, so Start knows whether to
	/// launch one.
	/// </summary>
	private CancellationTokenSource? _loop;

	public CoinJoinClient(Wallet wallet, ICoordinator coordinator, Func<PersistentConfig> config)
	{
		Wallet = wallet;
		OutputWallet = wallet;
		_coordinator = coordinator;
		_config = config;
	}

	public Wallet Wallet { get; }

	/// <summary>
	/// The wallet that receives the coinjoin outputs (this wallet unless chosen otherwise until restart).
	/// </summary>
	public Wallet OutputWallet { get; set; }

	public CoinJoinStatus Status { get; private set; }

	public RoundPhase? Phase { get; private set; }

	/// <summary>
	/// Waiting for the automatic start.
	/// </summary>
	public bool IsAutoWaiting { get; private set; }

	/// <summary>
	/// A client that is only counting down to its automatic start doesn't count as active.
	/// </summary>
	public bool IsActive => Status is (CoinJoinStatus.Waiting or CoinJoinStatus.InRound) && !IsAutoWaiting;

	/// <summary>
	/// Once connections are confirmed the round can't be left without harm to the others.
	/// </summary>
	public bool IsInCriticalPhase => Phase is RoundPhase.ConnectionConfirmation or RoundPhase.OutputRegistration or RoundPhase.TransactionSigning;

	public string StatusText { get; private set; } = "Coinjoin is stopped";

	public uint256? LastTransactionId { get; private set; }

	public TimeSpan RoundInterval { get; set; } = TimeSpan.FromSeconds(10);

	public IReadOnlyList<CoinJoinPayment> Payments
	{
		get
		{
			lock (_lock)
			{
				// Returns a copy, so callers can enumerate while the loop adds or changes
				// payments.
				return _payments.ToList();
			}
		}
	}

	public event EventHandler? StateChanged;

	public CoinJoinPayment AddPayment(BitcoinAddress destination, Money amount)
	{
		// Payments below the smallest standard amount are refused before they are queued.
		if (amount < Denominations.MinimumAmount)
		{
			throw new InvalidOperationException($"A coinjoin payment must be at least {Denominations.MinimumAmount} BTC.");
		}

		var payment = new CoinJoinPayment(destination, amount);
		lock (_lock)
		{
			_payments.Add(payment);
		}

		OnStateChanged();
		return payment;
	}

	public void RemovePayment(CoinJoinPayment payment)
	{
		lock (_lock)
		{
			// Only pending payments can be removed; one in a round or completed stays listed.
			if (payment.State == CoinJoinPaymentState.Pending)
			{
				_payments.Remove(payment);
			}
		}

		OnStateChanged();
	}

	/// <summary>
	/// Starts joining rounds, after the delay when it starts by itself.
	/// </summary>
	public void Start(TimeSpan? delay = null)
	{
		if (Wallet.IsWatchOnly)
		{
			return;
		}

		lock (_lock)
		{
			// A start with no positive delay (null or zero) cancels a loop that is still counting
			// down, so a manual start begins at once instead of waiting out the automatic delay.
			if (_loop is not null && IsAutoWaiting && !(delay > TimeSpan.Zero))
			{
				_loop.Cancel();
				_loop = null;
				IsAutoWaiting = false;
			}

			// A loop that is already running is reused, so repeated calls never run two loops.
			if (_loop is null)
			{
				_loop = new CancellationTokenSource();
				var token = _loop.Token;
				Task.Run(() => RunAsync(delay ?? TimeSpan.Zero, token));
			}

			// A round in progress keeps InRound; otherwise Stopped or Paused becomes Waiting,
			// which RunAsync's gate lets through.
			if (Status != CoinJoinStatus.InRound)
			{
				Status = CoinJoinStatus.Waiting;
			}
		}

		SetStatus(delay is { } d && d > TimeSpan.Zero ? "Coinjoin will start shortly" : "Coinjoin is starting");
	}

	/// <summary>
	/// Joins no new round; a round already past input registration is finished.
	/// </summary>
	public void Pause()
	{
		// Stopped stays Stopped. Paused only closes the gate in RunAsync, and a round already in
		// Participate runs to its end.
		Status = Status == CoinJoinStatus.Stopped ? Status : CoinJoinStatus.Paused;
		SetStatus(Status == CoinJoinStatus.Paused ? "Coinjoin is paused" : StatusText);
	}

	public void Stop()
	{
		lock (_lock)
		{
			_loop?.Cancel();
			_loop = null;
			Status = CoinJoinStatus.Stopped;
			IsAutoWaiting = false;
		}

		SetStatus("Coinjoin is stopped");
	}

	/// <summary>
	/// The coins that would join now: confirmed, not excluded, not yet at the anonymity-score target and
	/// worth more than their fees; with red-coin isolation at most one coin with no privacy.
	/// </summary>
	public IReadOnlyList<WalletCoin> SelectCoins(FeeRate feeRate)
	{
		var settings = Wallet.File.CoinJoin;
		var excluded = settings.ExcludedCoins.ToHashSet();
		// Each coin must be worth more than the minimum amount plus the fee for its input's
		// virtual size plus 43. The list is ordered largest first, which decides which coins the
		// cap keeps.
		var candidates = Wallet.Coins
			.Where(c => c.IsConfirmed && !excluded.Contains(c.Coin.Outpoint.ToString()) && c.AnonymityScore < settings.AnonScoreTarget)
			.Where(c => c.Amount > Denominations.MinimumAmount + feeRate.GetFee(Denominations.InputVirtualSize(c.Coin.ScriptPubKey) + 43))
			.OrderByDescending(c => c.Amount)
			.ToList();
		if (settings.RedCoinIsolation)
		{
			// Candidates are sorted by amount, so this picks the largest coin scoring below 2. For
			// example, coins of 0.5 (score 1), 0.3 (score 3) and 0.2 (score 1) keep 0.5 and 0.3.
			var firstRed = candidates.FirstOrDefault(c => c.AnonymityScore < 2);
			candidates = candidates.Where(c => c.AnonymityScore >= 2 || c == firstRed).ToList();
		}

		return candidates.Take(MaxInputsPerRound).ToList();
	}

	/// <summary>
	/// Why the client doesn't join the round, or null when it does: the settings' mining fee-rate limit
	/// and minimum input count, the profile's fee-rate time frame, the stop threshold.
	/// </summary>
	public string? CheckRound(RoundState round)
	{
		var config = _config();
		if (round.MiningFeeRate.SatoshiPerByte > config.MaxCoinJoinMiningFeeRate)
		{
			return $"The round's mining fee rate of {round.MiningFeeRate.SatoshiPerByte} sat/vB is above the maximum of {config.MaxCoinJoinMiningFeeRate}";
		}
		if (round.MinInputCount < config.AbsoluteMinInputCount)
		{
			return $"The round needs only {round.MinInputCount} inputs; at least {config.AbsoluteMinInputCount} are wanted";
		}

		var hours = Wallet.File.CoinJoin.FeeRateMedianTimeFrameHours;
		lock (_lock)
		{
			_feeRates.Add((DateTimeOffset.UtcNow, round.MiningFeeRate));
			_feeRates.RemoveAll(f => f.Time < DateTimeOffset.UtcNow.AddDays(-31));
			var window = _feeRates.Where(f => f.Time >= DateTimeOffset.UtcNow.AddHours(-hours)).Select(f => f.Rate.SatoshiPerByte).Order().ToList();
			// The window always includes the rate just added. Index Count / 2 is the middle of the
			// sorted rates, or the upper middle for an even count. For example, rates 5, 8 and 12
			// give 8, so a round at 10 sat/vB waits.
			if (hours > 0 && round.MiningFeeRate.SatoshiPerByte > window[window.Count / 2])
			{
				return $"Waiting for the fee rate to fall below its median of the last {hours} hours";
			}
		}

		var confirmed = Wallet.Coins.Where(c => c.IsConfirmed).Select(c => c.Amount).Sum();
		if (confirmed < Money.Coins(Wallet.File.CoinJoin.StopThreshold))
		{
			return "The confirmed balance is below the stop threshold";
		}

		return null;
	}

	/// <summary>
	/// Joins the coordinator's open round once; the coinjoin's id, or null when the client didn't join.
	/// Throws InvalidOperationException with the reason when the round fails.
	/// </summary>
	public uint256? RunRound()
	{
		var round = _coordinator.GetRound();
		if (CheckRound(round) is { } reason)
		{
			SetStatus(reason);
			return null;
		}

		var coins = SelectCoins(round.MiningFeeRate);
		if (coins.Count == 0)
		{
			SetStatus(Wallet.Coins.Any(c => !c.IsConfirmed) ? "Waiting for confirmed coins" : "All coins are private or excluded");
			return null;
		}

		List<CoinJoinPayment> payments;
		lock (_lock)
		{
			// Takes at most MaxPaymentsPerRound payments, in the order they were added.
			payments = _payments.Where(p => p.State == CoinJoinPaymentState.Pending).Take(MaxPaymentsPerRound).ToList();
			Status = CoinJoinStatus.InRound;
		}

		try
		{
			return Participate(round, coins, payments);
		}
		catch (Exception)
		{
			// Every payment taken goes back to Pending so a later round can take it again.
			payments.ForEach(p => p.State = CoinJoinPaymentState.Pending);
			throw;
		}
		finally
		{
			lock (_lock)
			{
				Phase = null;
				// Only InRound returns to Waiting; a Pause or Stop made during the round is kept.
				Status = Status == CoinJoinStatus.InRound ? CoinJoinStatus.Waiting : Status;
			}

			OnStateChanged();
		}
	}

	private uint256 Participate(RoundState round, IReadOnlyList<WalletCoin> coins, List<CoinJoinPayment> payments)
	{
		var feeRate = round.MiningFeeRate;
		SetPhase(RoundPhase.InputRegistration);
		var ids = coins.Select(c => _coordinator.RegisterInput(round.Id, c.Coin)).ToList();

		SetPhase(RoundPhase.ConnectionConfirmation);
		_coordinator.ConfirmConnection(round.Id, ids);

		SetPhase(RoundPhase.OutputRegistration);
		// What the coins bring after paying for their own inputs at the round's fee rate.
		var available = coins.Select(c => c.Amount - feeRate.GetFee(Denominations.InputVirtualSize(c.Coin.ScriptPubKey))).Sum();
		var outputs = new List<TxOut>();
		foreach (var payment in payments)
		{
			var output = new TxOut(payment.Amount, payment.Destination);
			// A payment costs its amount plus the fee for its output; one that doesn't fit is
			// skipped and stays Pending. For example, with 0.01 available, payments of 0.006 and
			// 0.005 take the first only.
			var cost = payment.Amount + feeRate.GetFee(output.GetSerializedSize());
			if (cost <= available)
			{
				available -= cost;
				payment.State = CoinJoinPaymentState.InProgress;
				outputs.Add(output);
			}
		}

		var paymentCount = outputs.Count;
		var scriptType = OutputWallet.File.PreferredScriptType;
		// This script only sizes the outputs for Decompose.
		var sample = OutputWallet.GetScript(OutputWallet.GetNextKey(scriptType, isInternal: true));
		foreach (var value in Denominations.Decompose(available, feeRate, Denominations.OutputVirtualSize(sample), null, out _))
		{
			var key = OutputWallet.GetNextKey(scriptType, isInternal: true);
			// Keys are marked used and saved at 981 before any output reaches the coordinator.
			key.IsUsed = true;
			outputs.Add(new TxOut(value, OutputWallet.GetScript(key)));
		}

		OutputWallet.Save();
		outputs.ForEach(o => _coordinator.RegisterOutput(round.Id, o));
		_coordinator.ReadyToSign(round.Id, ids);

		SetPhase(RoundPhase.TransactionSigning);
		var unsigned = _coordinator.GetTransaction(round.Id);
		var tx = unsigned.Transaction;
		// Signing proceeds only if every selected coin is an input and every registered output
		// appears with the same value and script.
		if (coins.Any(c => tx.Inputs.All(i => i.PrevOut != c.Coin.Outpoint)) || outputs.Any(o => tx.Outputs.All(t => t.Value != o.Value || t.ScriptPubKey != o.ScriptPubKey)))
		{
			throw new InvalidOperationException("The coordinator's transaction lacks the wallet's inputs or outputs; it was not signed.");
		}

		var own = coins.Select(c => c.Coin.Outpoint).ToHashSet();
		var builder = Wallet.CreateTransactionBuilder(coins);
		// The other participants' spent coins are added so the builder has every spent output when
		// signing.
		builder.AddCoins(unsigned.SpentCoins.Where(c => !own.Contains(c.Outpoint)));
		builder.SignTransactionInPlace(tx);
		_coordinator.Sign(round.Id, tx);

		var state = _coordinator.GetRoundState(round.Id);
		// A round without a transaction id fails with the coordinator's reason; RunRound's catch
		// then resets the payments.
		var txId = state.TransactionId ?? throw new InvalidOperationException(state.FailureReason ?? "The round ended without a coinjoin.");
		foreach (var payment in payments.Where(p => p.State == CoinJoinPaymentState.InProgress))
		{
			payment.State = CoinJoinPaymentState.Completed;
			payment.TransactionId = txId;
		}

		LastTransactionId = txId;
		// When outputs go to another wallet, that wallet also records the kind, the inputs' scores
		// and the cost, because it sees only the coinjoin's outputs.
		if (OutputWallet != Wallet)
		{
			OutputWallet.File.TransactionKinds[txId.ToString()] = CoinJoinKind;
			foreach (var coin in coins)
			{
				OutputWallet.File.CoinJoinInputScores[coin.Coin.Outpoint.ToString()] = coin.AnonymityScore;
			}

			// The wallet's cost is the inputs minus the non-payment outputs, which is the fees
			// plus payments. For example, inputs of 0.1 with a 0.02 payment and 0.0799 in outputs
			// cost 0.0201.
			var cost = coins.Select(c => c.Amount).Sum() - outputs.Skip(paymentCount).Select(o => o.Value).Sum();
			Wallet.File.CoinJoinCosts[txId.ToString()] = OutputWallet.File.CoinJoinCosts[txId.ToString()] = cost.Satoshi;
			OutputWallet.Synchronize();
		}

		Wallet.Synchronize();

		SetStatus($"Coinjoin {txId.ToString()[..8]}… broadcast");
		return txId;
	}

	private async Task RunAsync(TimeSpan delay, CancellationToken token)
	{
		try
		{
			if (delay > TimeSpan.Zero)
			{
				// Set only while counting down. A Stop during the delay ends the task through the
				// cancellation catch and clears the flag itself.
				IsAutoWaiting = true;
				OnStateChanged();
				await Task.Delay(delay, token);
				IsAutoWaiting = false;
				OnStateChanged();
			}

			while (!token.IsCancellationRequested)
			{
				if (Status == CoinJoinStatus.Waiting)
				{
					try
					{
						// Synchronizing first brings the coins, confirmations and scores up to
						// date before the round picks coins.
						Wallet.Synchronize();
						RunRound();
					}
					catch (Exception ex)
					{
						// A failed round is logged and shown, and the loop goes on to try again
						// after the interval.
						Logger.LogWarning($"Coinjoin of {Wallet.File.Name}: {ex.Message}");
						SetStatus($"The round failed: {ex.Message}");
					}
				}

				// Cancelling the token ends the wait at once and leaves the loop.
				await Task.Delay(RoundInterval, token);
			}
		}
		catch (OperationCanceledException)
		{
		}
	}

	private void SetPhase(RoundPhase phase)
	{
		Phase = phase;
		// Any phase after output registration reads as signing.
		SetStatus(phase switch
		{
			RoundPhase.InputRegistration => "Registering coins",
			RoundPhase.ConnectionConfirmation => "Confirming connection",
			RoundPhase.OutputRegistration => "Registering outputs",
			_ => "Signing the coinjoin",
		});
	}

	private void SetStatus(string text)
	{
		StatusText = text;
		OnStateChanged();
	}

	private void OnStateChanged() => StateChanged?.Invoke(this, EventArgs.Empty);
}
