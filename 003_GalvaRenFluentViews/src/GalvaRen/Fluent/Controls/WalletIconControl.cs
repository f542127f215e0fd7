using Avalonia;
using Avalonia.Controls.Primitives;
using GalvaRen.Wallets;

namespace GalvaRen.Fluent.Controls;

/// <summary>
/// The picture of a kind of wallet: a normal one or a hardware wallet.
/// </summary>
public class WalletIconControl : TemplatedControl
{
	public static readonly StyledProperty<WalletType> WalletTypeProperty = AvaloniaProperty.Register<WalletIconControl, WalletType>(nameof(WalletType));

	public WalletType WalletType { get => GetValue(WalletTypeProperty); set => SetValue(WalletTypeProperty, value); }
}
