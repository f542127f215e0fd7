/*
 * Dialog user control with no logic of its own; its constructor loads the paired XAML layout into
 * this instance.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

// ReSharper disable once CheckNamespace
namespace GalvaRen.Fluent.Views.Dialogs;

public class CreatePasswordDialogView : UserControl
{
	public CreatePasswordDialogView()
	{
		InitializeComponent();
	}

	private void InitializeComponent()
	{
		AvaloniaXamlLoader.Load(this);
	}
}
