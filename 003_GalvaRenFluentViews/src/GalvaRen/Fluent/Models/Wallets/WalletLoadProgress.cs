/*
 * Records for wallet load progress, where each sync stage holds initial, current and target counts
 * and its percent decides completion.
 */
namespace GalvaRen.Fluent.Models.Wallets;

public record SyncProgressCardModel(uint Initial, uint Current, uint Target)
{
	/// <summary>
	/// Example: Initial 10, Current 15, Target 20 gives 50; a zero Target gives 0.
	/// </summary>
	public double Percent => (Target, Initial) switch
	{
		(< 1, _) => 0,
		var (t, i) when t > i => double.Clamp(100.0 * ((double)Current - i) / (t - i), 0.0, 100.0),
		_ => Current >= Target ? 100 : 0
	};

	public bool IsComplete => Percent >= 100.0;
}

public record WalletLoadProgress(
	uint ChainTip,
	SyncProgressCardModel Peers,
	SyncProgressCardModel BlockHeaders,
	SyncProgressCardModel FilterHeaders,
	SyncProgressCardModel CompactFilters,
	SyncProgressCardModel Blocks);
