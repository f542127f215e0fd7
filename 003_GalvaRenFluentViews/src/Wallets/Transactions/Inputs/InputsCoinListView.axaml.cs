/*
 * Code-behind that only builds the control's content from its paired XAML markup when constructed,
 * so its layout and bindings live entirely in that markup.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Xaml.Interactivity;
using GalvaRen.Fluent.Behaviors;
using GalvaRen.Fluent.TreeDataGrid;

namespace GalvaRen.Fluent.Views.Wallets.Transactions.Inputs;

public class InputsCoinListView : UserControl
{
	public InputsCoinListView()
	{
		InitializeComponent();
	}

	private void InitializeComponent()
	{
		global::Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
	}
}
