/*
 * Avalonia user control whose content is defined in its XAML markup.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace GalvaRen.Fluent.Views.Wallets.Home.History.Features;

public class SpeedUpTransactionDialogView : UserControl
{
	public SpeedUpTransactionDialogView()
	{
		InitializeComponent();
	}

	/// <summary>
	/// Builds the control's content by loading the matching XAML into this instance.
	/// </summary>
	private void InitializeComponent()
	{
		AvaloniaXamlLoader.Load(this);
	}
}
