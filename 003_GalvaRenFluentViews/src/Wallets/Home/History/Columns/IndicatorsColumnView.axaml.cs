/*
 * Avalonia user control whose visual content comes entirely from its paired XAML markup.
 */
using Avalonia.Markup.Xaml;
using Avalonia.Controls;

namespace GalvaRen.Fluent.Views.Wallets.Home.History.Columns;

public class IndicatorsColumnView : UserControl
{
	public IndicatorsColumnView()
	{
		InitializeComponent();
	}

	/// <summary>
	/// Fills this instance with the controls its XAML markup declares.
	/// </summary>
	private void InitializeComponent()
	{
		AvaloniaXamlLoader.Load(this);
	}
}
