/*
 * Code-behind for a dialog view whose constructor loads the Avalonia XAML markup compiled for this
 * control.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace GalvaRen.Fluent.Views.Dialogs;

public partial class AdvancedCoinjoinOptionsView : UserControl
{
	public AdvancedCoinjoinOptionsView()
	{
		InitializeComponent();
	}

	private void InitializeComponent()
	{
		AvaloniaXamlLoader.Load(this);
	}
}
