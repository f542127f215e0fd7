using System.Reactive.Subjects;
using GalvaRen.Blockchain;
using GalvaRen.Logging;
using GalvaRen.Models;
using GalvaRen.Wallets;
using NBitcoin;

namespace GalvaRen.Fluent;

/// <summary>
/// What the program loads once at start: the data folder, its settings files and the log.
/// </summary>
public static class Services
{
	public static string[] StartArgs { get; private set; } = [];

	public static string DataDir { get; private set; } = "";

	public static PersistentConfig Config { get; private set; } = new();

	public static UiConfig UiConfig { get; private set; } = new();

	public static WalletManager WalletManager { get; private set; } = new("");

	public static IBlockchain Blockchain { get; set; } = null!;

	public static IFeeRateProvider FeeRateProvider { get; set; } = null!;

	/// <summary>
	/// The BTC/USD rate, refreshed from the exchange-rate provider.
	/// </summary>
	public static BehaviorSubject<decimal> UsdExchangeRate { get; } = new(0);

	/// <summary>
	/// Whether the last read from the Bitcoin backend worked.
	/// </summary>
	public static BehaviorSubject<bool> BackendStatus { get; } = new(false);

	public static Network Network => Network.GetNetwork(Config.Network) ?? Network.Main;

	public static void Initialize(string[] args)
	{
		StartArgs = args;
		DataDir = GetArgument(args, "datadir") ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".galvaren");
		Logger.Init(DataDir);
		Config = ConfigFile.Load<PersistentConfig>(Path.Combine(DataDir, "Config.json"));
		UiConfig = ConfigFile.Load<UiConfig>(Path.Combine(DataDir, "UiConfig.json"));
		WalletManager = new WalletManager(DataDir);
	}

	public static string? GetArgument(string[] args, string name) =>
		args.Where(a => a.StartsWith($"--{name}=", StringComparison.Ordinal)).Select(a => a[(name.Length + 3)..]).LastOrDefault();
}
