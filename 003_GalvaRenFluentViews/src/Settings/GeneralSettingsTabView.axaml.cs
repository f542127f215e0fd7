/*
 * Avalonia user control whose visual content comes from its XAML, loaded when the control is
 * constructed.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace GalvaRen.Fluent.Views.Settings;

public class GeneralSettingsTabView : UserControl
{
	public GeneralSettingsTabView()
	{
		this.InitializeComponent();
	}

	private void InitializeComponent()
	{
		AvaloniaXamlLoader.Load(this);
	}
}
