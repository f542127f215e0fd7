using NBitcoin;

namespace GalvaRen.CoinJoin;

/// <summary>
/// The coinjoin coordinator as the client sees it: rounds that pass through their phases, in which
/// participants register inputs, confirm them, register outputs and sign the shared transaction.
/// </summary>
public interface ICoordinator
{
	string Version { get; }

	IReadOnlyList<string> CompatibleVersions { get; }

	/// <summary>
	/// The round open for input registration (a new one when none is).
	/// </summary>
	RoundState GetRound();

	RoundState GetRoundState(uint256 roundId);

	/// <summary>
	/// Throws InvalidOperationException with the reason when the round refuses the coin.
	/// </summary>
	Guid RegisterInput(uint256 roundId, Coin coin);

	/// <summary>
	/// Confirms the participant's inputs; input registration closes and, once every participant
	/// confirmed, output registration opens.
	/// </summary>
	void ConfirmConnection(uint256 roundId, IReadOnlyList<Guid> inputIds);

	void RegisterOutput(uint256 roundId, TxOut output);

	/// <summary>
	/// The participant registered all its outputs; once every participant is ready the
	/// transaction is built and signing opens.
	/// </summary>
	void ReadyToSign(uint256 roundId, IReadOnlyList<Guid> inputIds);

	UnsignedCoinJoin GetTransaction(uint256 roundId);

	/// <summary>
	/// Takes the signatures of the participant's inputs from the transaction; once every input is
	/// signed the coordinator broadcasts it.
	/// </summary>
	void Sign(uint256 roundId, Transaction signed);
}

public enum RoundPhase
{
	InputRegistration,
	ConnectionConfirmation,
	OutputRegistration,
	TransactionSigning,
	Ended
}

/// <summary>
/// A round as the coordinator shows it; TransactionId is set once the coinjoin is broadcast,
/// FailureReason when the round ended without one.
/// </summary>
public record RoundState(uint256 Id, RoundPhase Phase, FeeRate MiningFeeRate, int MinInputCount, uint256? TransactionId = null, string? FailureReason = null);

/// <summary>
/// The round's transaction before signing, with the outputs its inputs spend (needed to sign Taproot inputs).
/// </summary>
public record UnsignedCoinJoin(Transaction Transaction, IReadOnlyList<Coin> SpentCoins);
