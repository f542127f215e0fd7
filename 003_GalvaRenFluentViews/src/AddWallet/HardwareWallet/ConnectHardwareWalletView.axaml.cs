/*
 * Code-behind that loads the XAML markup directly in the constructor.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace GalvaRen.Fluent.Views.AddWallet.HardwareWallet;

public class ConnectHardwareWalletView : UserControl
{
	public ConnectHardwareWalletView()
	{
		AvaloniaXamlLoader.Load(this);
	}
}
