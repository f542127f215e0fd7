/*
 * Avalonia user control that builds its visuals by loading the matching XAML markup when
 * constructed.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace GalvaRen.Fluent.Views.TransactionBroadcasting;

public class LoadTransactionView : UserControl
{
	public LoadTransactionView()
	{
		InitializeComponent();
	}
	private void InitializeComponent()
	{
		AvaloniaXamlLoader.Load(this);
	}
}
