using GalvaRen.Wallets;

namespace GalvaRen.Fluent.ViewModels.Wallets;

/// <summary>
/// The page of a watch-only wallet whose key a hardware wallet holds.
/// </summary>
public class HardwareWalletViewModel(string name) : WalletViewModel(name, WalletType.Hardware);
