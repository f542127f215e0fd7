/*
 * User control with no logic of its own: the constructor loads the paired XAML markup, which
 * defines everything it shows.
 */
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Avalonia.Media;

namespace GalvaRen.Fluent.Views.Wallets.Transactions.Inputs.Columns;

public class AnonymityScoreColumnView : UserControl
{
	public AnonymityScoreColumnView()
	{
		InitializeComponent();
	}

	private void InitializeComponent()
	{
		global::Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
	}
}
