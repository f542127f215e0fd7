/*
 * Builds this user control by loading its paired Avalonia XAML markup at construction.
 */
using Avalonia.Controls;

namespace GalvaRen.Fluent.Views.Wallets.Home.Tiles;

public partial class WalletBalanceTileView : UserControl
{
	public WalletBalanceTileView()
	{
		InitializeComponent();
	}

	private void InitializeComponent()
	{
		Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
	}
}
