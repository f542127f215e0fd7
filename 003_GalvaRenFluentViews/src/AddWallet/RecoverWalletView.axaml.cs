/*
 * Code-behind for an Avalonia user control whose constructor loads its XAML layout.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace GalvaRen.Fluent.Views.AddWallet;

public partial class RecoverWalletView : UserControl
{
	public RecoverWalletView()
	{
		InitializeComponent();
	}

	private void InitializeComponent()
	{
		AvaloniaXamlLoader.Load(this);
	}
}
