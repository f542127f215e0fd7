/*
 * Avalonia user control that builds its visual content by loading its XAML markup during
 * construction.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace GalvaRen.Fluent.Views.CoinJoinProfiles;

public class CoinJoinProfileControl : UserControl
{
	public CoinJoinProfileControl()
	{
		InitializeComponent();
	}

	private void InitializeComponent()
	{
		AvaloniaXamlLoader.Load(this);
	}
}
