// Stands in for a hardware wallet reached through the hardware-wallet interface (HWI): one device,
// found when the HardwareWalletDevice setting names it, holding its own key (from the setting's
// recovery words) that never leaves it. It gives account keys, shows addresses and signs PSBTs.
using GalvaRen.Logging;
using GalvaRen.Models;
using NBitcoin;

namespace GalvaRen.Stubs.HardwareWallet;

public class HardwareWalletDevice
{
	private readonly ExtKey _masterKey;

	private HardwareWalletDevice(string name, ExtKey masterKey)
	{
		Name = name;
		_masterKey = masterKey;
		Fingerprint = masterKey.GetPublicKey().GetHDFingerPrint();
	}

	public string Name { get; }

	public HDFingerprint Fingerprint { get; }

	/// <summary>
	/// The devices plugged in: the one the setting names, or none. Throws FormatException when its words are no valid mnemonic.
	/// </summary>
	public static IReadOnlyList<HardwareWalletDevice> Enumerate(HardwareWalletDeviceSetting? setting) =>
		setting is null ? [] : [new HardwareWalletDevice(setting.Name, new Mnemonic(setting.Mnemonic, Wordlist.English).DeriveExtKey())];

	public ExtPubKey GetXpub(KeyPath path) => _masterKey.Derive(path).Neuter();

	/// <summary>
	/// Shows the address of the key at the path on the device (here: in the log) and returns it.
	/// </summary>
	public BitcoinAddress DisplayAddress(KeyPath path, ScriptPubKeyType type, Network network)
	{
		var address = _masterKey.Derive(path).GetPublicKey().GetAddress(type, network);
		Logger.LogInfo($"Hardware wallet {Name} shows address {address} ({path}).");
		return address;
	}

	/// <summary>
	/// Signs each input whose key path starts at this device's fingerprint; the PSBT is returned unfinalized.
	/// </summary>
	public PSBT SignPsbt(PSBT psbt)
	{
		foreach (var input in psbt.Inputs)
		{
			foreach (var (_, path) in input.EnumerateKeyPaths().Where(p => p.Value.MasterFingerprint == Fingerprint))
			{
				input.Sign(_masterKey.Derive(path.KeyPath).PrivateKey);
			}
		}

		Logger.LogInfo($"Hardware wallet {Name} signed a transaction.");
		return psbt;
	}
}
