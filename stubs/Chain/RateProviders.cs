// Stands in for the fee-rate estimation and BTC/USD exchange-rate services: each provider's figures are
// read from <datadir>/StandIns/fee-rates.json and exchange-rates.json, keyed by the provider's name; a name
// not yet in its file is added there with plain defaults on first use.
using System.Text.Json;
using GalvaRen.Blockchain;
using NBitcoin;

namespace GalvaRen.Stubs.Chain;

public sealed class FeeRateProvider(string dataDir, string providerName) : IFeeRateProvider
{
	private static readonly Dictionary<int, decimal> Defaults = new() { [1] = 20, [2] = 15, [6] = 8, [24] = 4, [144] = 1 };

	public string FilePath { get; } = Path.Combine(dataDir, "StandIns", "fee-rates.json");

	/// <summary>
	/// Fee rates in sat/vB by confirmation target in blocks.
	/// </summary>
	public IReadOnlyDictionary<int, FeeRate> GetFeeEstimates() =>
		StandInFile.Read(FilePath, providerName, Defaults).OrderBy(p => p.Key).ToDictionary(p => p.Key, p => new FeeRate(p.Value));
}

public sealed class ExchangeRateProvider(string dataDir, string providerName) : IExchangeRateProvider
{
	public string FilePath { get; } = Path.Combine(dataDir, "StandIns", "exchange-rates.json");

	public decimal GetUsdPerBtc() => StandInFile.Read(FilePath, providerName, 60000m);
}

internal static class StandInFile
{
	private static readonly JsonSerializerOptions Options = new() { WriteIndented = true };

	public static T Read<T>(string path, string name, T defaults)
	{
		var entries = File.Exists(path)
			? JsonSerializer.Deserialize<Dictionary<string, T>>(File.ReadAllText(path), Options) ?? []
			: [];
		if (entries.TryGetValue(name, out var value))
		{
			return value;
		}
		entries[name] = defaults;
		Directory.CreateDirectory(Path.GetDirectoryName(path)!);
		File.WriteAllText(path, JsonSerializer.Serialize(entries, Options));
		return defaults;
	}
}
