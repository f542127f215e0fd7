using System.ComponentModel;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using GalvaRen.Blockchain;
using GalvaRen.CoinJoin;
using GalvaRen.Logging;
using GalvaRen.Models;
using GalvaRen.Stubs.Chain;
using GalvaRen.Stubs.CoinJoin;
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
	/// The opened wallets' coinjoin clients and the coordinator (stand-in) they join.
	/// </summary>
	public static CoinJoinManager CoinJoinManager { get; private set; } = null!;

	/// <summary>
	/// The BTC/USD rate, refreshed from the exchange-rate provider.
	/// </summary>
	public static BehaviorSubject<decimal> UsdExchangeRate { get; } = new(0);

	/// <summary>
	/// Whether the last read from the Bitcoin backend worked.
	/// </summary>
	public static BehaviorSubject<bool> BackendStatus { get; } = new(false);

	/// <summary>
	/// The settings as they were at start, against which a change that needs a restart is told.
	/// </summary>
	public static PersistentConfig StartConfig { get; private set; } = new();

	public static bool IsRestartNeeded => Config.NeedsRestart(StartConfig);

	/// <summary>
	/// The name of each setting as it changes.
	/// </summary>
	public static IObservable<string?> ConfigChanged =>
		Observable.FromEventPattern<PropertyChangedEventHandler, PropertyChangedEventArgs>(h => Config.PropertyChanged += h, h => Config.PropertyChanged -= h).Select(e => e.EventArgs.PropertyName);

	public static Network Network { get; private set; } = Network.Main;

	public static void Initialize(string[] args)
	{
		StartArgs = args;
		DataDir = GetArgument(args, "datadir") ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".galvaren");
		Logger.Init(DataDir);
		Config = ConfigFile.Load<PersistentConfig>(Path.Combine(DataDir, "Config.json"));
		Config.Override(args);
		StartConfig = Config.Copy<PersistentConfig>();
		Network = Network.GetNetwork(Config.Network) ?? Network.Main;
		UiConfig = ConfigFile.Load<UiConfig>(Path.Combine(DataDir, "UiConfig.json"));
		WalletManager = new WalletManager(DataDir);
		Blockchain = new LocalChain(DataDir, Network);
		FeeRateProvider = new FeeRateProvider(DataDir, Config.FeeRateEstimationProvider);
		CoinJoinManager = new CoinJoinManager(new LocalCoordinator((LocalChain)Blockchain, FeeRateProvider), () => Config);
	}

	/// <summary>
	/// Starts the chain's blocks and the refresh of the backend's status and the exchange rate.
	/// </summary>
	public static void StartBackend()
	{
		((LocalChain)Blockchain).Start();
		var rates = new ExchangeRateProvider(DataDir, Config.ExchangeRateProvider);
		Observable.Interval(TimeSpan.FromSeconds(30)).StartWith(0)
			.Do(_ => ReadBackendStatus())
			.Where(_ => Config.ExchangeRateProvider != "None")
			.Select(_ => rates.GetUsdPerBtc())
			.ObserveOn(ReactiveUI.RxApp.MainThreadScheduler)
			.Subscribe(UsdExchangeRate.OnNext);
	}

	public static string? GetArgument(string[] args, string name) =>
		args.Where(a => a.StartsWith($"--{name}=", StringComparison.Ordinal)).Select(a => a[(name.Length + 3)..]).LastOrDefault();

	private static void ReadBackendStatus()
	{
		try
		{
			_ = Blockchain.TipHeight;
			BackendStatus.OnNext(true);
		}
		catch (Exception ex)
		{
			Logger.LogWarning($"Reading the Bitcoin backend failed: {ex.Message}");
			BackendStatus.OnNext(false);
		}
	}
}
