using Avalonia.Controls;

namespace GalvaRen.Fluent.Views.Wallets.Settings;

/// <summary>
/// Stands in for the Coinjoin tab's view while its markup is pending, and shows nothing;
/// the project file leaves this out once WalletCoinJoinSettingsView builds.
/// </summary>
public class WalletCoinJoinSettingsView : UserControl;
