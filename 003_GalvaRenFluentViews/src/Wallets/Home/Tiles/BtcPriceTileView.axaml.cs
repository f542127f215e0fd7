/*
 * Code-behind for a UserControl whose visual tree is built at construction by loading its paired
 * XAML markup.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using GalvaRen.Fluent.Controls;
using GalvaRen.Fluent.Converters;

namespace GalvaRen.Fluent.Views.Wallets.Home.Tiles;

public class BtcPriceTileView : UserControl
{
	public BtcPriceTileView()
	{
		this.InitializeComponent();
	}

	private void InitializeComponent()
	{
		AvaloniaXamlLoader.Load(this);
	}
}
