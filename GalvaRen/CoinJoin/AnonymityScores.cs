using NBitcoin;

namespace GalvaRen.CoinJoin;

/// <summary>
/// How many others each of the wallet's outputs could belong to: an output of a transaction that
/// also spends others' coins gains one for each of their outputs of the same amount, on top of the
/// lowest score of the wallet's inputs; outputs of transactions paying the wallet from outside have 1.
/// Known scores of inputs that aren't the wallet's (another wallet's coins in a coinjoin paying this
/// one) count as the wallet's.
/// </summary>
public static class AnonymityScores
{
	/// <summary>
	/// The transactions must come in chain order (a transaction after those it spends).
	/// </summary>
	public static Dictionary<OutPoint, double> Compute(IEnumerable<Transaction> transactions, Func<Script, bool> isOwn, IReadOnlyDictionary<OutPoint, double> knownScores)
	{
		var scores = knownScores.ToDictionary();
		foreach (var tx in transactions)
		{
			var inputScores = tx.Inputs.Select(i => scores.TryGetValue(i.PrevOut, out var s) ? s : (double?)null).OfType<double>().ToList();
			var foreignInputs = tx.Inputs.Count - inputScores.Count;
			var inherited = inputScores.Count == 0 ? 1 : inputScores.Min();
			foreach (var output in tx.Outputs.AsIndexedOutputs().Where(o => isOwn(o.TxOut.ScriptPubKey)))
			{
				var gained = inputScores.Count == 0 ? 0 : tx.Outputs.Count(o => o.Value == output.TxOut.Value && !isOwn(o.ScriptPubKey));
				scores[new OutPoint(tx, output.N)] = inherited + Math.Min(gained, foreignInputs);
			}
		}

		return scores;
	}
}
