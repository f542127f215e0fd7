/*
 * Avalonia user control that builds its visual tree from its paired XAML markup when constructed.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace GalvaRen.Fluent.Views.Wallets.Transactions.Inputs.Cells;

public class AmountCellView : UserControl
{
	public AmountCellView()
	{
		this.InitializeComponent();
	}

	private void InitializeComponent()
	{
		AvaloniaXamlLoader.Load(this);
	}
}
