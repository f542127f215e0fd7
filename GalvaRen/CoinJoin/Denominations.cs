using NBitcoin;

namespace GalvaRen.CoinJoin;

/// <summary>
/// The standard output amounts of a coinjoin (powers of two, and 1, 2 and 5 times powers of ten, in
/// satoshis) and the virtual sizes each participant pays the mining fee for.
/// </summary>
public static class Denominations
{
	public static readonly Money MinimumAmount = Money.Satoshis(5_000);

	public static IReadOnlyList<Money> Standard { get; } = Enumerable.Range(0, 44).Select(i => 1L << i)
		.Concat(Enumerable.Range(0, 14).SelectMany(i => new[] { 1L, 2, 5 }.Select(m => m * (long)Math.Pow(10, i))))
		.Where(s => s >= MinimumAmount.Satoshi && s <= Money.Coins(10_000m).Satoshi)
		.Distinct().OrderDescending().Select(Money.Satoshis).ToList();

	public static bool IsStandard(Money amount) => Standard.Contains(amount);

	public static int InputVirtualSize(Script scriptPubKey) => scriptPubKey.IsScriptType(ScriptType.Taproot) ? 58 : 68;

	public static int OutputVirtualSize(Script scriptPubKey) => new TxOut(Money.Zero, scriptPubKey).GetSerializedSize();

	/// <summary>
	/// Splits the amount into standard amounts, largest first, each paying for its own output at the
	/// fee rate; preferred amounts are taken first where they fit. What is left stays as the remainder.
	/// </summary>
	public static List<Money> Decompose(Money amount, FeeRate feeRate, int outputVirtualSize, IEnumerable<Money>? preferred, out Money remainder)
	{
		var outputFee = feeRate.GetFee(outputVirtualSize);
		var result = new List<Money>();
		foreach (var value in (preferred ?? []).Where(IsStandard).OrderDescending())
		{
			if (amount >= value + outputFee)
			{
				result.Add(value);
				amount -= value + outputFee;
			}
		}

		foreach (var value in Standard)
		{
			while (amount >= value + outputFee)
			{
				result.Add(value);
				amount -= value + outputFee;
			}
		}

		remainder = amount;
		return result;
	}
}
