/*
 * Code-behind for a UserControl that fills itself from its XAML markup during construction.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace GalvaRen.Fluent.Views.Wallets.Receive.Columns;

public class LabelsColumnView : UserControl
{
	public LabelsColumnView()
	{
		this.InitializeComponent();
	}

	private void InitializeComponent()
	{
		AvaloniaXamlLoader.Load(this);
	}
}
