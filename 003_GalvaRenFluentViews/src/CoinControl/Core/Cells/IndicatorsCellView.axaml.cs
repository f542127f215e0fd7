/*
 * Avalonia user control whose constructor builds its content from XAML markup.
 */
using Avalonia.Controls;

namespace GalvaRen.Fluent.Views.CoinControl.Core.Cells;

public partial class IndicatorsCellView : UserControl
{
	public IndicatorsCellView()
	{
		InitializeComponent();
	}

	/// <summary>
	/// The control's child elements exist only after this load runs.
	/// </summary>
	private void InitializeComponent()
	{
		Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
	}
}
