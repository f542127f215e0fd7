using Avalonia.Controls;

namespace GalvaRen.Fluent.Views.AddWallet.HardwareWallet;

public partial class DetectedHardwareWalletView : UserControl
{
	public DetectedHardwareWalletView()
	{
		// Loads the XAML, whose compiled bindings expect a DetectedHardwareWalletViewModel
		// DataContext.
		InitializeComponent();
	}
}
