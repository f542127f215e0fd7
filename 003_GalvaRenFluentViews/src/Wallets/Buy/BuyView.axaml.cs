/*
 * Avalonia user control that loads its layout from matching XAML when constructed.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace GalvaRen.Fluent.Views.Wallets.Buy;

public class BuyView : UserControl
{
	public BuyView()
	{
		InitializeComponent();
	}

	private void InitializeComponent()
	{
		AvaloniaXamlLoader.Load(this);
	}
}
