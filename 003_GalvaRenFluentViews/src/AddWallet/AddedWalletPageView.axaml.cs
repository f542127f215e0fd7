/*
 * Avalonia user control whose constructor builds its content from the XAML markup that Avalonia
 * pairs with this class.
 */
using Avalonia.Controls;

namespace GalvaRen.Fluent.Views.AddWallet;

public class AddedWalletPageView : UserControl
{
	public AddedWalletPageView()
	{
		this.InitializeComponent();
	}

	private void InitializeComponent()
	{
		global::Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
	}
}
