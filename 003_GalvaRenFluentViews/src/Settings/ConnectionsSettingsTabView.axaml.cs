/*
 * Avalonia user control whose constructor builds its visual tree by loading the paired XAML
 * markup.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace GalvaRen.Fluent.Views.Settings;

public class ConnectionsSettingsTabView : UserControl
{
	public ConnectionsSettingsTabView()
	{
		// Child controls exist only after this load runs.
		InitializeComponent();
	}

	private void InitializeComponent()
	{
		AvaloniaXamlLoader.Load(this);
	}
}
