/*
 * Avalonia user control whose constructor loads its matching XAML markup into itself.
 */
using Avalonia.Controls;

namespace GalvaRen.Fluent.Views.AddWallet;

public class RecoverMultiShareWalletView : UserControl
{
	public RecoverMultiShareWalletView()
	{
		InitializeComponent();
	}

	private void InitializeComponent()
	{
		global::Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
	}
}
