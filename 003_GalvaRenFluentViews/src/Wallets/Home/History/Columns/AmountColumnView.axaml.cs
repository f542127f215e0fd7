/*
 * Avalonia user control whose constructor builds its content from the paired XAML markup.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace GalvaRen.Fluent.Views.Wallets.Home.History.Columns;

public partial class AmountColumnView : UserControl
{
	public AmountColumnView()
	{
		this.InitializeComponent();
	}

	private void InitializeComponent()
	{
		AvaloniaXamlLoader.Load(this);
	}
}
