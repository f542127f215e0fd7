/*
 * Code-behind that loads this shell control's layout from its paired XAML markup at construction.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using GalvaRen.Fluent.Behaviors;
using Avalonia.Xaml.Interactivity;

namespace GalvaRen.Fluent.Views.Shell;

public partial class Shell : UserControl
{
	public Shell()
	{
		InitializeComponent();
	}

	private void InitializeComponent()
	{
		AvaloniaXamlLoader.Load(this);
	}
}
