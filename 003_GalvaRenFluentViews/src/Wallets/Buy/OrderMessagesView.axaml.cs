/*
 * Creates the order messages control by loading its XAML markup.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace GalvaRen.Fluent.Views.Wallets.Buy;

public class OrderMessagesView : UserControl
{
	public OrderMessagesView()
	{
		InitializeComponent();
	}

	private void InitializeComponent()
	{
		AvaloniaXamlLoader.Load(this);
	}
}
