/*
 * Avalonia control whose visual content is loaded from its matching XAML markup.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace GalvaRen.Fluent.Views.Wallets.Home.History.Details;

public class TransactionDetailsView : UserControl
{
	public TransactionDetailsView()
	{
		// Loads the XAML here so the control is fully built once constructed.
		InitializeComponent();
	}

	private void InitializeComponent()
	{
		AvaloniaXamlLoader.Load(this);
	}
}
