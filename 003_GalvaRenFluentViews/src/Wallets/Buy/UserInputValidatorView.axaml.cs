/*
 * Avalonia user control whose constructor builds its content from paired XAML markup.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace GalvaRen.Fluent.Views.Wallets.Buy;

public class UserInputValidatorView : UserControl
{
	public UserInputValidatorView()
    {
		// Loads the XAML first so child controls exist once construction ends.
		InitializeComponent();
	}

	private void InitializeComponent()
    {
		AvaloniaXamlLoader.Load(this);
	}
}
