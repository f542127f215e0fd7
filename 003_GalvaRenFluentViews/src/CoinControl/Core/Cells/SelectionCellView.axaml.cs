/*
 * Avalonia user control that gets its visual tree by loading its associated XAML markup when
 * constructed.
 */
using Avalonia.Controls;

namespace GalvaRen.Fluent.Views.CoinControl.Core.Cells;

public class SelectionCellView : UserControl
{
	public SelectionCellView()
	{
		this.InitializeComponent();
	}

	private void InitializeComponent()
	{
		global::Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
	}
}
