using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace GalvaRen.Fluent.Views.Wallets;

/// <summary>
/// The current wallet's coinjoin controls; empty while there is no wallet.
/// </summary>
public class MusicControlsView : UserControl
{
	public MusicControlsView()
	{
		InitializeComponent();
	}

	private void InitializeComponent()
	{
		AvaloniaXamlLoader.Load(this);
	}
}
