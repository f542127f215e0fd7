/*
 * Code-behind for a UserControl that loads its XAML-defined content when constructed.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace GalvaRen.Fluent.Views.Wallets.Home;

public class WalletTiles : UserControl
{
	public WalletTiles()
	{
		// Loading must happen in the constructor so the control has its children before use.
		this.InitializeComponent();
	}

	private void InitializeComponent()
	{
		AvaloniaXamlLoader.Load(this);
	}
}
