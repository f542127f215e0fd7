/*
 * Avalonia user control whose constructor builds its visual tree by loading its paired XAML
 * markup.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace GalvaRen.Fluent.Views.Wallets.Settings;

public class ExcludedCoinsView : UserControl
{
	public ExcludedCoinsView()
	{
		InitializeComponent();
	}

	private void InitializeComponent()
	{
		global::Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
	}
}
