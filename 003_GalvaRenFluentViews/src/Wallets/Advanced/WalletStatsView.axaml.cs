using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace GalvaRen.Fluent.Views.Wallets.Advanced;

/// <summary>
/// Displays the wallet stats information.
/// </summary>
public class WalletStatsView : UserControl
{
	public WalletStatsView()
	{
		// Loads the markup; its controls and bindings exist only after this.
		InitializeComponent();
	}

	private void InitializeComponent()
	{
		AvaloniaXamlLoader.Load(this);
	}
}
