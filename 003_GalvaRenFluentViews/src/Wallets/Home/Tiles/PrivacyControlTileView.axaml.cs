/*
 * Avalonia user control whose visuals come entirely from its matching XAML markup.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace GalvaRen.Fluent.Views.Wallets.Home.Tiles;

public class PrivacyControlTileView : UserControl
{
	public PrivacyControlTileView()
	{
		// Builds the XAML-defined content when constructed.
		InitializeComponent();
	}

	private void InitializeComponent()
	{
		AvaloniaXamlLoader.Load(this);
	}
}
