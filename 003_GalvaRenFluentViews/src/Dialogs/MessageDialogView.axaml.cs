/*
 * Code-behind that loads this view's XAML markup when the control is constructed.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace GalvaRen.Fluent.Views.Dialogs;

public class MessageDialogView : UserControl
{
	public MessageDialogView()
	{
		InitializeComponent();
	}

	private void InitializeComponent()
	{
		AvaloniaXamlLoader.Load(this);
	}
}
