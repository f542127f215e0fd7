namespace GalvaRen.Models;

/// <summary>
/// The hardware wallet that is plugged in (its stand-in in stubs/): its name and the recovery words of its key.
/// </summary>
public record HardwareWalletDeviceSetting(string Name, string Mnemonic);
