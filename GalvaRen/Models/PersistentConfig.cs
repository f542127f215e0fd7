namespace GalvaRen.Models;

/// <summary>
/// The program's settings, kept in Config.json in the data folder.
/// </summary>
public class PersistentConfig : ConfigFile
{
	public static readonly string[] Networks = ["Main", "TestNet", "RegTest"];
	public static readonly string[] ExchangeRateProviders = ["StandIn", "None"];
	public static readonly string[] FeeRateEstimationProviders = ["StandIn"];
	public static readonly string[] ExternalBroadcastProviders = ["LocalChain"];

	private string _network = "Main";
	private bool _darkModeEnabled = true;
	private bool _runOnSystemStartup;
	private bool _hideOnClose;
	private bool _autoCopy = true;
	private bool _autoPaste;
	private bool _downloadNewVersion = true;
	private bool _enableGpu = true;
	private string _coordinatorUri = "http://localhost:37127/";
	private decimal _maxCoinJoinMiningFeeRate = 150;
	private int _absoluteMinInputCount = 21;
	private string _exchangeRateProvider = ExchangeRateProviders[0];
	private string _feeRateEstimationProvider = FeeRateEstimationProviders[0];
	private string _externalTransactionBroadcaster = ExternalBroadcastProviders[0];
	private TorMode _useTor = TorMode.Enabled;
	private bool _terminateTorOnExit;

	public string Network { get => _network; set => Set(ref _network, value); }

	public bool DarkModeEnabled { get => _darkModeEnabled; set => Set(ref _darkModeEnabled, value); }

	public bool RunOnSystemStartup { get => _runOnSystemStartup; set => Set(ref _runOnSystemStartup, value); }

	public bool HideOnClose { get => _hideOnClose; set => Set(ref _hideOnClose, value); }

	public bool AutoCopy { get => _autoCopy; set => Set(ref _autoCopy, value); }

	public bool AutoPaste { get => _autoPaste; set => Set(ref _autoPaste, value); }

	public bool DownloadNewVersion { get => _downloadNewVersion; set => Set(ref _downloadNewVersion, value); }

	public bool EnableGpu { get => _enableGpu; set => Set(ref _enableGpu, value); }

	public string CoordinatorUri { get => _coordinatorUri; set => Set(ref _coordinatorUri, value); }

	/// <summary>
	/// The highest mining fee rate (sat/vB) of a coinjoin round the client joins.
	/// </summary>
	public decimal MaxCoinJoinMiningFeeRate { get => _maxCoinJoinMiningFeeRate; set => Set(ref _maxCoinJoinMiningFeeRate, value); }

	/// <summary>
	/// The fewest inputs a coinjoin round may have for the client to join it.
	/// </summary>
	public int AbsoluteMinInputCount { get => _absoluteMinInputCount; set => Set(ref _absoluteMinInputCount, value); }

	public string ExchangeRateProvider { get => _exchangeRateProvider; set => Set(ref _exchangeRateProvider, value); }

	public string FeeRateEstimationProvider { get => _feeRateEstimationProvider; set => Set(ref _feeRateEstimationProvider, value); }

	public string ExternalTransactionBroadcaster { get => _externalTransactionBroadcaster; set => Set(ref _externalTransactionBroadcaster, value); }

	public TorMode UseTor { get => _useTor; set => Set(ref _useTor, value); }

	public bool TerminateTorOnExit { get => _terminateTorOnExit; set => Set(ref _terminateTorOnExit, value); }

	/// <summary>
	/// The hardware wallet found when adding one; null while none is plugged in.
	/// </summary>
	public HardwareWalletDeviceSetting? HardwareWalletDevice { get; set; }

	/// <summary>
	/// Whether a setting read only at start differs from its value in <paramref name="atStart"/>.
	/// </summary>
	public bool NeedsRestart(PersistentConfig atStart) =>
		(Network, EnableGpu, CoordinatorUri, ExchangeRateProvider, FeeRateEstimationProvider, ExternalTransactionBroadcaster, UseTor, TerminateTorOnExit) !=
		(atStart.Network, atStart.EnableGpu, atStart.CoordinatorUri, atStart.ExchangeRateProvider, atStart.FeeRateEstimationProvider, atStart.ExternalTransactionBroadcaster, atStart.UseTor, atStart.TerminateTorOnExit);
}
