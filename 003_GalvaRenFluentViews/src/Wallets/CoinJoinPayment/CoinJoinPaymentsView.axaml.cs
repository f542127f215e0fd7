/*
 * Avalonia user control whose content is built from its paired XAML when constructed.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace GalvaRen.Fluent.Views.Wallets.CoinJoinPayment;

public class CoinJoinPaymentsView : UserControl
{
	public CoinJoinPaymentsView()
	{
		InitializeComponent();
	}

	private void InitializeComponent()
	{
		AvaloniaXamlLoader.Load(this);
	}
}
