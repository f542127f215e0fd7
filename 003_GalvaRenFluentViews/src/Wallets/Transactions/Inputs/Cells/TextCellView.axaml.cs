/*
 * Avalonia user control whose constructor loads its paired XAML markup to populate its content.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace GalvaRen.Fluent.Views.Wallets.Transactions.Inputs.Cells;

public class TextCellView : UserControl
{
	public TextCellView()
	{
		this.InitializeComponent();
	}

	private void InitializeComponent()
	{
		AvaloniaXamlLoader.Load(this);
	}
}
