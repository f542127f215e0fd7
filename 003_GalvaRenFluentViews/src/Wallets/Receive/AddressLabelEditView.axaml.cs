/*
 * Avalonia control code-behind whose visual layout comes from its paired XAML markup.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace GalvaRen.Fluent.Views.Wallets.Receive;

public partial class AddressLabelEditView : UserControl
{
	public AddressLabelEditView()
	{
		// The XAML content must be loaded here, or the control stays empty.
		InitializeComponent();
	}

	private void InitializeComponent()
	{
		AvaloniaXamlLoader.Load(this);
	}
}
