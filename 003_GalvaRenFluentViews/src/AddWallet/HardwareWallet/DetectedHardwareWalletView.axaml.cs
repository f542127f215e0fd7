/*
 * Avalonia user control whose content comes entirely from its paired XAML markup.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace GalvaRen.Fluent.Views.AddWallet.HardwareWallet;

public partial class DetectedHardwareWalletView : UserControl
{
	public DetectedHardwareWalletView()
	{
		InitializeComponent();
	}

	/// <summary>
	/// Loads the associated XAML into this instance when the constructor runs.
	/// </summary>
	private void InitializeComponent()
	{
		AvaloniaXamlLoader.Load(this);
	}
}
