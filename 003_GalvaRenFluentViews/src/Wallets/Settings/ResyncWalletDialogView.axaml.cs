/*
 * Creates the resync dialog's control by loading its XAML markup on construction.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace GalvaRen.Fluent.Views.Wallets.Settings;

public class ResyncWalletDialogView : UserControl
{
	public ResyncWalletDialogView()
	{
		InitializeComponent();
	}

	private void InitializeComponent()
	{
		AvaloniaXamlLoader.Load(this);
	}
}
