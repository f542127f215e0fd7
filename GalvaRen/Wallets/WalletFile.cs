using GalvaRen.Models;

namespace GalvaRen.Wallets;

/// <summary>
/// One wallet as kept in the data folder: its keys (the master key only encrypted with the
/// password), the address keys derived so far and the wallet's own settings.
/// </summary>
public class WalletFile : ConfigFile
{
	public const int DefaultMinGapLimit = 20;

	public string Name { get; set; } = "";

	public WalletType Type { get; set; }

	public string Network { get; set; } = "Main";

	/// <summary>
	/// The master extended key, encrypted with the password; null for a watch-only wallet.
	/// </summary>
	public string? EncryptedMasterKey { get; set; }

	public string MasterFingerprint { get; set; } = "";

	public List<AccountKey> AccountKeys { get; set; } = [];

	public List<AddressKey> Keys { get; set; } = [];

	/// <summary>
	/// Labels given to transactions the wallet sent, by transaction id.
	/// </summary>
	public Dictionary<string, List<string>> TransactionLabels { get; set; } = [];

	/// <summary>
	/// What a transaction the wallet made was for, where its outputs don't tell (Cancellation, CPFP, or
	/// Coinjoin for one that another wallet joined to pay this one).
	/// </summary>
	public Dictionary<string, string> TransactionKinds { get; set; } = [];

	/// <summary>
	/// The anonymity scores of another wallet's coins that joined a coinjoin paying this wallet, by outpoint.
	/// </summary>
	public Dictionary<string, double> CoinJoinInputScores { get; set; } = [];

	/// <summary>
	/// What a coinjoin that paid another wallet cost the joining coins, in satoshis, by transaction id (kept in both wallets).
	/// </summary>
	public Dictionary<string, long> CoinJoinCosts { get; set; } = [];

	public ScriptType PreferredScriptType { get; set; } = ScriptType.SegWit;

	/// <summary>
	/// How many unused addresses past the last used one are looked at for coins (set when recovering).
	/// </summary>
	public int MinGapLimit { get; set; } = DefaultMinGapLimit;

	public CoinJoinSettings CoinJoin { get; set; } = new();

	/// <summary>
	/// Whether a hardware wallet's transactions are handed out as PSBT files instead of signed on the device.
	/// </summary>
	public bool PreferPsbtWorkflow { get; set; }

	public SendWorkflow DefaultSendWorkflow { get; set; }

	public PreferredScriptPubKeyType ChangeScriptPubKeyType { get; set; }
}

/// <summary>
/// Normal: the file holds the encrypted master key; Hardware: watch-only, a hardware wallet holds the key.
/// </summary>
public enum WalletType
{
	Normal,
	Hardware
}

public enum ScriptType
{
	SegWit,
	Taproot
}

public record AccountKey(ScriptType ScriptType, string KeyPath, string ExtPubKey);

public class AddressKey
{
	public ScriptType ScriptType { get; set; }

	public bool IsInternal { get; set; }

	public int Index { get; set; }

	public string PubKey { get; set; } = "";

	public List<string> Labels { get; set; } = [];

	public bool IsUsed { get; set; }

	public bool IsHidden { get; set; }
}

public class CoinJoinSettings
{
	public string ProfileName { get; set; } = "";

	public bool AutoCoinJoin { get; set; } = true;

	public int AnonScoreTarget { get; set; } = 5;

	public bool RedCoinIsolation { get; set; }

	public int FeeRateMedianTimeFrameHours { get; set; }

	/// <summary>
	/// Coins (outpoints "txid-index") the user marked never to join a coinjoin.
	/// </summary>
	public List<string> ExcludedCoins { get; set; } = [];

	/// <summary>
	/// Coinjoins stop while the confirmed balance is below this (BTC).
	/// </summary>
	public decimal StopThreshold { get; set; }
}
