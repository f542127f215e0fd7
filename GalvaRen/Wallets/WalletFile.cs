using GalvaRen.Models;

namespace GalvaRen.Wallets;

/// <summary>
/// One wallet as kept in the data folder: its keys (the master key only encrypted with the
/// password), the address keys derived so far and the wallet's own settings.
/// </summary>
public class WalletFile : ConfigFile
{
	public string Name { get; set; } = "";

	public string Network { get; set; } = "Main";

	/// <summary>
	/// The master extended key, encrypted with the password; null for a watch-only wallet.
	/// </summary>
	public string? EncryptedMasterKey { get; set; }

	public string MasterFingerprint { get; set; } = "";

	public List<AccountKey> AccountKeys { get; set; } = [];

	public List<AddressKey> Keys { get; set; } = [];

	public ScriptType PreferredScriptType { get; set; } = ScriptType.SegWit;

	public CoinJoinSettings CoinJoin { get; set; } = new();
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
}
