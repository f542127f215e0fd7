/*
 * Code-behind for a user control whose layout comes from its XAML markup.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace GalvaRen.Fluent.Views.Dialogs;

public partial class ShowErrorDialogView : UserControl
{
	public ShowErrorDialogView()
	{
		// Without this load, the control would show no content.
		InitializeComponent();
	}

	private void InitializeComponent()
	{
		AvaloniaXamlLoader.Load(this);
	}
}
